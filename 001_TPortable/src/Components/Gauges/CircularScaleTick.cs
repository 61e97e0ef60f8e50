namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Plain holder for the shape of a tick.
    /// </summary>
    public class CircularScaleTick
    {
        public TickShape TickShape { get; set; }
    }
}
