// Stand-in for OpenSilver's JavaScript bridge (see Core.cs). The browser's JavaScript runs here in
// one engine of the Jint package; the page has no DOM, so each element's div is a plain object with
// an id, a style and a parentNode, and the EJ2 components come from the script stand-in in
// stubs/EJ2, which every "Libraries/ej2..." path resolves to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using Jint;
using Jint.Native;
using Jint.Runtime;
using Jint.Runtime.Interop;

namespace OpenSilver
{
    public static class Interop
    {
        /// <summary>
        /// The page's address, window.location.href: the OPENSILVER_PAGE_ADDRESS setting, by default
        /// this machine. It ends in '/'.
        /// </summary>
        public static string PageAddress { get; } = Environment.GetEnvironmentVariable("OPENSILVER_PAGE_ADDRESS") ?? "http://localhost/";

        static readonly Engine engine = new Engine();
        static readonly Dictionary<int, JsValue> wrappers = new Dictionary<int, JsValue>();
        static readonly ConditionalWeakTable<UIElement, object> divs = new ConditionalWeakTable<UIElement, object>();
        static int divCount;

        static Interop()
        {
            engine.Execute("var window = { location: { href: '" + PageAddress.Replace("'", "\\'") + "' } };");
        }

        /// <summary>
        /// Runs the script with $0 … $n standing for the arguments and returns its result, which a
        /// later call can pass back in.
        /// </summary>
        public static object ExecuteJavaScript(string javascript, params object[] variables)
        {
            variables ??= Array.Empty<object>();
            if (!wrappers.TryGetValue(variables.Length, out JsValue wrapper))
            {
                var parameters = new List<string> { "__script" };
                for (int i = 0; i < variables.Length; i++) parameters.Add("$" + i);
                wrapper = engine.Evaluate("(function (" + string.Join(", ", parameters) + ") { return eval(__script); })");
                wrappers[variables.Length] = wrapper;
            }
            var arguments = new object[variables.Length + 1];
            arguments[0] = javascript;
            for (int i = 0; i < variables.Length; i++) arguments[i + 1] = ToJs(variables[i]);
            return new JavaScriptValue(engine.Invoke(wrapper, arguments));
        }

        /// <summary>The element's div: the same object each time for the same element.</summary>
        public static object GetDiv(UIElement element)
        {
            return divs.GetValue(element, e => ExecuteJavaScript("({ id: $0, style: {}, parentNode: $1 })",
                "div" + (++divCount).ToString(CultureInfo.InvariantCulture),
                e.Parent != null ? GetDiv(e.Parent) : ExecuteJavaScript("({ id: 'body' })")));
        }

        /// <summary>A JavaScript function that calls the action with its first argument.</summary>
        public static object CreateJavascriptCallback(Action<object> action)
        {
            return new JavaScriptValue(new ClrFunction(engine, "callback", (self, arguments) =>
            {
                action(new JavaScriptValue(arguments.Length > 0 ? arguments[0] : JsValue.Undefined));
                return JsValue.Undefined;
            }));
        }

        /// <summary>Loads a script file of the page, a path relative to the application's folder.</summary>
        public static void LoadJavaScriptFile(string path)
        {
            string file = path.StartsWith("Libraries/ej2", StringComparison.Ordinal) ? "Libraries/ej2.js" : path;
            engine.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)));
        }

        static JsValue ToJs(object value)
        {
            if (value == null) return JsValue.Null;
            if (value is JavaScriptValue js) return js.Value;
            return JsValue.FromObject(engine, value);
        }
    }

    /// <summary>A JavaScript result, convertible to string, number and bool.</summary>
    public sealed class JavaScriptValue : IConvertible
    {
        internal JavaScriptValue(JsValue value) { Value = value; }

        internal JsValue Value { get; }

        public override string ToString() => Value.IsNull() || Value.IsUndefined() ? null : TypeConverter.ToString(Value);

        public TypeCode GetTypeCode() => TypeCode.Object;
        public string ToString(IFormatProvider provider) => ToString();
        public double ToDouble(IFormatProvider provider) => TypeConverter.ToNumber(Value);
        public int ToInt32(IFormatProvider provider) => (int)TypeConverter.ToInteger(Value);
        public bool ToBoolean(IFormatProvider provider) => TypeConverter.ToBoolean(Value);
        public float ToSingle(IFormatProvider provider) => (float)ToDouble(provider);
        public decimal ToDecimal(IFormatProvider provider) => (decimal)ToDouble(provider);
        public long ToInt64(IFormatProvider provider) => (long)TypeConverter.ToInteger(Value);
        public short ToInt16(IFormatProvider provider) => (short)ToInt32(provider);
        public byte ToByte(IFormatProvider provider) => (byte)ToInt32(provider);
        public sbyte ToSByte(IFormatProvider provider) => (sbyte)ToInt32(provider);
        public ushort ToUInt16(IFormatProvider provider) => (ushort)ToInt32(provider);
        public uint ToUInt32(IFormatProvider provider) => (uint)ToInt64(provider);
        public ulong ToUInt64(IFormatProvider provider) => (ulong)ToInt64(provider);
        public char ToChar(IFormatProvider provider) => throw new InvalidCastException();
        public DateTime ToDateTime(IFormatProvider provider) => throw new InvalidCastException();
        public object ToType(Type conversionType, IFormatProvider provider) => Convert.ChangeType(ToString(), conversionType, provider);
    }
}
