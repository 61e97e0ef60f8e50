using System.Windows;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Defines tick label's position.
    /// </summary>
    public enum TickPosition
	{
        /// <summary>
        /// The tick is placed inside the center of the gauge.
        /// </summary>
        Inside,

        /// <summary>
        /// The tick is placed outside the center of the gauge.
        /// </summary>
        Outside,

        /// <summary>
        /// The tick is placed cross the center of the gauge.
        /// </summary>
        Cross,

        /// <summary>
        /// The tick is customly positioned.
        /// </summary>
        Custom
	}
}
