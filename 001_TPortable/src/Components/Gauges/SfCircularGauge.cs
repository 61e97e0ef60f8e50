using OpenSilver;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using T.Library;

namespace T.Portable.Components.Gauges;
 
    /// <summary>
    /// Canvas that hosts an EJ2 CircularGauge. The gauge is built in script on Loaded, and most
    /// setters do nothing until then.
    /// </summary>
    public class SfCircularGauge : Canvas, IDisposable
    {
        internal object circularGauge;
        private object gaugeHeader;
        public bool IsCompass;
        private HeaderAlignment headerAlignment = HeaderAlignment.Top;
        private CircularScale _mainScale;

        public int LabelsCreated { get; set; }

        public int LabelsQuantity { get; set; } = 10;


        public HeaderAlignment HeaderAlignment
        {
            get { return headerAlignment; }

            set
            {
                headerAlignment = value;

                // The alignment is always stored, but it reaches the script object only after
                // load.
                if (circularGauge == null) return;

                Interop.ExecuteJavaScript("$0.titleStyle.position = $1", circularGauge, headerAlignmentAsString);
            }
        }

        private string headerAlignmentAsString
        {
            get
            {
                if (HeaderAlignment == HeaderAlignment.Bottom)
                    return "Bottom";
                else if (HeaderAlignment == HeaderAlignment.Left)
                    return "Left";
                else if (HeaderAlignment == HeaderAlignment.Right)
                    return "Right";

                return "Top";
            }
        }

        private TextBlock GaugeHeaderTextBlock
        {
            get => GaugeHeader as TextBlock;
        }

        public double GaugeHeight
        {
            set
            {
                if (circularGauge == null) return;

                string widthAsString;

                // NaN fills the host. Other values have a floor of 100, so 80 becomes "100" and
                // 240 stays "240".
                if (double.IsNaN(value))
                {
                    widthAsString = "100%";
                }
                else
                {
                    widthAsString = TConvert.ToString(value > 100 ? value : 100);
                }

                Interop.ExecuteJavaScript("$0.height = $1", circularGauge, widthAsString);
            }
        }

        public double GaugeWidth
        {
            set
            {
                if (circularGauge == null) return;
                var widthAsString = "100%";

                if (!double.IsNaN(value))
                {
                    widthAsString = TConvert.ToString(value > 100 ? value : 100);
                }

                Interop.ExecuteJavaScript("$0.width = $1", circularGauge, widthAsString);

            }
        }

        public object GaugeHeader
        {
            get
            {
                // The first read keeps an empty TextBlock. Later reads return that same instance.
                var newTexBlock = new TextBlock
                {
                    Text = "Header",
                    FontFamily = new FontFamily("Verdana"),
                    FontSize = 12,
                    FontWeight = FontWeights.Normal,
                    Foreground = Toolkit.Wpf.WK.GetBrush(T.Toolkit.Wpf.WK.eThemeColor.Lighter) as Brush
                };

                newTexBlock.Text = String.Empty;
                if (gaugeHeader == null)
                    gaugeHeader = newTexBlock;

                return gaugeHeader;
            }
            set
            {
                if (circularGauge == null) return;
                if (value == null) return;

                // Only a TextBlock is accepted, and only after the script object exists.
                if (!(value is TextBlock)) return;

                gaugeHeader = value;
            }
        }

        public CircularGaugeTypes GaugeType { get; set; }

        public Point GaugeHeaderPosition { get; set; }

        public ObservableCollection<CircularScale> SubScales { get; set; }

        public ObservableCollection<CircularScale> Scales { get; set; }

        public CircularScale MainScale
        {
            get { return _mainScale; }
            set
            {
                _mainScale = value;
            }
        }

        public Style CircularScaleStyle { get; set; }

        public double SpacingMargin { get; set; }

        public CircularGaugeAnnotationCollection Annotations { get; set; }

        public SfCircularGauge()
        {
            Scales = new ObservableCollection<CircularScale>();
            SubScales = new ObservableCollection<CircularScale>();

            Annotations = new CircularGaugeAnnotationCollection();

            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;

            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var schemaName = GaugeHeaderTextBlock.Text;
            var schemaValue = GaugeHeaderTextBlock.FontSize;

            var pointers = Interop.ExecuteJavaScript("[]");

            //http://ej2.syncfusion.com/aspnetcore/documentation/api/circular-gauge/axes/#pointers
            if (Scales.Count > 0)
            {
                var quantity = Scales[0].Pointers.Count;

                // One empty script object per pointer keeps the script pointer indices in step
                // with Scales[0].Pointers.
                for (int i = 0; i < quantity; i++)
                {
                    Interop.ExecuteJavaScript("$0.push({})", pointers);
                }
            }

            //http://ej2.syncfusion.com/aspnetcore/documentation/api/circular-gauge/axes/#ranges
            var labels = Interop.ExecuteJavaScript("[{}]");
            if (Scales.Count > 0)
            {
                var quantity = Scales[0].Ranges.Count;

                for (int i = 0; i < quantity; i++)
                {
                    Interop.ExecuteJavaScript("$0.push({})", labels);
                }
            }

            //http://ej2.syncfusion.com/aspnetcore/documentation/api/circular-gauge/annotation/#annotations
            var annotations = Interop.ExecuteJavaScript("[]");

            if (Annotations.Count > 0)
            {
                var quantity = Annotations.Count;

                for (int i = 0; i < quantity; i++)
                {
                    Interop.ExecuteJavaScript("$0.push({})", annotations);
                }
            }




            var height = "100%";
            var width = "100%";
            var radius = "100%";

            if (!double.IsNaN(Width))
            {
                // The radius is half the smaller side. For example, a 300 by 200 control gives a
                // radius of 100.
                radius = TConvert.ToString(Math.Min(Width, Height) / 2);
                width = TConvert.ToString(Width > 100 ? Width : 100);
            }

            if (!double.IsNaN(Height))
            {
                height = TConvert.ToString(Height > 100 ? Height : 100);
            }

            var domElement = Interop.GetDiv(this);

            var myId = TConvert.ToString(Interop.ExecuteJavaScript("$0.id", domElement));
            var myDivParent = Interop.ExecuteJavaScript("$0.parentNode", domElement);


            circularGauge = Interop.ExecuteJavaScript(@"new ej.circulargauge.CircularGauge({
               background : 'transparent',                            
               enablePersistance: true,
               annotations: $0,
               axes: [{
                     pointers: $1,
                     ranges: $2,
                     radius: $3,
            }],
            })", annotations, pointers, labels, radius);

            
            Interop.ExecuteJavaScript("$0.width = $1", circularGauge, width);
            Interop.ExecuteJavaScript("$0.height = $1", circularGauge, height);

            LabelsCreated = 0;

            if (IsCompass)
            {
                // Label values 0..8 index the names, so both 0 and 8 show E.
                Interop.ExecuteJavaScript(@"$0.axisLabelRender = function (args) {
                        var value = ['E', 'SE', 'S', 'SW', 'W', 'NW', 'N', 'NE', 'E'];
                        var pos = args.value;
                        if(pos < 0) { pos = 0; }
                        if(pos > 8)  { pos = 8; }
                    
                        args.text = value[args.value];
                    }", circularGauge);
            }
            else
            {
                Interop.ExecuteJavaScript("$0.axisLabelRender = $1", circularGauge, Interop.CreateJavascriptCallback(new Action<object>(OnAxisLabelRender)));
            }
            // The gauge is mounted into this canvas by element id. Overflow is hidden so the
            // drawing is clipped to the canvas.
            Interop.ExecuteJavaScript("$0.appendTo($1)", circularGauge, "#" + myId);
            Interop.ExecuteJavaScript("$0.style.overflow = 'hidden'", domElement);

        

            if (Scales.Count > 0)
            {
                // Scales and annotations get the script object so their own setters can reach it.
                foreach (var circularScale in Scales)
                    circularScale.CircularGaugeWebAssemblyObject = circularGauge;
            }

            if (Annotations.Count > 0)
                Annotations.CircularGaugeWebAssemblyObject = circularGauge;
        }

        public void Dispose()
        {

        }

        public static string BrushToRgbaString(Brush brush)
        {
            if (brush is SolidColorBrush)
            {
                return ColorToRgbaString(((SolidColorBrush)brush).Color);
            }

            // Any brush that is not solid comes out as transparent.
            return ColorToRgbaString(Colors.Transparent);
        }

        public static string ColorToRgbaString(Color color)
        {
            // Alpha is scaled to the 0..1 range and formatted with the invariant culture so the
            // decimal separator is always ".". For example, A = 128 gives about 0.502.
            var a = color.A / 255d;
            return string.Format("rgba({0}, {1}, {2}, {3})", color.R, color.G, color.B, a.ToString(CultureInfo.InvariantCulture));
        }

        public void Refresh()
        {
            if (circularGauge == null) return;
            Interop.ExecuteJavaScript("$0.refresh()", circularGauge);
        }

        internal void UpdateAxesRadius()
        {
            // A size that is not set leaves the centre and radius unchanged.
            if (double.IsNaN(Height) || double.IsNaN(Width)) return;

            double height = Height > 100 ? Height : 100;
            double width = (Width > 100 ? Width : 100) / 2;
            double cy = height / 1.5;
            var radius = $"120%";

            // A full 360° sweep centres at height / 2, and 270..359° at height / 1.85. For
            // example, a height of 300 at 360° gives centreY 150. Narrower sweeps use height / 1.5
            // with a 120% radius.
            if (MainScale.SweepAngle >= 270)
            {
                double coef = MainScale.SweepAngle == 360 ? 2 : 1.85;

                cy = height / coef;
                radius = "100%";
            }
            
            Interop.ExecuteJavaScript("$0.centerY  = $1", circularGauge, TConvert.ToString(cy));
            Interop.ExecuteJavaScript("$0.centerX  = $1", circularGauge, TConvert.ToString(width));
            Interop.ExecuteJavaScript("$0.axes[0].radius = $1", circularGauge, radius);
        }

        private void OnAxisLabelRender(object args)
        {
            try
            {
                LabelsCreated += 1;
                
                // Numeric labels are rounded to two decimals.
                double obj = Math.Round(TConvert.ToDouble(TConvert.ToString(Interop.ExecuteJavaScript("$0.text", args))),2);
                
                Interop.ExecuteJavaScript("$0.text = $1", args, obj);

                // Every LabelsQuantity-th label is shown as EndValue, and then the count restarts.
                if (LabelsCreated < LabelsQuantity)
                    return;

                double text = Scales[0].EndValue;
                Interop.ExecuteJavaScript("$0.text = $1", args, text);
                LabelsCreated = 0;

            }
            catch (Exception e)
            {
                Console.WriteLine("Error in OnAxisLabelRender : " + e.Message);
                TException.Log(e);
            }
        }
    }
