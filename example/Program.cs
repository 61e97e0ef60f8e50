// The host's part, which the operator-display runtime plays for real: it creates a control, sets
// its properties as a saved display would, calls EndInit, loads its scripts, shows it, starts it,
// changes tags, calls its methods, clicks, and prints what the control shows. Usage:
//   dotnet run --project example -- <script>
// A script has one command a line; a line starting with '#' is a comment (see README.md).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using OpenSilver;
using T.Library;
using T.Portable.Controls;
using T.Toolkit;
using T.Toolkit.Wpf;

/// <summary>
/// Runs one script against one control at a time, keeping the control and an echo flag in static
/// fields that every command reads.
/// </summary>
static class Program
{
    /// <summary>
    /// Names of the local values that print shows. They are matched against LocalValues keys, which
    /// are property names, or for attached values the keys the setters pass, such as "Grid.Row" or
    /// "Canvas.Left".
    /// </summary>
    static readonly string[] Printed = { "Text", "Content", "Width", "Height", "Margin", "Fill", "Stroke", "Foreground", "Background",
        "Grid.Row", "Grid.Column", "Canvas.Left", "Canvas.Top", "X1", "Y1", "X2", "Y2", "Visibility", "ToolTip" };

    /// <summary>
    /// Set by the control command. Every command except design and control reads it, so any of them
    /// that runs before a control command fails on a null reference.
    /// </summary>
    static UserControl control;
    /// <summary>
    /// True only while Write sets a tag, so the TagWritten handler prints only the writes the
    /// control makes itself.
    /// </summary>
    static bool hostWriting;

    /// <summary>
    /// Returns 2 when there is not exactly one argument, and 0 after the last line. An exception
    /// from a command is not caught, so it ends the run at that line.
    /// </summary>
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- <script>");
            return 2;
        }
        ObjectReference.TagWritten += (name, value) => { if (!hostWriting) Console.WriteLine($"tag written: {name} = {Format(value)}"); };
        // Lines are trimmed before the '#' test, so indented comments are skipped too, and so are
        // blank lines.
        foreach (string line in File.ReadAllLines(args[0]).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
        {
            Console.WriteLine("> " + line);
            // Splits off only the first word: "set Text hello world" gives the command "set" and
            // the rest "Text hello world", with its inner spaces kept.
            string[] words = line.Split(' ', 2);
            Run(words[0], words.Length > 1 ? words[1].Trim() : "");
        }
        return 0;
    }

    static void Run(string command, string rest)
    {
        // The rest is split again into words for commands that take several arguments; set, tag,
        // table and row still take their value as the whole text after the first word.
        string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (command)
        {
            case "design":
                // Only the exact text "on" turns design mode on; any other text turns it off.
                WK.IsDesignMode = rest == "on";
                break;
            case "control":
                // The type is looked up by name in the assembly that holds TCompass. GetType with
                // true throws when the name is unknown, and the cast throws if the type is not a
                // UserControl.
                control = (UserControl)Activator.CreateInstance(typeof(TCompass).Assembly.GetType("T.Portable.Controls." + rest, true));
                if (control is TMapsOSM map)
                    map.MarkerClicked += (sender, e) => Console.WriteLine($"event MarkerClicked: {e.MarkerName} at {Format(e.MarkerLatitude)}, {Format(e.MarkerLongitude)} {e.MarkerShape} {e.MarkerColor} tag {e.MarkerTagName}");
                break;
            case "set":
                PropertyInfo property = control.GetType().GetProperty(words[0]);
                // "set TickCount 7" finds TickCount and converts "7" to its type. An unknown
                // property name leaves property null, and SetValue then fails.
                property.SetValue(control, Convert(rest.Substring(words[0].Length).Trim(), property.PropertyType));
                break;
            case "show":
                ((IPortableControl)control).EndInit();
                if (control is IHTML5ControlDependencies dependencies)
                    foreach (string script in dependencies.ControlDataJS) Interop.LoadJavaScriptFile(script);
                Window.Current.Content = control;
                // The size is set after Content, because in this host Content raises Loaded and
                // FrameworkElement raises SizeChanged only once loaded. So Width and then Height
                // each raise it once.
                control.Width = TConvert.ToDouble(words[0]);
                control.Height = TConvert.ToDouble(words[1]);
                break;
            case "start":
                ((IPortableControl)control).StartRuntime();
                break;
            case "tag":
                string value = rest.Substring(words[0].Length).Trim();
                // Text that parses as an invariant-culture number is written as a double: "tag
                // Speed 3.5" writes 3.5, while "tag Name abc" writes the string "abc".
                Write(words[0], double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : value);
                break;
            case "table":
                var table = new DataTable(words[0]);
                // "table T a,b" creates columns a and b. The names are split on commas without
                // trimming, so "a, b" gives a column named " b".
                foreach (string column in rest.Substring(words[0].Length).Trim().Split(',')) table.Columns.Add(column);
                Write(words[0], table);
                break;
            case "row":
                // Reads the table the tag holds now, adds one row from the comma-separated values,
                // and writes that same table back through Write.
                var rows = (DataTable)ObjectReference.ParseExpression("@" + words[0]).GetValue();
                rows.Rows.Add(rest.Substring(words[0].Length).Trim().Split(','));
                Write(words[0], rows);
                break;
            case "call":
                Call(words[0], words.Skip(1).ToArray());
                break;
            case "click":
                // Picks the nth Rectangle, counted from zero in tree order, among those whose
                // Width was never set (the getter gives NaN). ElementAt throws when there are
                // fewer.
                Descendants(control).OfType<Rectangle>().Where(r => double.IsNaN(r.Width)).ElementAt(int.Parse(words[0])).RaiseMouseLeftButtonDown();
                break;
            case "markerclick":
                // Takes the last EJ2 instance whose kind is 'Maps' and passes its markerClick the
                // nth data item of the first marker settings of layer 1.
                Interop.ExecuteJavaScript("var map = ej.instances.filter(function (c) { return c.kind === 'Maps'; }).pop();" +
                    "map.markerClick({ name: 'markerClick', data: map.layers[1].markerSettings[0].dataSource[$0] })", int.Parse(words[0]));
                break;
            case "print":
                // Gives 0 when no ej object exists; otherwise it calls ej.flush() before counting
                // the instances.
                int count = TConvert.ToInt(Interop.ExecuteJavaScript("typeof ej === 'undefined' ? 0 : (ej.flush(), ej.instances.length)"));
                for (int i = 0; i < count; i++)
                    Console.WriteLine(Interop.ExecuteJavaScript("ej.instances[$0].kind + ' ' + JSON.stringify(ej.instances[$0])", i));
                foreach (UIElement element in Descendants(control))
                    Console.WriteLine(new string(' ', 2 * Depth(element)) + element.GetType().Name + " " +
                        string.Join(" ", element.LocalValues.Where(v => Printed.Contains(v.Key) && (!(v.Value is UIElement) || v.Value is ToolTip)).Select(v => v.Key + "=" + Format(v.Value))));
                break;
            case "save":
                var saved = new XElement(control.GetType().Name);
                ((IPortableControl)control).OnSave(1, saved);
                Console.WriteLine(saved);
                foreach (string text in WK.SaveHelper.LocalizableStrings) Console.WriteLine("localizable: " + text);
                break;
            default:
                throw new InvalidOperationException("unknown command: " + command);
        }
    }

    static void Write(string tag, object value)
    {
        hostWriting = true;
        // The tag is addressed as the expression "@" plus its name, the same form the row command
        // reads through.
        ObjectReference.ParseExpression("@" + tag).SetValue(value);
        hostWriting = false;
    }

    /// <summary>Calls the public method of that name whose parameters the arguments convert to.</summary>
    static void Call(string name, string[] arguments)
    {
        // Overloads with the right parameter count are tried in ascending order of string
        // parameters. With (int) and (string) overloads, "call F 5" runs (int); "call F abc" fails
        // Converts for (int) and falls to (string).
        foreach (MethodInfo method in control.GetType().GetMethods().Where(m => m.Name == name && m.GetParameters().Length == arguments.Length)
                                                                     .OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string))))
        {
            ParameterInfo[] parameters = method.GetParameters();
            // A parameter accepts "null" whatever its type, and a string parameter accepts any
            // text; "null" is then passed as a null reference.
            if (!parameters.Select((p, i) => arguments[i] == "null" || p.ParameterType == typeof(string) || Converts(arguments[i], p.ParameterType)).All(ok => ok)) continue;
            object result = method.Invoke(control, parameters.Select((p, i) => arguments[i] == "null" ? null : Convert(arguments[i], p.ParameterType)).ToArray());
            if (method.ReturnType != typeof(void)) Console.WriteLine("returned " + Format(result));
            return;
        }
        throw new InvalidOperationException("no method " + name + " takes " + string.Join(" ", arguments));
    }

    static bool Converts(string text, Type type)
    {
        // Nullable types are checked as their underlying type. A type other than bool or int
        // counts as convertible only when the text parses as a double.
        Type target = Nullable.GetUnderlyingType(type) ?? type;
        if (target == typeof(bool)) return bool.TryParse(text, out _);
        if (target == typeof(int)) return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(Brush)) return TConvert.ToBrush(text);
        if (type == typeof(Thickness))
        {
            double[] sides = text.Split(',').Select(TConvert.ToDouble).ToArray();
            // "1,2,3,4" gives left 1, top 2, right 3, bottom 4. Any other count uses the first
            // value on all four sides, so "1,2" gives 1 everywhere.
            return sides.Length == 4 ? new Thickness(sides[0], sides[1], sides[2], sides[3]) : new Thickness(sides[0]);
        }
        // Any other type goes through TConvert.To, made generic for that type by reflection.
        return typeof(TConvert).GetMethod(nameof(TConvert.To)).MakeGenericMethod(type).Invoke(null, new object[] { text });
    }

    /// <summary>
    /// Pre-order: the element itself, then each child's subtree in order. Content that is not a
    /// UIElement, or null, is skipped.
    /// </summary>
    static IEnumerable<UIElement> Descendants(UIElement element)
    {
        yield return element;
        IEnumerable<object> children = element switch
        {
            Panel panel => panel.Children,
            UserControl user => new object[] { user.Content },
            ContentControl content => new[] { content.Content },
            Border border => new object[] { border.Child },
            _ => Array.Empty<object>()
        };
        foreach (UIElement child in children.OfType<UIElement>())
            foreach (UIElement descendant in Descendants(child)) yield return descendant;
    }

    /// <summary>
    /// Counts Parent links up to the root. Window does not set Parent, so the shown control is at
    /// depth 0 and its Content at 1.
    /// </summary>
    static int Depth(UIElement element) => element.Parent == null ? 0 : Depth(element.Parent) + 1;

    static string Format(object value)
    {
        switch (value)
        {
            case null: return "null";
            // Content "a\nb" prints as "a | b", in quotes, so a tooltip stays on one line.
            case ToolTip tip: return "\"" + Format(tip.Content).Replace("\n", " | ") + "\"";
            case Thickness t: return $"{Format(t.Left)},{Format(t.Top)},{Format(t.Right)},{Format(t.Bottom)}";
            case DataTable table: return "DataTable(" + table.Rows.Count + " rows)";
            case byte[] bytes: return bytes.Length + " bytes";
            default: return TConvert.ToString(value);
        }
    }
}
