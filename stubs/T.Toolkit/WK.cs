// Stand-in for the vendor toolkit's T.Toolkit.Wpf, which is not here: written from its callers in
// the library. It holds the runtime's theme (one plain palette), the designer's helpers for labels,
// tokens, strings, the clipboard and saving, and the controls' icons.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Xml.Linq;

namespace T.Toolkit.Wpf
{
    public interface IWKUpdateColors
    {
        void UpdateColors();
    }

    public enum eTKBrush { Arg, Background }

    public enum GalviroColors { White_24 }

    public static class WK
    {
        public enum eThemeColor { Lighter, Black, ControlForegroundColor, Foreground, ForegroundColor, LineSeriesColor, FontColor, PointerColor, ForegroundDullText }

        public static bool IsDesignMode { get; set; }

        public static bool IsUpdatingReport { get; set; }

        public static event EventHandler RuntimeThemeChanged;

        /// <summary>The host's side of a theme change at run time.</summary>
        public static void ChangeRuntimeTheme() => RuntimeThemeChanged?.Invoke(null, EventArgs.Empty);

        public static object GetBrush(eThemeColor color) => new SolidColorBrush(Palette(color.ToString()));

        public static Color GetThemeColor(eTKBrush brush) => Palette(brush.ToString());

        public static Color GetThemeColor(GalviroColors color) => Palette(color.ToString());

        static Color Palette(string name)
        {
            switch (name)
            {
                case "Black": return Color.FromArgb(255, 0, 0, 0);
                case "Background": return Color.FromArgb(255, 32, 32, 32);
                case "ForegroundDullText": return Color.FromArgb(255, 140, 140, 140);
                case "LineSeriesColor":
                case "PointerColor":
                case "Arg": return Color.FromArgb(255, 57, 178, 198);
                case "Lighter":
                case "White_24": return Color.FromArgb(255, 230, 230, 230);
                default: return Color.FromArgb(255, 200, 200, 200);
            }
        }

        public static void EndInit(object control) { }

        public static void SetWaitValueFromServer(bool wait) { }

        /// <summary>A name becomes a reference to it, "@Name".</summary>
        public static string TokenizeObjectName(string name) => string.IsNullOrEmpty(name) || name.StartsWith("@") ? name : "@" + name;

        public static string UntokenizeObjectName(string text) => text;

        public static TValue To<TValue>(object value) => global::T.Library.TConvert.To<TValue>(value);

        public static void ExceptionLog(Exception ex, object context = null) => Console.Error.WriteLine(ex);

        public static void Dispose(ref ObjectReference reference)
        {
            reference?.Unregister();
            reference = null;
        }

        /// <summary>The bytes of the resource that a pack URI names, "…;component/Name.png".</summary>
        public static byte[] GetImageFromUri(string uri)
        {
            string name = uri.Substring(uri.IndexOf(";component/", StringComparison.Ordinal) + ";component/".Length);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                using (Stream stream = assembly.GetManifestResourceStream(name))
                {
                    if (stream == null) continue;
                    var bytes = new MemoryStream();
                    stream.CopyTo(bytes);
                    return bytes.ToArray();
                }
            }
            return null;
        }

        // The designer passes a dictionary of names to values as the symbol (labels, tokens) and
        // as the replace control (strings).

        static IDictionary<string, string> Names(object symbol) => symbol as IDictionary<string, string>;

        static readonly Regex Label = new Regex("^#([^:]*):");
        static readonly Regex Token = new Regex("@([\\w.]+)");

        /// <summary>Adds the link's "#Name:" label, with the rest of the link as its value.</summary>
        public static void GetLabel(object symbol, string link, eFieldTypeTk type)
        {
            Match label = Label.Match(link ?? "");
            if (label.Success && Names(symbol) is IDictionary<string, string> names && !names.ContainsKey(label.Groups[1].Value))
                names[label.Groups[1].Value] = link.Substring(label.Length);
        }

        /// <summary>Replaces the value of a labelled link by the value the symbol holds for its label.</summary>
        public static void ResolveLabel(object symbol, ref string link, eFieldTypeTk type)
        {
            Match label = Label.Match(link ?? "");
            if (label.Success && Names(symbol) is IDictionary<string, string> names && names.TryGetValue(label.Groups[1].Value, out string value))
                link = label.Value + value;
        }

        /// <summary>Adds each tag the link refers to, "@Name", under its name.</summary>
        public static void GetTokens(object symbol, string link, eFieldTypeTk type)
        {
            if (!(Names(symbol) is IDictionary<string, string> names)) return;
            foreach (Match token in Token.Matches(link ?? ""))
                if (!names.ContainsKey(token.Groups[1].Value)) names[token.Groups[1].Value] = token.Groups[1].Value;
        }

        /// <summary>Points each "@Name" of the link at the name the symbol holds for it.</summary>
        public static string ApplyTokens(object symbol, string link, eFieldTypeTk type)
        {
            if (link == null || !(Names(symbol) is IDictionary<string, string> names)) return link;
            return Token.Replace(link, token => names.TryGetValue(token.Groups[1].Value, out string name) ? "@" + name : token.Value);
        }

        public static void GetStrings(object replaceControl, string text, eFieldTypeTk type)
        {
            if (text != null && Names(replaceControl) is IDictionary<string, string> strings && !strings.ContainsKey(text)) strings[text] = text;
        }

        public static void ApplyStrings(object replaceControl, ref string text, eFieldTypeTk type)
        {
            if (text != null && Names(replaceControl) is IDictionary<string, string> strings && strings.TryGetValue(text, out string translated)) text = translated;
        }

        public static string OnStartClipboardCopy(string link) => link;

        public static string OnFinishClipboardCopy(string link) => link;

        public static string OnFinishClipboardPaste(string link) => link;

        /// <summary>Writes a control's links as attributes of the display's element.</summary>
        public static class SaveHelper
        {
            static XElement element;

            /// <summary>The texts recorded for translation.</summary>
            public static List<string> LocalizableStrings { get; } = new List<string>();

            public static void SaveStart(int displayId, object el) => element = (XElement)el;

            public static void SaveLink(string value, string name) => element.SetAttributeValue(name, value);

            public static void AddLocalizableString(string text) => LocalizableStrings.Add(text);
        }
    }
}
