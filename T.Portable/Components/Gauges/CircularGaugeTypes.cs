namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Defines the appearance of <see cref="CircularGaugeTypes" />.
    /// </summary>
    public enum CircularGaugeTypes
	{
        Default,

        East,

        West,

        North,

        South,

        NorthEast,

        NorthWest,

        SouthEast,

        SouthWest
	}
}
