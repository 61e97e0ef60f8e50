// Stand-in for OpenSilver, the browser host and renderer these controls are written on. It is not
// served by any registry here, so this folder holds only the System.Windows types and members that
// the library, the example and the tests call: the element tree, its Loaded and SizeChanged events,
// mouse clicks raised by the host, and the JavaScript bridge (Interop.cs). It has no layout engine
// and draws nothing.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public record struct Point(double X, double Y);
    public record struct Size(double Width, double Height);

    public record struct Thickness(double Left, double Top, double Right, double Bottom)
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
    }

    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        public SizeChangedEventArgs(Size newSize) { NewSize = newSize; }
        public Size NewSize { get; }
    }
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class DataTemplate { }
    public class Style { }

    /// <summary>
    /// Keeps every property value that was set on the object, in the order it was set, like the
    /// local values of a real dependency object. The host prints them from LocalValues.
    /// </summary>
    public class DependencyObject
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Dispatcher Dispatcher { get; } = new Dispatcher();

        public IEnumerable<KeyValuePair<string, object>> LocalValues => values;

        protected internal T GetLocal<T>(T fallback, [CallerMemberName] string name = null)
        {
            return values.TryGetValue(name, out object value) ? (T)value : fallback;
        }

        protected internal void SetLocal(object value, [CallerMemberName] string name = null)
        {
            values[name] = value;
        }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get => GetLocal(Visibility.Visible); set => SetLocal(value); }
        public bool IsHitTestVisible { get => GetLocal(true); set => SetLocal(value); }
        public UIElement Parent { get; internal set; }
        public bool IsLoaded { get; private set; }

        internal virtual IEnumerable<UIElement> VisualChildren() { yield break; }

        /// <summary>Gives the child its parent, and raises Loaded on it when this element is shown.</summary>
        internal void Adopt(UIElement child)
        {
            if (child == null) return;
            child.Parent = this;
            if (IsLoaded) child.RaiseLoaded();
        }

        internal static void Release(UIElement child)
        {
            if (child == null) return;
            child.Parent = null;
            child.SetUnloaded();
        }

        internal void RaiseLoaded()
        {
            IsLoaded = true;
            OnLoaded();
            foreach (UIElement child in new List<UIElement>(VisualChildren())) child.RaiseLoaded();
        }

        void SetUnloaded()
        {
            IsLoaded = false;
            foreach (UIElement child in VisualChildren()) child.SetUnloaded();
        }

        internal virtual void OnLoaded() { }
    }

    public class FrameworkElement : UIElement
    {
        public event RoutedEventHandler Loaded;
        public event SizeChangedEventHandler SizeChanged;

        public double Width { get => GetLocal(double.NaN); set { SetLocal(value); OnSizeSet(); } }
        public double Height { get => GetLocal(double.NaN); set { SetLocal(value); OnSizeSet(); } }
        public double MinWidth { get => GetLocal(0d); set => SetLocal(value); }
        public double MinHeight { get => GetLocal(0d); set => SetLocal(value); }
        public double ActualWidth => double.IsNaN(Width) ? 0 : Width;
        public double ActualHeight => double.IsNaN(Height) ? 0 : Height;
        public Thickness Margin { get => GetLocal(new Thickness(0)); set => SetLocal(value); }
        public HorizontalAlignment HorizontalAlignment { get => GetLocal(HorizontalAlignment.Stretch); set => SetLocal(value); }
        public VerticalAlignment VerticalAlignment { get => GetLocal(VerticalAlignment.Stretch); set => SetLocal(value); }
        public object Tag { get => GetLocal<object>(null); set => SetLocal(value); }
        public object ToolTip { get => GetLocal<object>(null); set => SetLocal(value); }

        internal override void OnLoaded() => Loaded?.Invoke(this, new RoutedEventArgs());

        void OnSizeSet()
        {
            if (IsLoaded) SizeChanged?.Invoke(this, new SizeChangedEventArgs(new Size(ActualWidth, ActualHeight)));
        }
    }

    /// <summary>The page: setting Content shows that element and raises Loaded down its tree.</summary>
    public class Window
    {
        public static Window Current { get; } = new Window();

        UIElement content;

        public UIElement Content
        {
            get => content;
            set
            {
                if (content != null) UIElement.Release(content);
                content = value;
                content?.RaiseLoaded();
            }
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>Runs each action it is given at once; the stand-in has a single thread.</summary>
    public class Dispatcher
    {
        public void BeginInvoke(Action action) => action();
    }
}
