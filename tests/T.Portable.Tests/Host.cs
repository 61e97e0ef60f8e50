using System.Windows;
using System.Windows.Controls;
using OpenSilver;
using T.Library;
using T.Toolkit;
using Xunit;

// The controls share one page, one tag table and the toolkit's static state, as in the runtime.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace T.Portable.Tests
{
    /// <summary>The runtime's part: show a control as a display does, and set and read tags.</summary>
    static class Host
    {
        public static T Show<T>(T control, double width = 300, double height = 300) where T : UserControl, IPortableControl
        {
            control.EndInit();
            if (control is IHTML5ControlDependencies dependencies)
                foreach (string script in dependencies.ControlDataJS) Interop.LoadJavaScriptFile(script);
            Window.Current.Content = control;
            control.Width = width;
            control.Height = height;
            return control;
        }

        public static T Start<T>(T control) where T : UserControl, IPortableControl
        {
            Show(control).StartRuntime();
            return control;
        }

        public static void Tag(string name, object value) => ObjectReference.ParseExpression("@" + name).SetValue(value);

        public static object TagValue(string name) => ObjectReference.ParseExpression("@" + name).GetValue();

        /// <summary>The EJ2 component mounted on the element's div, after the page's next turn.</summary>
        public static object Ej2(UIElement element) =>
            Interop.ExecuteJavaScript("ej.flush(); ej.instances.filter(function (c) { return c.element === '#' + $0.id; }).pop()", Interop.GetDiv(element));

        public static double Number(object component, string path) => TConvert.ToDouble(Interop.ExecuteJavaScript("$0." + path, component));

        public static string Text(object component, string path) => TConvert.ToString(Interop.ExecuteJavaScript("$0." + path, component));
    }
}
