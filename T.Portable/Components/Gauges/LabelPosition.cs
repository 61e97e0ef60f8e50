using System.Windows;
using System.Windows.Controls;
using T.Library;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Defines the labels' position.
    /// </summary>
    public enum LabelPosition
	{
        /// <summary>
        /// The label is placed inside the center of the gauge.
        /// </summary>
        Inside,

        /// <summary>
        /// The label is placed outside the center of the gauge.
        /// </summary>
        Outside,

        /// <summary>
        /// No member comment; CircularScale treats Custom the same as Inside.
        /// </summary>
        Custom,
	}

}
