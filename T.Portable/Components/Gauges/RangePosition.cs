using System.Windows;
using OpenSilver;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Not read by this library.
    /// </summary>
    public enum RangeCap
	{
        None,
        Start,
        End,
        Both,
    }

    public enum RangePointerPosition
	{
        Inside,

        Outside,

        Cross,

        Custom
	}

    public enum RangePosition
	{
        Inside,

        /// <summary>
        /// Not read by CircularScale, which always draws the rim from ranges[0].
        /// </summary>
        SetAsGaugeRim,

        Outside,

        Custom
	}
}
