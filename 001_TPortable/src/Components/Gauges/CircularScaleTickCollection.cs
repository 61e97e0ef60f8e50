using System.Collections.ObjectModel;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Observable, so bindings see ticks being added and removed.
    /// </summary>
    public class CircularScaleTickCollection:ObservableCollection<CircularScaleTick>
    {
    }
}
