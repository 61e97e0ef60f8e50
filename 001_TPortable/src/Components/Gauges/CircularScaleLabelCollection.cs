using System.Collections.ObjectModel;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Observable, so bindings see labels being added and removed.
    /// </summary>
    public class CircularScaleLabelCollection : ObservableCollection<CircularScaleLabel> 
    {

    }
}
