using System.Windows;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Defines the scale type
    /// </summary>
    public enum NumericScaleType
    {
        /// <summary>
        /// The scale type is to be set as automatic
        /// </summary>
        Auto,

        /// <summary>
        /// The scale type is to be set as thousands
        /// </summary>
        Thousands,

        /// <summary>
        /// The scale type is to be set as millions
        /// </summary>
        Millions,

        /// <summary>
        /// The scale type is to be set as billions
        /// </summary>
        Billions,

        /// <summary>
        /// The scale type is to be set as trillions
        /// </summary>
        Trillions,

        /// <summary>
        /// The scale type is to be set as quadrillions
        /// </summary>
        Quadrillions,

        /// <summary>
        /// The scale type is to be set as quintillions
        /// </summary>
        Quintillions
    }
}
