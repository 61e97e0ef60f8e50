using System.Collections.ObjectModel;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Observable, so bindings see stops being added and removed.
    /// </summary>
    public class GaugeGradientStopCollection : ObservableCollection<GaugeGradientStop>
    {
    }
}
