using System.Windows.Media;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Value is the stop as set. ActualValue is kept internally for the end that is really used.
    /// </summary>
    public class GaugeGradientStop
    {
        //
        // Summary:
        //     Gets the color of the System.Windows.Media.GradientStop.
        //
        // Returns:
        //     A System.Windows.Media.Color representing the color of the System.Windows.Media.GradientStop.
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the value which indicates the end of the GradientStop 
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Gets the value which indicates the true end of the GradientStop.
        /// </summary>
        internal double ActualValue { get; set; }
    }
}
