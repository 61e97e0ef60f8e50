using System.Windows;
using OpenSilver;
using T.Library;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Defines the <see cref="GaugePointer" />'s pointer types.
    /// </summary>
    public enum PointerType
	{
        /// <summary>
        /// The GaugePointer is a NeedlePointer.
        /// </summary>
        NeedlePointer,

        /// <summary>
        /// The GaugePointer is a RangePointer.
        /// </summary>
        RangePointer,

        /// <summary>
        /// The GaugePointer is a SymbolPointer.
        /// </summary>
        SymbolPointer
	}

    /// <summary>
    /// Defines the GaugePointer's symbol's alignment 
    /// </summary>
    public enum Symbol
	{
        /// <summary>
        /// The symbol's shape is set as a rectangle
        /// </summary>
        Rectangle,

        /// <summary>
        /// The symbol's shape is set as a rounded rectangle
        /// </summary>
        RoundedRectangle,

        /// <summary>
        /// The symbol's shape is set as an ellipse
        /// </summary>
        Ellipse,

        /// <summary>
        /// The symbol's shape is set as a triangle
        /// </summary>
        Triangle,

        /// <summary>
        /// The symbol's shape is set as an inverted triangle
        /// </summary>
        InvertedTriangle,

        /// <summary>
        /// The symbol's shape is set as an arrow
        /// </summary>
        Arrow,

        /// <summary>
        /// The symbol's shape is set as an inverted arrow
        /// </summary>
        InvertedArrow,

        /// <summary>
        /// The symbol's shape is set as a hexagon
        /// </summary>
        Hexagon,

        /// <summary>
        /// The symbol's shape is set as a pentagon
        /// </summary>
        Pentagon,

        /// <summary>
        /// The symbol's shape is set as a cross
        /// </summary>
        Cross,

        /// <summary>
        /// The symbol's shape is set as a diamond
        /// </summary>
        Diamond,

        /// <summary>
        /// The symbol's shape is set as a custom symbol. This symbol is set 
        /// via the <see cref="SymbolPointer.SymbolPath" /> property of the pointer.
        /// </summary>
        Custom
	}
}
