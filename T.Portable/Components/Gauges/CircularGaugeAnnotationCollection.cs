/*
 * Holds the gauge's annotations and hands the gauge's script-side object to every item, both when
 * that object is assigned and after each addition, so items added before or after loading end up
 * sharing one reference.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using OpenSilver;

namespace T.Portable.Components.Gauges
{
    public class CircularGaugeAnnotationCollection : ObservableCollection<GaugeAnnotation>
    {
        bool isControlLoaded;
        internal object circularAnnotationCollection;

        private object circularGaugeWebAssemblyObject;
        public object CircularGaugeWebAssemblyObject
        {
            get { return circularGaugeWebAssemblyObject; }
            set
            {
                circularGaugeWebAssemblyObject = value;
                // A null value is stored but not passed on, so items keep the reference they
                // already had.
                if (circularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                isControlLoaded = true;
                for (int i = 0; i < Count; i++)
                {
                    this.Items[i].CircularGaugeWebAssemblyObject = circularGaugeWebAssemblyObject;
                }
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }
            // Every item is reassigned, not only the new ones. Before the gauge object is set,
            // this hands each item null.
            for (int i = 0; i < Count; i++)
            {
                this.Items[i].CircularGaugeWebAssemblyObject = circularGaugeWebAssemblyObject;
            }
        }

        public CircularGaugeAnnotationCollection()
        {
            // Starts as an empty script array created through OpenSilver interop.
            circularAnnotationCollection = Interop.ExecuteJavaScript("[]");
        }
    }
}
