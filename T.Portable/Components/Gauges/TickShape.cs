using System.Windows;

namespace T.Portable.Components.Gauges
{
	/// <summary>
	/// Defines the <see cref="CircularScale.TickShape" /> of the ticks.
	/// </summary>
	public enum TickShape
	{
		/// <summary>
		/// The tick shape is drawn as an ellipse.
		/// </summary>
		Ellipse,

		/// <summary>
		/// The tick shape is drawn as a rectangle.
		/// </summary>
		Rectangle,

		/// <summary>
		/// The tick shape is drawn as a triangle.
		/// </summary>
		Triangle
	}
}
