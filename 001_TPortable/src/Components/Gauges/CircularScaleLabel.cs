using System.Windows.Media;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Plain holder for a label's content, brush and angle on the axis.
    /// </summary>
    public class CircularScaleLabel
    {
        // Summary:
        //     Gets or sets a value with which is the label content.
        //
        // Returns:
        //     Specifies the label content.
        public object Content { get; set; }
        //
        // Summary:
        //     Gets or sets a value with which is the label Foreground.
        //
        // Returns:
        //     A System.Windows.Media.Brush that indicates the color of the text drawn inside
        //     the label.
        public Brush Foreground { get; set; }
        //
        // Summary:
        //     Gets or sets the angle in which label to be rendered.
        //
        // Returns:
        //     Specifies the angle in which label rendered in circular gauge axis.
        public double Angle { get; set; }
    }
}
