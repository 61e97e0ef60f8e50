using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Reflection;
using System.Globalization;
using T.Toolkit.Wpf;
using T.Library;

namespace T.Portable.Components.Gauges
{
    #region Main Gauge
    //
    //SfCircularGauge
    //
    public class SfCircularGauge : Canvas, IDisposable
    {
        /// <summary>
        /// This is the variable to store circularGauge object that is returned from javascript
        /// </summary>
        internal object circularGauge;

        /// <summary>
        /// This is the variable to store gaugeHeader object that is returned from javascript
        /// </summary>
        private object gaugeHeader;

        /// <summary>
        /// This is used to increment the labels count while refreshing the Circular gauge.
        /// </summary>
        public int LabelsCreated { get; set; } = 0;

        /// <summary>
        /// This is used to define annotation labels count.
        /// </summary>
        public int LabelsQuantity { get; set; } = 10;

        /// <summary>
        /// This is the variable to store headerAlignment
        /// </summary>
        private HeaderAlignment headerAlignment = HeaderAlignment.Top;

        /// <summary> 
        /// This defines how to align the header.
        /// </summary> 
        public HeaderAlignment HeaderAlignment
        {
            get
            {
                return headerAlignment;
            }
            set
            {
                headerAlignment = value;
                if (this.circularGauge == null)
                {
                    return;
                }

                // This only takes effect on the live gauge. Before load the value is just stored.
                OpenSilver.Interop.ExecuteJavaScript($@"$0.titleStyle.position = $1", this.circularGauge, this.headerAlignmentAsString);
            }
        }

        /// <summary>
        /// This defines how to align the header.
        /// </summary>
        private string headerAlignmentAsString
        {
            get
            {
                if (this.HeaderAlignment == HeaderAlignment.Bottom)
                {
                    return "Bottom";
                }
                else if (this.HeaderAlignment == HeaderAlignment.Left)
                {
                    return "Left";
                }
                else if (this.HeaderAlignment == HeaderAlignment.Right)
                {
                    return "Right";
                }
                else
                {
                    return "Top";
                }
            }
        }


        /// <summary>
        /// This returns header as a TextBlock.
        /// </summary>
        private TextBlock GaugeHeaderTextBlock
        {
            get
            {
                return this.GaugeHeader as TextBlock;
            }
        }

        /// <summary>
        /// This property can be used to set the height of gauge
        /// </summary>
        public double GaugeHeight
        {
            set
            {
                if (this.circularGauge == null)
                    return;

                // NaN means the gauge fills its host ("100%"). Any other value is clamped to at
                // least 100.
                string height = "100%";

                if (!double.IsNaN(value))
                {
                    height = TConvert.ToString((value <= 100) ?
                     100 :
                      value);
                }

                OpenSilver.Interop.ExecuteJavaScript($@"$0.height = $1", this.circularGauge, height);
            }
        }

        /// <summary>
        /// This property can be used to set the width of gauge.
        /// </summary>
        public double GaugeWidth
        {
            set
            {
                if (this.circularGauge == null)
                    return;

                string width = "100%";

                if (!double.IsNaN(value))
                {
                    width = TConvert.ToString((value <= 100) ?
                     100 :
                      value);
                }

                OpenSilver.Interop.ExecuteJavaScript($@"$0.width = $1", this.circularGauge, width);
            }
        }

        /// <summary>
        /// This property can be used to set the Gauge Header
        /// </summary>
        public object GaugeHeader
        {
            get
            {
                var tb = new TextBlock()
                {
                    Text = "Header",
                    FontFamily = new FontFamily("Verdana"),
                    FontSize = 12,
                    FontWeight = FontWeights.Normal,
                    Foreground = WK.GetBrush(WK.eThemeColor.Black) as Brush,
                };
                // The default header has empty text. The getter stores the first TextBlock it
                // makes and returns that same instance from then on.
                tb.Text = string.Empty;
                if (gaugeHeader == null)
                {
                    gaugeHeader = tb;
                }
                return gaugeHeader;
            }
            set
            {
                // The value is ignored before the gauge is loaded, when it is null, and when it is
                // not a TextBlock.
                if (this.circularGauge == null)
                {
                    return;
                }
                if (value == null)
                {
                    return;
                }
                if (!(value is TextBlock))
                {
                    return;
                }
                gaugeHeader = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the circular gauge (Radial or Linear).
        /// </summary>
        public CircularGaugeTypes GaugeType { get; set; }

        /// <summary>
        /// This defines the gauge header position
        /// </summary>
        public Point GaugeHeaderPosition
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the scales.
        /// </summary>
        public ObservableCollection<CircularScale> SubScales { get; set; }

        #region MainScale

        /// <summary>
        /// This is the variable to store the main scale.
        /// </summary>
        private CircularScale _mainScale;

        /// <summary>
        /// Defines the Main Scale.
        /// </summary>
        public CircularScale MainScale
        {
            get
            {
                return _mainScale;
            }
            set
            {
                _mainScale = value;
            }
        }

        /// <summary>
        ///  Defines a new style for the Circular Scale.
        /// </summary>
        public Style CircularScaleStyle
        {
            get;
            set;
        }

        /// <summary>
        /// Defines space between scales
        /// </summary>
        public double SpacingMargin { get; set; }
        #endregion

        /// <summary>
        /// Gets or sets the annotations.
        /// </summary>
        public CircularGaugeAnnotationCollection Annotations { get; set; }

        /// <summary>
        /// Gets the AxisCollection.
        /// </summary>
        public ObservableCollection<CircularScale> Scales { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IsCompass"/> is compass.
        /// </summary>
        /// <value>
        ///   <c>true</c> if compass; otherwise, <c>false</c>.
        /// </value>
        public bool IsCompass;

        /// <summary>
        /// Initializes a new instance of the <see cref="SfCircularGauge"/> class.
        /// </summary>
        public SfCircularGauge()
        {
            this.Scales = new ObservableCollection<CircularScale>();
            this.SubScales = new ObservableCollection<CircularScale>();
            Annotations = new CircularGaugeAnnotationCollection();
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// This function is invoked on Loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var headerTextBlockText = GaugeHeaderTextBlock.Text;
            var headerTextFontSize = GaugeHeaderTextBlock.FontSize;
            //Looping to create circulargauge pointers object array
            object pointers = OpenSilver.Interop.ExecuteJavaScript("[]");
            if (Scales.Count > 0)
            {
                // The pointer and range counts come from Scales[0] only. The JavaScript gauge is
                // built with a single axis, and every item addresses axes[0].
                int pointerCount = Scales[0].Pointers.Count;
                for (int pointerIndex = 0; pointerIndex < pointerCount; pointerIndex++)
                {
                    OpenSilver.Interop.ExecuteJavaScript($@"$0.push({{}})", pointers);
                }
            }

            //Looping to create circulargauge ranges object array
            object ranges = OpenSilver.Interop.ExecuteJavaScript(@"[{}]");
            if (Scales.Count > 0)
            {
                int rangeLength = Scales[0].Ranges.Count;
                for (int rangeIndex = 0; rangeIndex < rangeLength; rangeIndex++)
                {
                    OpenSilver.Interop.ExecuteJavaScript($@"$0.push({{}})", ranges);
                }
            }

            // One empty slot per annotation is created, so the annotations array length equals
            // Annotations.Count.
            object annotation = OpenSilver.Interop.ExecuteJavaScript(@"[]");
            if (Annotations.Count > 0)
            {
                int annotationLength = Annotations.Count;
                for (int annotationIndex = 0; annotationIndex < annotationLength; annotationIndex++)
                {
                    OpenSilver.Interop.ExecuteJavaScript($@"$0.push({{}})", annotation);
                }
            }

            string height = "100%", width = "100%", radius = "100%";

            if (!double.IsNaN(Width))
            {
                // The axis radius is half the smaller side. For example, Width 300 and Height 200
                // give "100". Without a Height it stays "100%".
                radius = double.IsNaN(Height) ? radius : TConvert.ToString(Math.Min(Width, Height) / 2);
                // Sizes are clamped to at least 100. For example, 80 becomes "100" and 250 stays
                // "250". NaN keeps "100%".
                width = TConvert.ToString((Width <= 100) ? 100 : Width);

            }
            if (!double.IsNaN(Height))
            {
                height = TConvert.ToString((Height <= 100) ? 100 : Height);
            }

            object div = OpenSilver.Interop.GetDiv(this);
            string divID = TConvert.ToString(OpenSilver.Interop.ExecuteJavaScript(@"$0.id", div));
            OpenSilver.Interop.ExecuteJavaScript($@"$0.parentNode", div);
            this.circularGauge = OpenSilver.Interop.ExecuteJavaScript($@"new ej.circulargauge.CircularGauge({{
               background : 'transparent',                            
               enablePersistance: true,
               annotations: $0,
               axes: [{{
                     pointers: $1,
                     ranges: $2,
                     radius: $3,
            }}],
            }})", annotation, pointers, ranges, radius);

            /* Used to dynamically change gauge properties */
            OpenSilver.Interop.ExecuteJavaScript(@"$0.width = $1", this.circularGauge, width);
            OpenSilver.Interop.ExecuteJavaScript(@"$0.height = $1", this.circularGauge, height);
            /* Creating AxisLabelRender delegate */
            {

                // The counter is reset before the label callback is attached, so the counting that
                // OnAxisLabelRender does starts fresh for this render.
                LabelsCreated = 0;
                if (this.IsCompass)
                {
                    // In compass mode the label value is used as an index into nine direction
                    // letters. The axis values are therefore expected to be the whole numbers 0 to
                    // 8, and 'E' appears at both ends so the circle closes.
                    OpenSilver.Interop.ExecuteJavaScript($@"$0.axisLabelRender = function (args) {{
                        var value = ['E', 'SE', 'S', 'SW', 'W', 'NW', 'N', 'NE', 'E'];
                        var pos = args.value;
                        if(pos < 0) {{ pos = 0; }}
                        if(pos > 8)  {{ pos = 8; }}
                    
                        args.text = value[pos];
                    }}", this.circularGauge);
                }
                else
                    OpenSilver.Interop.ExecuteJavaScript(@"$0.axisLabelRender = $1", this.circularGauge, OpenSilver.Interop.CreateJavascriptCallback(new Action<object>(OnAxisLabelRender)));
            }
            /* Appending circular gauge */
            OpenSilver.Interop.ExecuteJavaScript(@"$0.appendTo($1)", this.circularGauge, "#" + divID);
            /* Restricting Scrollbars in silverlight control when integrate with syncfusion webassembly control */
            OpenSilver.Interop.ExecuteJavaScript($@"$0.style.overflow = 'hidden'", div);
            // Handing the gauge object to each scale happens after appendTo. The cached pointer
            // and range values are then pushed into the slots created above.
            if (Scales.Count > 0)
            {
                foreach (CircularScale scaleItem in Scales)
                {
                    scaleItem.CircularGaugeWebAssemblyObject = this.circularGauge;
                }
            }
            if (Annotations.Count > 0)
            {
                Annotations.CircularGaugeWebAssemblyObject = this.circularGauge;
            }
        }

        /// <summary>
        /// This is the Dispose method implementation
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// This convert brush to rgba string
        /// </summary>
        /// <param name="brush"></param>
        /// <returns></returns>
        public static string BrushToRgbaString(Brush brush)
        {
            if (brush is SolidColorBrush solidColorBrush)
            {
                return ColorToRgbaString(solidColorBrush.Color);
            }
            else
            {
                // Any brush that is not a SolidColorBrush is sent as the transparent colour, which
                // has alpha 0.
                return ColorToRgbaString(Colors.Transparent);
            }
        }

        /// <summary>
        /// This is used to convert from color to Rgba String
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static string ColorToRgbaString(Color color)
        {
            // Alpha is scaled from 0–255 to 0–1 and written with the invariant culture, so the
            // decimal separator is always a point. For example, A = 128 gives about 0.502.
            double alpha = color.A / 255d;
            return string.Format("rgba({0}, {1}, {2}, {3})", color.R, color.G, color.B, alpha.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// This is used to refresh the circular gauge
        /// </summary>
        public void Refresh()
        {
            if (this.circularGauge == null)
            {
                return;
            }
            OpenSilver.Interop.ExecuteJavaScript("$0.refresh()", this.circularGauge);
        }

        /// <summary>
        /// This is used to update the radius 
        /// </summary>
        internal void UpdateAxesRadius()
        {
            // This does nothing until both Width and Height are set. It also needs MainScale and
            // the JavaScript gauge to exist.
            if (double.IsNaN(this.Height) || double.IsNaN(this.Width))
            {
                return;
            }
            var height = (Height <= 100) ? 100 : Height;
            var width = (Width <= 100) ? 100 : Width;
            var centerX = width / 2;
            // Partial arcs are centred lower and drawn at 120% radius. For example, a 400 x 300
            // control with a sweep under 270 gives centerX 200 and centerY 200.
            var centerY = height / 1.5;
            var radius = "120%";
            if (MainScale.SweepAngle >= 270)
            {
                // A full 360 sweep is centred vertically (300 / 2 = 150). Sweeps from 270 to 359
                // use 300 / 1.85 ≈ 162.2. Both cases use a 100% radius.
                centerY = MainScale.SweepAngle == 360 ? height / 2 : height / 1.85;
                radius = "100%";
            }

            OpenSilver.Interop.ExecuteJavaScript($@"$0.centerY  = $1", this.circularGauge, TConvert.ToString(centerY));
            OpenSilver.Interop.ExecuteJavaScript($@"$0.centerX  = $1", this.circularGauge, TConvert.ToString(centerX));
            OpenSilver.Interop.ExecuteJavaScript($@"$0.axes[0].radius = $1", this.circularGauge, radius);

        }

        #region Event Functions
        private void OnAxisLabelRender(object args)
        {
            try
            {
                this.LabelsCreated += 1;
                // The label text is rounded to two decimals. For example, "12.3456" becomes 12.35.
                double pos = Math.Round(TConvert.ToDouble(TConvert.ToString((OpenSilver.Interop.ExecuteJavaScript(@"$0.text", args)))), 2);
                OpenSilver.Interop.ExecuteJavaScript(@"$0.text = $1", args, pos);
                // Every LabelsQuantity-th label shows the scale's EndValue instead of its own
                // value. After that the counter restarts. With the default of 10, the 10th, 20th
                // and later labels show EndValue.
                if (this.LabelsCreated < LabelsQuantity)
                {
                    return;
                }
                // This needs at least one scale. Any exception is logged, and the label keeps its
                // rounded text.
                double maxValue = Scales[0].EndValue;
                OpenSilver.Interop.ExecuteJavaScript(@"$0.text = $1", args, maxValue);
                this.LabelsCreated = 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in OnAxisLabelRender : " + ex.Message);
                TException.Log(ex);
            }

        }
        #endregion
    }
    #endregion

    #region Circular Scale Label
    //
    //Circular Scale Label
    //
    public class CircularScaleLabel
    {
        /// <summary>
        /// Gets or sets the label content.
        /// </summary>
        public object Content { get; set; }

        /// <summary>
        /// Gets or sets the label font color.
        /// </summary>
        public Brush Foreground { get; set; }

        /// <summary>
        /// Gets or sets axis label rotation angle.
        /// </summary>
        public double Angle
        {
            get;
            set;
        }
    }
    #endregion

    #region Circular Scale Label Collection
    //
    //Circular Scale Label Collection
    //
    /// <summary>
    /// Represents a collection of CircularScaleLabel.
    /// </summary>
    public class CircularScaleLabelCollection : ObservableCollection<CircularScaleLabel>
    {
    }
    #endregion

    #region Circular Scale Tick
    //
    //Circular Scale Tick
    //
    public class CircularScaleTick
    {
        /// <summary>
        /// Represents the tick shape.
        /// </summary> 
        public TickShape TickShape { get; set; }
    }
    #endregion

    #region Circular Scale Tick Collection
    //
    //Circular Scale Tick Collection
    //
    public class CircularScaleTickCollection : ObservableCollection<CircularScaleTick>
    {
    }
    #endregion

    #region Gauge Gradient Stop
    //
    //Gauge Gradient Stop
    //
    public class GaugeGradientStop
    {
        /// <summary>
        /// Gets or sets the color value at the specific color stop.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the offset of the color stop.
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Defines the current value of the object.
        /// </summary>
        internal double ActualValue
        {
            get;
            set;
        }

    }
    #endregion

    #region Gauge Gradient Stop collection
    //
    //Gauge Gradient Stop collection
    //
    public class GaugeGradientStopCollection : ObservableCollection<GaugeGradientStop>
    {
    }
    #endregion

    #region Circular Range
    //
    //CircularRange
    //
    /// <summary>
    /// Represents a visual, that implements range feature for CircularScale.
    /// </summary>
    public class CircularRange
    {
        public object Tag { get; set; }

        /// <summary>
        /// Defines the start value of the range.
        /// </summary>
        double startValue;
        /// <summary>
        /// Defines a Range geometry.
        /// </summary>
        public PathSegmentCollection RangeSeg
        {
            get;
            set;
        }
        /// <summary>
        /// Defines the range size.
        /// </summary>
        internal double RangeSize
        {
            get;
            set;
        }
        /// <summary>
        /// Defines the size of the scale owner of the range object.
        /// </summary>
        internal Size ParentSize
        {
            get;
            set;
        }
        /// <summary>
        /// Defines the ParentStartValue of the owner of the range object.
        /// </summary>
        internal double ParentStartValue
        {
            get;
            set;
        }
        /// <summary>
        /// Defines the ParentEndValue of the owner of the range object.
        /// </summary>
        internal double ParentEndValue
        {
            get;
            set;
        }
        /// <summary>
        /// Defines the ParentStartAngle of the owner of the range object.
        /// </summary>
        internal double ParentStartAngle
        {
            get;
            set;
        }
        /// <summary>
        /// Defines ClockWiseStartAngle of the owner of the range object.
        /// </summary>
        internal double ClockWiseStartAngle
        {
            get;
            set;
        }
        /// <summary>
        /// Defines the SweepAngle of the owner of the range object.
        /// </summary>
        internal double ParentSweepAngle
        {
            get;
            set;
        }
        /// <summary>
        /// Defines which scale being owner of the range object. 
        /// </summary>
        internal CircularScale ParentScale
        {
            get;
            set;
        }

        /// <summary>
        /// Defines start value of range.
        /// </summary>
        public double StartValue
        {
            get
            {
                return this.startValue;
            }
            set
            {
                this.startValue = value;
                if (CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                // The range object is fetched again from its slot by RangeIndex before each write,
                // so the change lands on the object the gauge holds. Before the gauge object is
                // attached, the value is only cached and is sent later by
                // ApplyInitialSettingsToWebAssemblyObject.
                LoadCircularRangesFromWebAssemblyControl();
                OpenSilver.Interop.ExecuteJavaScript(@"$0.start = $1", this.circularRange, this.startValue);
            }
        }

        /// <summary>
        /// Defines the EndValue of the range.
        /// </summary>
        double endValue;

        /// <summary>
        /// Defines end value of range.
        /// </summary>
        public double EndValue
        {
            get
            {
                return this.endValue;
            }
            set
            {
                this.endValue = value;
                if (CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                LoadCircularRangesFromWebAssemblyControl();
                OpenSilver.Interop.ExecuteJavaScript(@"$0.end = $1", this.circularRange, this.endValue);
            }
        }

        /// <summary>
        /// Defines the InternalEndValue of the range.
        /// </summary>
        internal double InternalEndValue
        {
            get;
            set;
        }
        /// <summary>
        /// Defines the start angle of the range.
        /// </summary>
        internal double StartAngle
        {
            get;
            set;
        }
        /// <summary>
        /// Defines the end angle of the range.
        /// </summary>
        public double EndAngle
        {
            get;
            set;
        }
        /// <summary>
        /// Defines the start point of the range.
        /// </summary>
        public Point StartPoint
        {
            get;
            set;
        }
        /// <summary>
        /// Defines the end point of the range.
        /// </summary>
        public Point EndPoint
        {
            get;
            set;
        }
        /// <summary>
        /// Defines the size of the arc.
        /// </summary>
        public Size Size
        {
            get;
            set;
        }

        /// <summary>
        /// Defines the visibility of the large arc.
        /// </summary>
        internal bool IsLargeArc
        {
            get;
            set;
        }
        /// <summary>
        /// Defines the SweepDirection of Arc.
        /// </summary>
        internal SweepDirection SweepDirection
        {
            get;
            set;
        }

        /// <summary>
        /// Defines the visibility of range.
        /// </summary>
        private Visibility visibility = Visibility.Collapsed;

        /// <summary>
        /// Defines the visibility of the range.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return visibility;
            }
            set
            {
                this.visibility = value;
                if (CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                LoadCircularRangesFromWebAssemblyControl();
                // Visibility is mapped to opacity. Hidden matches neither branch, so it writes
                // nothing.
                if (visibility == Visibility.Visible)
                {
                    OpenSilver.Interop.ExecuteJavaScript(@"$0.opacity = 1.0", this.circularRange);
                }
                if (visibility == Visibility.Collapsed)
                {
                    OpenSilver.Interop.ExecuteJavaScript(@"$0.opacity = 0.0", this.circularRange);
                }
            }
        }

        /// <summary>
        /// Defines the stroke color of the range object.
        /// </summary>
        private Brush stroke;
        /// <summary>
        /// Gets or sets the stroke color of the range.
        /// </summary>
        public Brush Stroke
        {
            get
            {
                return stroke;
            }
            set
            {
                stroke = value;
                if (CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                LoadCircularRangesFromWebAssemblyControl();
                OpenSilver.Interop.ExecuteJavaScript(@"$0.color = $1", this.circularRange, SfCircularGauge.BrushToRgbaString(this.stroke));
            }
        }

        /// <summary>
        /// Gets or sets the stroke thickness of the range.
        /// </summary>
        public double StrokeThickness
        {
            get
            {
                return this.strokeThickness;
            }
            set
            {
                this.strokeThickness = value;
                // The thickness is forwarded to StartWidth and EndWidth. These write straight to
                // the current JavaScript range object, even before the gauge is attached.
                StartWidth = value;
                EndWidth = value;
            }
        }
        /// <summary>
        /// Gets or sets the log base value of the radial gauge.
        /// </summary>
        internal int LogBase
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets a value indicating whether this is IsLogarithmic radial axis.
        /// </summary>
        /// <value>
        /// <c>true</c> if scale is logarithmic; otherwise, <c>false</c>.
        /// </value>
        public bool IsLogarithmic
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the start point stroke thickness of the range that is rendered relatively to the center.
        /// </summary>
        public double StartWidth
        {
            get
            {
                // The getter reads back from the JavaScript object rather than from a C# field.
                return TConvert.ToDouble(OpenSilver.Interop.ExecuteJavaScript(@"$0.startWidth", this.circularRange));
            }
            set
            {
                OpenSilver.Interop.ExecuteJavaScript(@"$0.startWidth = $1", this.circularRange, value);
            }
        }


        /// <summary>
        /// Gets or sets the end point stroke thickness of the range that is rendered relatively to the center..
        /// </summary>
        public double EndWidth
        {
            get
            {
                return TConvert.ToDouble(OpenSilver.Interop.ExecuteJavaScript(@"$0.endWidth", this.circularRange));
            }
            set
            {
                OpenSilver.Interop.ExecuteJavaScript(@"$0.endWidth = $1", this.circularRange, value);
            }
        }


        /// <summary>
        /// Gets or sets the color value at the specific color stop.
        /// </summary>
        public GaugeGradientStopCollection GradientStops { get; set; }

        /// <summary>
        /// Gets or sets the start inner offset of a range.
        /// </summary>
        public double InnerStartOffset
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the end inner offset of a range.
        /// </summary>
        public double InnerEndOffset
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the start outer offset of a range.
        /// </summary>
        public double OuterStartOffset
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the end outer offset of a range.
        /// </summary>
        public double OuterEndOffset
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        public double Offset
        {
            get;
            set;
        }

        internal double InternalRangeOffset = 1;

        object circularRange;

        private double strokeThickness = 2;

        object circularGaugeWebAssemblyObject;

        public object CircularGaugeWebAssemblyObject
        {
            get
            {
                return this.circularGaugeWebAssemblyObject;
            }
            set
            {
                this.circularGaugeWebAssemblyObject = value;
                if (this.circularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                this.ApplyInitialSettingsToWebAssemblyObject();
            }
        }

        public object RangeIndex { get; set; } = 0;

        public CircularRange()
        {
            // A placeholder object lets StartWidth and EndWidth be set before the gauge exists.
            // The widths set here are what ApplyInitialSettingsToWebAssemblyObject reads back and
            // copies into the gauge's slot.
            circularRange = OpenSilver.Interop.ExecuteJavaScript("new Object()");
        }

        private void ApplyInitialSettingsToWebAssemblyObject()
        {


            // The widths set before load are read from the placeholder object, then the slot is
            // loaded and they are written onto it.
            double startWidth = this.StartWidth, endWidth = this.EndWidth;
            this.LoadCircularRangesFromWebAssemblyControl();
            OpenSilver.Interop.ExecuteJavaScript(@"$0.start = $1", this.circularRange, this.StartValue);
            OpenSilver.Interop.ExecuteJavaScript(@"$0.end = $1", this.circularRange, this.EndValue);
            OpenSilver.Interop.ExecuteJavaScript(@"$0.color = $1", this.circularRange, SfCircularGauge.BrushToRgbaString(this.Stroke));
            OpenSilver.Interop.ExecuteJavaScript(@"$0.startWidth = $1", this.circularRange, startWidth);
            OpenSilver.Interop.ExecuteJavaScript(@"$0.endWidth = $1", this.circularRange, endWidth);
            if (visibility == Visibility.Visible)
            {
                OpenSilver.Interop.ExecuteJavaScript(@"$0.opacity = 1.0", this.circularRange);
            }
            if (visibility == Visibility.Collapsed)
            {
                OpenSilver.Interop.ExecuteJavaScript(@"$0.opacity = 0.0", this.circularRange);
            }
            // The filled object is written back into its slot, so the gauge holds these settings.
            SaveCircularRangesToWebAssemblyControl();
        }
        private void LoadCircularRangesFromWebAssemblyControl()
        {
            this.circularRange = OpenSilver.Interop.ExecuteJavaScript(@"$0.axes[0].ranges[$1]", this.CircularGaugeWebAssemblyObject, this.RangeIndex);
        }
        private void SaveCircularRangesToWebAssemblyControl()
        {
            OpenSilver.Interop.ExecuteJavaScript(@"$0.axes[0].ranges[$1] = $2", this.CircularGaugeWebAssemblyObject, this.RangeIndex, this.circularRange);
        }
    }
    #endregion

    #region Circular Range Collection
    //
    //Circular Range Collection
    //
    public class CircularRangeCollection : ObservableCollection<CircularRange>
    {
        internal object circularRange;
        object circularGaugeWebAssemblyObject;

        public object CircularGaugeWebAssemblyObject
        {
            get
            {
                return this.circularGaugeWebAssemblyObject;
            }
            set
            {
                this.circularGaugeWebAssemblyObject = value;
                if (this.circularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                int count = this.Count;
                for (int iCount = 0; iCount < count; iCount++)
                {
                    // The gauge object is passed to every range, and each one pushes its cached
                    // settings into its slot.
                    this.Items[iCount].CircularGaugeWebAssemblyObject = this.circularGaugeWebAssemblyObject;
                }
            }
        }

        public CircularRangeCollection(object circularScale)
        {
            this.circularRange = circularScale;
        }
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    // The offset of one matches the extra empty entry at slot 0 that OnLoaded puts
                    // in the ranges array. Renumbering every item on each Add keeps the indexes
                    // dense.
                    this.Items[i].RangeIndex = i + 1;
                }
            }
        }
    }
    #endregion

    #region Circular Pointer
    //
    //Circular Pointer
    //
    /// <summary>
    /// Defines a pointer that act as a needle, shape or bar.
    /// </summary>
    public class CircularPointer
    {
        /// <summary>
        /// Defines the value of the pointer.
        /// </summary>
        double pointerValue;

        /// <summary>
        /// Defines the pointer type.
        /// </summary>
        private PointerType pointerType;

        object circularGaugeWebAssemblyObject;

        object circularPointer;

        /// <summary>
        /// Gets or sets the index pointer collection tool.
        /// </summary>
        public int PointerIndex { get; set; }

        /// <summary>
        /// Gets or sets the width of the range pointer.
        /// </summary>
        public double Width
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the height of the range pointer.
        /// </summary>
        public double Height
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the RangePointer stroke.
        /// </summary>
        public Brush RangePointerStroke
        {
            get
            {
                return rangePointerStroke;
            }
            set
            {
                // Colours are accepted only for the matching pointer type. Set PointerType before
                // the stroke, or the value is dropped.
                if (this.PointerType != PointerType.RangePointer)
                {
                    return;
                }
                this.rangePointerStroke = value;
                if (CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                OpenSilver.Interop.ExecuteJavaScript(@"$0.color = $1", this.circularPointer, SfCircularGauge.BrushToRgbaString(this.rangePointerStroke));
                // Bar and marker pointers hide the needle cap. A needle's cap takes the needle
                // colour instead.
                OpenSilver.Interop.ExecuteJavaScript(@"$0.cap.color = 'transparent'", this.circularPointer);
            }
        }

        /// <summary>
        /// The RangePointerStrokeThickness variable is used to store the thickness of the rangePointer 
        /// </summary>
        private double rangePointerStrokeThickness = 10;

        /// <summary>
        /// Gets or sets the RangePointerStroke thickness.
        /// </summary>
        public double RangePointerStrokeThickness
        {
            get
            {
                return rangePointerStrokeThickness;
            }
            set
            {
                // This is ignored for needle pointers. Range and symbol pointers accept it.
                if (this.PointerType == PointerType.NeedlePointer)
                {
                    return;
                }
                this.rangePointerStrokeThickness = value;
                if (CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                OpenSilver.Interop.ExecuteJavaScript(@"$0.pointerWidth = $1", this.circularPointer, this.rangePointerStrokeThickness);
            }
        }

        /// <summary>
        /// Gets or sets the type of the symbol.
        /// </summary>
        public Symbol Symbol { get; set; }

        /// <summary>
        /// Gets or sets the SymbolPointer stroke.
        /// </summary>
        public Brush SymbolPointerStroke
        {
            get
            {
                return symbolPointerStroke;
            }
            set
            {
                if (this.PointerType != PointerType.SymbolPointer)
                {
                    return;
                }
                this.symbolPointerStroke = value;
                if (CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                OpenSilver.Interop.ExecuteJavaScript(@"$0.color = $1", this.circularPointer, SfCircularGauge.BrushToRgbaString(this.symbolPointerStroke));
                OpenSilver.Interop.ExecuteJavaScript(@"$0.cap.color = 'transparent'", this.circularPointer);
            }
        }

        /// <summary>
        /// Gets or sets the height of the symbol pointer.
        /// </summary>
        public double SymbolPointerHeight
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the width of the symbol pointer.
        /// </summary>
        public double SymbolPointerWidth
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the SymbolPointer template.
        /// </summary>
        public DataTemplate SymbolPointerTemplate { get; set; }

        /// <summary>
        /// Gets or sets the NeedlePointer stroke.
        /// </summary>
        public Brush NeedlePointerStroke
        {
            get
            {
                return needlePointerStroke;
            }
            set
            {
                if (this.PointerType != PointerType.NeedlePointer)
                {
                    return;
                }
                this.needlePointerStroke = value;
                if (CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                OpenSilver.Interop.ExecuteJavaScript(@"$0.color = $1", this.circularPointer, SfCircularGauge.BrushToRgbaString(this.needlePointerStroke));
                OpenSilver.Interop.ExecuteJavaScript(@"$0.cap.color = $1", this.circularPointer, SfCircularGauge.BrushToRgbaString(this.needlePointerStroke));
            }
        }

        /// <summary>
        /// Variable to hold the NeedlePointerStroke thickness
        /// </summary>
        private double needlePointerStrokeThickness = 10;
        /// <summary>
        /// Gets or sets the NeedlePointerStroke thickness.
        /// </summary>
        public double NeedlePointerStrokeThickness
        {
            get
            {
                return needlePointerStrokeThickness;
            }
            set
            {
                // This is ignored for range pointers, but symbol pointers accept it. Both
                // thickness properties write to the same pointerWidth.
                if (this.PointerType == PointerType.RangePointer)
                {
                    return;
                }
                this.needlePointerStrokeThickness = value;
                if (CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                OpenSilver.Interop.ExecuteJavaScript(@"$0.pointerWidth = $1", this.circularPointer, this.needlePointerStrokeThickness);
            }
        }

        /// <summary>
        /// Gets or sets the NeedleLength of the NeedlePointer.
        /// </summary>
        public double NeedleLengthFactor
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the type of the NeedlePointer.
        /// </summary>
        public NeedlePointerType NeedlePointerType { get; set; }
        /// <summary>
        /// Gets or sets the NeedlePointerCap stroke.
        /// </summary>
        public Brush PointerCapStroke { get; set; }

        /// <summary>
        /// Gets or sets the PointerCap diameter.
        /// </summary>
        public double PointerCapDiameter
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the PointerCap radius as a factor.
        /// </summary>
        public double KnobRadiusFactor
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the PointerCap stroke.
        /// </summary>
        public Brush KnobStroke { get; set; }

        /// <summary>
        /// Gets or sets the PointerCap stroke thickness.
        /// </summary>
        public double KnobStrokeThickness
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the PointerCap stroke fill.
        /// </summary>
        public Brush KnobFill { get; set; }

        /// <summary>
        /// Gets or sets the visibility of the RangePointer.
        /// </summary>
        public Visibility RangePointerVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the visibility of the SymbolPointer.
        /// </summary>
        public Visibility SymbolPointerVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the visibility of the NeedlePointer.
        /// </summary>
        public Visibility NeedlePointerVisibility
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the value of the pointer.
        /// </summary>
        public double Value
        {
            get
            {
                return pointerValue;
            }
            set
            {
                this.pointerValue = value;
                // circularPointer stays null until the gauge object is attached. Until then the
                // value is only stored and is sent during attach.
                if (CircularGaugeWebAssemblyObject == null || this.circularPointer == null)
                {
                    return;
                }
                OpenSilver.Interop.ExecuteJavaScript(@"$0.value = $1", this.circularPointer, this.pointerValue);
            }
        }

        /// <summary>
        /// Gets or sets the start value of range object.
        /// </summary>
        public double RangeStart
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the type of the pointer.
        /// </summary>
        public PointerType PointerType
        {
            get
            {
                return pointerType;
            }
            set
            {
                this.pointerType = value;
                if (CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                // The pointer slot is reloaded so the type change lands on the object the gauge
                // holds.
                LoadCircularPointerFromWebAssemblyControl();
                switch (this.pointerType)
                {
                    case PointerType.NeedlePointer:
                        OpenSilver.Interop.ExecuteJavaScript(@"$0.type = 'Needle'", this.circularPointer);
                        break;
                    case PointerType.RangePointer:
                        OpenSilver.Interop.ExecuteJavaScript(@"$0.type = 'RangeBar'", this.circularPointer);
                        break;
                    case PointerType.SymbolPointer:
                        OpenSilver.Interop.ExecuteJavaScript(@"$0.type = 'Marker'", this.circularPointer);
                        break;
                    default:
                        OpenSilver.Interop.ExecuteJavaScript(@"$0.type = 'Needle'", this.circularPointer);
                        break;
                }

            }
        }

        private string PointerTypeString
        {
            get
            {
                switch (this.pointerType)
                {
                    case PointerType.NeedlePointer:
                        return "Needle";
                    case PointerType.RangePointer:
                        return "RangeBar";
                    case PointerType.SymbolPointer:
                        return "Marker";
                    default:
                        return "Needle";
                }
            }
        }

        /// <summary>
        /// Gets or sets enable animation.
        /// </summary>
        public bool EnableAnimation
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the offset for the position of the pointer.
        /// </summary>
        public double Offset
        {
            get;
            set;
        }

        /// <summary>
        /// Enables or disables pointer dragging.
        /// </summary>
        public bool EnableDragging
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the start offset position of the range pointer.
        /// </summary>
        public double RangeStartOffset
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the end offset position of the range pointer.
        /// </summary>
        public double RangeEndOffset
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the TailLengthFactor as a factor.
        /// </summary>
        public double TailLengthFactor
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the TailFill.
        /// </summary>
        public Brush TailFill { get; set; }

        /// <summary>
        /// Gets or sets the TailStroke.
        /// </summary>
        public Brush TailStroke
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the tail stroke thickness.
        /// </summary>
        public double TailStrokeThickness
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the start and end ends of the axis range.
        /// </summary>
        public RangeCap RangeCap { get; set; }

        /// <summary>
        /// Gets or sets the angle value.
        /// </summary>
        internal double Angle { get; set; }

        public object CircularGaugeWebAssemblyObject
        {
            get
            {
                return circularGaugeWebAssemblyObject;
            }
            set
            {
                circularGaugeWebAssemblyObject = value;
                if (circularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                this.ApplyInitialSettingsToWebAssemblyObject();
            }
        }

        /// <summary>
        /// The RangePointerStroke variable used to store the stroke of the RangePointer
        /// </summary>
        private Brush rangePointerStroke = new SolidColorBrush(Color.FromArgb(255, 0, 0, 144));

        /// <summary>
        /// The SymbolPointerStroke variable used to store the stroke of the SymbolPointer
        /// </summary>
        private Brush symbolPointerStroke = new SolidColorBrush(Color.FromArgb(255, 0, 0, 144));

        /// <summary>
        /// The NeedlePointerStroke variable used to store the stroke of the NeedlePointer
        /// </summary>
        private Brush needlePointerStroke = new SolidColorBrush(Color.FromArgb(255, 0, 0, 144));

        private void ApplyInitialSettingsToWebAssemblyObject()
        {

            this.LoadCircularPointerFromWebAssemblyControl();
            OpenSilver.Interop.ExecuteJavaScript(@"$0.value = $1", this.circularPointer, this.Value);
            // The symbol colour is written first as the default. Range and needle pointers then
            // overwrite it with their own colour.
            OpenSilver.Interop.ExecuteJavaScript(@"$0.color = $1", this.circularPointer, SfCircularGauge.BrushToRgbaString(this.SymbolPointerStroke));
            if (this.PointerType == PointerType.RangePointer)
            {
                OpenSilver.Interop.ExecuteJavaScript(@"$0.color = $1", this.circularPointer, SfCircularGauge.BrushToRgbaString(this.RangePointerStroke));
                OpenSilver.Interop.ExecuteJavaScript(@"$0.pointerWidth = $1", this.circularPointer, this.RangePointerStrokeThickness);
            }
            if (this.PointerType == PointerType.NeedlePointer)
            {
                OpenSilver.Interop.ExecuteJavaScript(@"$0.color = $1", this.circularPointer, SfCircularGauge.BrushToRgbaString(this.NeedlePointerStroke));
                OpenSilver.Interop.ExecuteJavaScript(@"$0.cap.color = $1", this.circularPointer, SfCircularGauge.BrushToRgbaString(this.NeedlePointerStroke));
                OpenSilver.Interop.ExecuteJavaScript(@"$0.pointerWidth = $1", this.circularPointer, this.NeedlePointerStrokeThickness);
            }
            OpenSilver.Interop.ExecuteJavaScript(@"$0.type = $1", this.circularPointer, this.PointerTypeString);
            OpenSilver.Interop.ExecuteJavaScript(@"$0.radius = '100%'", this.circularPointer);
            // Animation is turned off, so value changes show at once instead of sweeping.
            OpenSilver.Interop.ExecuteJavaScript(@"$0.animation = {enable: false}", this.circularPointer);
            SaveCircularPointerToWebAssemblyControl();
        }
        private void LoadCircularPointerFromWebAssemblyControl()
        {
            this.circularPointer = OpenSilver.Interop.ExecuteJavaScript(@"$0.axes[0].pointers[$1]", this.CircularGaugeWebAssemblyObject, this.PointerIndex);
        }
        private void SaveCircularPointerToWebAssemblyControl()
        {
            // The configured object is written back into its slot by PointerIndex.
            OpenSilver.Interop.ExecuteJavaScript(@"$0.axes[0].pointers[$1] = $2", this.CircularGaugeWebAssemblyObject, this.PointerIndex, this.circularPointer);
        }
    }
    #endregion

    #region Circular Pointer Collection
    //
    //Circular Pointer Collection
    //
    public class CircularPointerCollection : ObservableCollection<CircularPointer>
    {
        bool isControlLoaded = false;
        internal object circularScale, circularPointerCollection;

        object circularGaugeWebAssemblyObject;

        public object CircularGaugeWebAssemblyObject
        {
            get
            {
                return this.circularGaugeWebAssemblyObject;
            }
            set
            {
                this.circularGaugeWebAssemblyObject = value;
                if (this.circularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                int count = this.Count;
                for (int iCount = 0; iCount < count; iCount++)
                {
                    // The gauge object is passed to every pointer, and each one pushes its cached
                    // settings.
                    this.Items[iCount].CircularGaugeWebAssemblyObject = this.circularGaugeWebAssemblyObject;
                }
            }
        }

        public CircularPointerCollection()
        {
            this.circularPointerCollection = OpenSilver.Interop.ExecuteJavaScript("[]");
        }
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    // Pointer slots are zero-based, because OnLoaded builds the pointers array
                    // with no leading entry.
                    this.Items[i].PointerIndex = i;
                }
            }
        }
    }
    #endregion

    #region Gauge Annotation
    //
    //Gauge Annotation
    //
    public class GaugeAnnotation
    {
        private object circularGaugeWebAssemblyObject;
        private object content;
        /// <summary>
        /// Gets or sets the annotation angle.
        /// </summary>
        public double Angle
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets divisions offset.
        /// </summary>
        public double Offset
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or sets alignment when relating view bounds.
        /// </summary>
        public ViewAlignment HorizontalPosition
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or sets alignment when relating view bounds.
        /// </summary>
        public ViewAlignment VerticalPosition
        {
            get;
            set;
        }

        /// <summary>
        /// Annotation values are only stored here. Nothing in this class writes them to the
        /// JavaScript gauge.
        /// </summary>
        public object CircularGaugeWebAssemblyObject
        {
            get
            {
                return circularGaugeWebAssemblyObject;
            }
            set
            {
                circularGaugeWebAssemblyObject = value;
            }
        }

        public object Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
            }
        }

        /// <summary>
        /// The ContentColor variable used to store the color value of the Content
        /// </summary>
        private Brush contentColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 144));

        /// <summary>
        /// Gets or sets the color of the content.
        /// </summary>
        public Brush ContentColor
        {
            get
            {
                return contentColor;
            }
            set
            {
                contentColor = value;
            }
        }


        /// <summary>
        /// Used to store the Annotation view margin as 'Point'
        /// </summary>
        private Point viewMargin = new Point(0, 0);

        /// <summary>
        /// Gets or sets the annotation view margin value
        /// </summary>
        public Point ViewMargin
        {
            get
            {
                return viewMargin;
            }
            set
            {
                viewMargin = value;
            }
        }
    }
    #endregion
}
