using System.Windows;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Defines how <see cref="NeedlePointerType" /> is drawn.
    /// </summary>
    public enum NeedlePointerType
	{
        /// <summary>
        /// The pointer is drawn as a rectangle.
        /// </summary>
        Rectangle,

        /// <summary>
        /// The pointer is drawn as a triangle.
        /// </summary>
        Triangle,

        /// <summary>
        /// The pointer is drawn as an arrow.
        /// </summary>
        Arrow,

        /// <summary>
        /// The pointer is drawn as an arrow with tapered tail. This is the default pointer type.
        /// </summary>
        Tapered,
    }
}
