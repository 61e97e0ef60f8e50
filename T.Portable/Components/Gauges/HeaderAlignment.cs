using System.Windows;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Defines the heading alignment of <see cref="GaugeAnnotation" />.
    /// </summary>
    public enum HeaderAlignment
	{
        /// <summary>
        /// The GaugeAnnotation's header is to be aligned along the X coordinate's 
        /// left edge.
        /// </summary>
        Left,

        /// <summary>
        /// The GaugeAnnotation's header is to be aligned along the X coordinate's 
        /// right edge.
        /// </summary>
        Right,

        /// <summary>
        /// The GaugeAnnotation's header is to be aligned along the X coordinate's 
        /// center.
        /// </summary>
        Center,

        /// <summary>
        /// The GaugeAnnotation's header is to be aligned along the Y coordinate's 
        /// top edge.
        /// </summary>
        Top,

        /// <summary>
        /// The GaugeAnnotation's header is to be aligned along the Y coordinate's 
        /// bottom edge.
        /// </summary>
        Bottom,

        /// <summary>
        /// The GaugeAnnotation's header is to be aligned along the X coordinate's 
        /// left edge and the Y coordinate's top edge.
        /// </summary>
        TopLeft,

        /// <summary>
        /// The GaugeAnnotation's header is to be aligned along the X coordinate's 
        /// right edge and the Y coordinate's top edge.
        /// </summary>
        TopRight,

        /// <summary>
        /// The GaugeAnnotation's header is to be aligned along the X coordinate's 
        /// left edge and the Y coordinate's bottom edge.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// The GaugeAnnotation's header is to be aligned along the X coordinate's 
        /// right edge and the Y coordinate's bottom edge.
        /// </summary>
        BottomRight,  

        /// <summary>
        /// The GaugeAnnotation's header position is customized based on <see cref="GaugeAnnotation.HeaderOffset" />.
        /// </summary>
        Custom

    }

    /// <summary>
    /// Defines the view alignment of <see cref="GaugeAnnotation" />
    /// </summary>
    public enum ViewAlignment
	{
        /// <summary>
        /// The GaugeAnnotation is to be aligned along the gauge's start.
        /// </summary>
        Start,

        /// <summary>
        /// The GaugeAnnotation is to be aligned along the gauge's center.
        /// </summary>
        Center,

        /// <summary>
        /// The GaugeAnnotation is to be aligned along the gauge's end.
        /// </summary>
        End,
	}
}
