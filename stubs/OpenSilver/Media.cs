// Stand-in for OpenSilver's brushes, colours, fonts, shapes and mouse events (see Core.cs).
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Media
{
    public record struct Color(byte A, byte R, byte G, byte B)
    {
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color(a, r, g, b);

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
        public static Color Transparent => Color.FromArgb(0, 255, 255, 255);
        public static Color DarkGray => Color.FromArgb(255, 169, 169, 169);
    }

    public abstract class Brush { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }

        public Color Color { get; set; }

        public override string ToString() => Color.ToString();
    }

    public class FontFamily
    {
        public FontFamily(string source) { Source = source; }

        public string Source { get; }

        public override string ToString() => Source;
    }

    public record struct FontWeight(int Weight);

    public static class FontWeights
    {
        public static FontWeight Normal => new FontWeight(400);
    }

    public enum SweepDirection { Counterclockwise, Clockwise }

    public class PathSegmentCollection { }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        /// <summary>
        /// These shapes never hit-test, so the events fire only through RaiseMouseLeftButtonDown
        /// and RaiseMouseRightButtonDown, which OpenSilver does not have.
        /// </summary>
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseRightButtonDown;

        public Brush Fill { get => GetLocal<Brush>(null); set => SetLocal(value); }
        public Brush Stroke { get => GetLocal<Brush>(null); set => SetLocal(value); }
        public double StrokeThickness { get => GetLocal(1d); set => SetLocal(value); }

        /// <summary>The host's side of a user's left click on this shape.</summary>
        public void RaiseMouseLeftButtonDown() => MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs());

        /// <summary>The host's side of a user's right click on this shape.</summary>
        public void RaiseMouseRightButtonDown() => MouseRightButtonDown?.Invoke(this, new MouseButtonEventArgs());
    }

    public class Rectangle : Shape { }
    public class Ellipse : Shape { }

    public class Line : Shape
    {
        public double X1 { get => GetLocal(0d); set => SetLocal(value); }
        public double Y1 { get => GetLocal(0d); set => SetLocal(value); }
        public double X2 { get => GetLocal(0d); set => SetLocal(value); }
        public double Y2 { get => GetLocal(0d); set => SetLocal(value); }
    }
}

namespace System.Windows.Input
{
    public class MouseButtonEventArgs : RoutedEventArgs { }
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}
