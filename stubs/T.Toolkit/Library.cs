// Stand-in for the vendor toolkit's T.Library, which is not here: written from its callers in the
// library, with only the members they call. Conversions use the invariant culture and give the
// type's default for values that do not convert; logs go to standard error.
using System;
using System.Globalization;
using System.Windows.Media;

namespace T.Library
{
    public static class TConvert
    {
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public static string ToString(object value)
        {
            switch (value)
            {
                case null:
                case DBNull:
                    return null;
                case IFormattable formattable:
                    return formattable.ToString(null, Invariant);
                default:
                    return value.ToString();
            }
        }

        public static double ToDouble(object value) => To<double>(value);

        public static int ToInt(object value) => To<int>(value);

        public static bool ToBool(object value) => To<bool>(value);

        public static DateTime ToDateTime(object value) => To<DateTime>(value);

        /// <summary>A colour as #AARRGGBB or #RRGGBB, as a SolidColorBrush; null if it does not parse.</summary>
        public static Brush ToBrush(string value)
        {
            string hex = (value ?? "").TrimStart('#');
            if (hex.Length == 6) hex = "FF" + hex;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, Invariant, out uint argb)) return null;
            return new SolidColorBrush(Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
        }

        public static T To<T>(object value)
        {
            try
            {
                return (T)Convert(value, typeof(T));
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return default;
            }
        }

        static object Convert(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull) return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value)) return value;
            if (target == typeof(string)) return ToString(value);
            if (value is string text)
            {
                text = text.Trim();
                if (target == typeof(DateTime))
                    return DateTime.TryParse(text, Invariant, DateTimeStyles.None, out DateTime date) ? date : DateTime.Parse(text, CultureInfo.CurrentCulture);
                if (target == typeof(bool) && bool.TryParse(text, out bool flag)) return flag;
                if (target.IsEnum) return Enum.Parse(target, text, true);
                value = double.Parse(text, NumberStyles.Float, Invariant);
            }
            if (target.IsEnum) return Enum.ToObject(target, System.Convert.ToInt32(value, Invariant));
            return System.Convert.ChangeType(value, target, Invariant);
        }
    }

    public static class TException
    {
        public static void Log(Exception ex) => Console.Error.WriteLine(ex);
    }
}
