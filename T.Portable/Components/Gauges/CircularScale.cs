using System.Windows;
using System.Windows.Media;
using OpenSilver;
using T.Library;
using T.Toolkit.Wpf;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Wraps the first axis of the script gauge. Most setters store the value and send it to script
    /// only after CircularGaugeWebAssemblyObject is set; others are read only when the initial
    /// settings are applied.
    /// </summary>
    public class CircularScale
    {
        /// <summary>
        /// Script handle for axes[0]; null until ApplyInitialSettingsToWebAssemblyObject runs.
        /// </summary>
        internal object circularScale;
        /// <summary>
        /// These constants are not read anywhere in this class.
        /// </summary>
        const double DEFAULT_MAJOR_TICK_HEIGHT = 12, DEFAULT_MAJOR_TICK_WIDTH = 3,
                     DEFAULT_MINOR_TICK_HEIGHT = 6, DEFAULT_MINOR_TICK_WIDTH = 2;

        /// <summary>
        /// True only after the gauge object was assigned and the axis handle fetched.
        /// </summary>
        private bool IsReady
        {
            get
            {
                return circularScale != null && CircularGaugeWebAssemblyObject != null;
            }
        }

        private object circularGaugeWebAssemblyObject;
        public object CircularGaugeWebAssemblyObject
        {
            get { return circularGaugeWebAssemblyObject; }
            set
            {
                circularGaugeWebAssemblyObject = value;
                if (circularGaugeWebAssemblyObject == null) 
                {
                    return;
                }
               
                // Must run before the collections get the object, since it fetches the axis handle
                // they may depend on.
                ApplyInitialSettingsToWebAssemblyObject();
                Pointers.CircularGaugeWebAssemblyObject = circularGaugeWebAssemblyObject;
                Ranges.CircularGaugeWebAssemblyObject = circularGaugeWebAssemblyObject;
               
            }
        }

        /// <summary>
        /// Gets or sets the brush that describes the <see cref="CircularScale" />'s 
        /// background.
        /// </summary>        
        public Brush Background
        {
            get;set;
        }

        public PathSegmentCollection ScaleSeg
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the ticks are to be 
        /// hidden/visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the <see cref="CircularScale" />'s 
        /// ticks are visible; otherwise, <c>false</c>.
        /// </value>
        public bool ShowTicks
        {
            get
            {
                return showTicks;
            }

            set
            {
                showTicks = value;
                // Before attachment the value is only remembered and applied later by
                // ApplyInitialSettingsToWebAssemblyObject.
                if (CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                // Hiding zeroes the tick sizes; showing them again applies the settings again.
                if (IsReady && !showTicks)
                {
                    Interop.ExecuteJavaScript(@"$0.axes[0].majorTicks.width = $1", CircularGaugeWebAssemblyObject, 0);
                    Interop.ExecuteJavaScript(@"$0.axes[0].majorTicks.height = $1", CircularGaugeWebAssemblyObject, 0);
                    Interop.ExecuteJavaScript(@"$0.axes[0].minorTicks.width = $1", CircularGaugeWebAssemblyObject, 0);
                    Interop.ExecuteJavaScript(@"$0.axes[0].minorTicks.height = $1", CircularGaugeWebAssemblyObject, 0);
                }
                else if (IsReady)
                {
                    ApplyInitialSettingsToWebAssemblyObject();
                }
            }
        }


        /// <summary>
        /// Gets or sets a value that indicates whether the labels (if any defined)
        /// is to be hidden/visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the <see cref="CircularScale" />'s 
        /// labels are visible; otherwise, <c>false</c>.
        /// </value>
        public bool ShowLabels
        {
            get
            {
                return showLabels;
            }
            set
            {
                showLabels = value;

                if (CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                // A font size of 0px hides labels in place of removing them.
                double fontSize = 0;
                if (showLabels)
                {
                    fontSize = FontSize;
                }
                if (IsReady)
                {
                    Interop.ExecuteJavaScript(@"$0.axes[0].labelStyle.font.size = $1", CircularGaugeWebAssemblyObject, fontSize.ToString() + "px");
                }
            }
        }
        /// <summary>
        /// Gets or sets the brush that describes the <see cref="CircularScale" />'s 
        /// rim.
        /// </summary>        
        public Brush RimStroke
        {
            get;
            set;
        }= new SolidColorBrush(Color.FromArgb(62, 108, 0, 0));

        /// <summary>
        /// Gets or sets a value that indicates whether the rim's stroke is to be 
        /// hidden/visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if <see cref="CircularScale" />'s rim's stroke is to be 
        /// visible; otherwise, <c>false</c>.
        /// </value>
        public bool ShowRim
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates the thickness of the rim's stroke.
        /// </summary>        
        public double RimStrokeThickness
        {
            get
            {
                return rimStrokeThickness;
            }
            set
            {
                rimStrokeThickness = value;
                if (CircularGaugeWebAssemblyObject == null)
                    return;
                // Uses circularScale, which can still be null if the gauge object was set but the
                // axis handle not yet fetched.
                Interop.ExecuteJavaScript(@"$0.lineStyle.width = $1", circularScale, rimStrokeThickness);
                Interop.ExecuteJavaScript(@"$0.ranges[0].startWidth = $1", circularScale, rimStrokeThickness);
                Interop.ExecuteJavaScript(@"$0.ranges[0].endWidth = $1", circularScale, rimStrokeThickness);
                // Ticks sit half the rim width inward so they start at the rim's center line; e.g.
                // thickness 5 gives offset 2.5.
                double offset = RimStrokeThickness / 2;
                Interop.ExecuteJavaScript(@"$0.axes[0].majorTicks.offset = $1", CircularGaugeWebAssemblyObject, offset);
                Interop.ExecuteJavaScript(@"$0.axes[0].minorTicks.offset = $1", CircularGaugeWebAssemblyObject, offset);
            }
        }

        /// <summary>
        /// Gets or sets a value that describes the scale type for numeric label.
        /// The various possible scale types are Auto, Thousands, Millions, 
        /// Billions, Trillions, Quadrillions, Quintillions
        /// </summary>
        /// <value>
        /// NumericScaleType.
        /// </value>
        public NumericScaleType NumericScaleType
		{
			get;set;
		}

        /// <summary>
        /// Gets or sets a value that indicates whether tick label hiding is enabled.
        /// </summary>
        public bool EnableSmartLabels
        {
            get;
            set;
        }

        public int NoOfFractionalDigit
        {
            get;
            set;
        }

        public LabelPosition LabelPosition
        {
            get;
            set;
        }

        public double LabelOffset
        {
            get;
            set;
        }

        public TickPosition TickPosition
        {
            get;
            set;
        }

        public double MajorTickOffset
        {
            get;
            set;
        }

        public double MinorTickOffset
        {
            get;
            set;
        }

        public RangePointerPosition RangePointerPosition
        {
            get;
            set;
        }

        public double RangePointerOffset
        {
            get;
            set;
        }

        public RangePosition RangePosition
        {
            get;
            set;
        }

        public double RangeOffset
        {
            get;
            set;
        }

        public double RimStartOffset
        {
            get;
            set;
        }

        public double RimEndOffset
        {
            get;
            set;
        }

        public double RadiusFactor
        {
            get;
            set;
        }

        internal CircularScaleLabelCollection Labels
        {
            get;
            set;
        }

        public CircularRangeCollection Ranges
        {
            get;set;
        }

        public CircularPointerCollection Pointers
        {
            get;set;
        }

        public SweepDirection SweepDirection
        {
            get;
            set;
        }

        /// <summary>
        /// Default 270° with a 135° start gives the usual open-bottom gauge.
        /// </summary>
        private double sweepAngle = 270;

        /// <summary>
        /// Gets or sets a value that indicates the angle of the arc of the scale.
        /// </summary>
        /// <value>Value must be between 1° and 360°.</value>
        public double SweepAngle
        {
            get { return sweepAngle; }
            set
            {
                sweepAngle = value;
            }
        }

        /// <summary>
        /// Wraps once past 360; e.g. StartAngle 225 + sweep 270 = 495 gives 135.
        /// </summary>
        public double EndAngle
        {
            get
            {
                double angle = StartAngle + sweepAngle;
                if(angle > 360)
                {
                    angle = angle - 360;
                }
                return angle;
            }
        }

        /// <summary>
        /// Stored value; the getter adds 90, so the default 135 reads back as 225.
        /// </summary>
        private double startAngle = 135;
        /// <summary>
        /// Gets or sets a value that indicates the angle at which the arc of 
        /// the scale starts.
        /// </summary>
        /// <value>Value must be equal or between 0° and 360°.</value>
        public double StartAngle
        {
            // The getter returns value + 90, so the property doesn't round-trip; set 0, read 90.
            get { return  startAngle + 90; }
            set { startAngle = value; }
        }

        public Point EndPoint
        {
            get;
            set;
        }

        public Point StartPoint
        {
            get;
            set;
        }

        public bool BindRangeStrokeToLabels
        {
            get;
            set;
        }

        public bool BindRangeStrokeToTicks
        {
            get;
            set;
        }

        public double TickLength
        {
            get;
            set;
        }

        public double SmallTickLength
        {
            get;
            set;
        }

        public Brush TickStroke
        {
            get;
            set;
        }

        public Brush LabelStroke
        {
            get;
            set;
        }

        /// <summary>
        /// Gets labels font size;
        /// </summary>
        public double FontSize
        {
            get;
            set;
        } = 10;

        public bool LabelAutoSizeChange
        {
            get;
            set;
        }

        public string LabelPostfix
        {
            get;
            set;
        }

        public string LabelPrefix
        {
            get;
            set;
        }

        public Brush SmallTickStroke
        {
            get;
            set;
        }

        public double TickStrokeThickness
        {
            get;
            set;
        }

        public double SmallTickStrokeThickness
        {
            get;
            set;
        }

        private double endValue = 100;

        /// <summary>
        /// Gets or sets a value that indicates start value of the scale.
        /// </summary>
        public double StartValue
        {
            get { return startValue; }
            set
            {
                startValue = value;
                if(CircularGaugeWebAssemblyObject == null)
                {
                    return;

                }
                    Interop.ExecuteJavaScript(@"$0.minimum = $1", circularScale, startValue);
                    Interop.ExecuteJavaScript(@"$0.ranges[0].start = $1", circularScale, startValue);
                
                
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates end value of the scale.
        /// </summary>
        public double EndValue
        {
            get { return endValue; }
            set
            {
                endValue = value;
                if(CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                // The axis maximum and the rim range end move together.
                Interop.ExecuteJavaScript(@"$0.maximum = $1", circularScale, endValue);
                Interop.ExecuteJavaScript(@"$0.ranges[0].end = $1", circularScale, endValue);
                
            }
        }

        private double interval = 10;
        /// <summary>
        /// Gets or sets a value that indicates the distance between successive 
        /// major ticks.
        /// </summary>
        /// <value>Value must be a non negative value.</value>
        public double Interval
        {
            get { return interval; }
            set
            {
                interval = value;
                if(CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                    if (!ShowTicks)
                    {
                        return;
                }
                    
                Interop.ExecuteJavaScript(@"$0.majorTicks.interval = $1", circularScale, interval);
                Interop.ExecuteJavaScript(@"$0.minorTicks.interval = $1", circularScale, MinorTicksInterval);
                
            }
        }

        
        private int minorTicksPerInterval = 1;
        /// <summary>
        /// Gets or sets a value that indicates the number of small ticks between
        /// major ticks.
        /// </summary>
        /// <value>Value must be equal or greater than 1.</value>
        public int MinorTicksPerInterval
        {
            get
            {
                return minorTicksPerInterval;
            }
            set
            {
                minorTicksPerInterval = value;
                if(CircularGaugeWebAssemblyObject == null)
                {
                    return;
                }
                    if (!ShowTicks)
                    {
                        return;
                    }
                    // Sends the derived spacing, not the count.
                    Interop.ExecuteJavaScript(@"$0.minorTicks.interval = $1", circularScale, MinorTicksInterval);
                
            }
        }

        /// <summary>
        /// Spacing between minor ticks in value units; counts below 1 are treated as 1. E.g.
        /// Interval 10 with 4 per interval gives 10 / 5 = 2; with 0 or 1 it gives 5.
        /// </summary>
        public double MinorTicksInterval
        {
            get
            {
                double tempMinorTicksPerInterval = MinorTicksPerInterval;
                if (tempMinorTicksPerInterval <= 1)
                {
                    tempMinorTicksPerInterval = 1;
                }
                return Interval / (tempMinorTicksPerInterval + 1);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the labels for the first 
        /// tick is to be hidden/visible.
        /// </summary>
        /// <value><c>true</c> 
        /// if first tick label is to be visible; otherwise, <c>false</c>.</value>
        public bool ShowFirstLabel
        {
            get;set;
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the labels for the last 
        /// tick is to be hidden/visible.
        /// </summary>
        /// <value><c>true</c> 
        /// if last tick label is to be visible; otherwise, <c>false</c>.</value>
        public bool ShowLastLabel
        {
            get;set;
        }

        /// <summary>
        /// Gets or sets a value that indicates the shape used for the major ticks.
        /// </summary>
        /// <value>The shape used for the major ticks.</value>
        public TickShape TickShape
        {
            get;
            set;
        }

        public double Radius
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets a value that indicates the setting used for the major ticks.
        /// </summary>        
        public MajorTickSetting MajorTickSettings
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates the setting used for the minor ticks.
        /// </summary>        
        public MinorTickSetting MinorTickSettings
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the scale values are to be 
        /// populated in a linear or logarithmic fashion.
        /// </summary>	        
        public bool IsLogarithmic
        {
            get;
            set;
        }

        public int LogBase
        {
            get;
            set;
        }

        public int LogExponentInterval
        {
            get;
            set;
        }

        public bool IsLogLabelSuperscriptEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Ticks and labels start shown; the rim starts 5 wide.
        /// </summary>
        private bool showTicks = true;
        private bool showLabels = true;
        private double rimStrokeThickness = 5;
        private double startValue;

        public CircularScale()
        {
            // circularScale is still null here, so both collections get null and must pick up the
            // axis later through the gauge object.
            Pointers = new CircularPointerCollection();
            Pointers.circularScale = circularScale;
            Ranges = new CircularRangeCollection(circularScale);
        }

        /// <summary>
        /// No effect before the axis handle exists. Theme color is sent without alpha, as #RRGGBB.
        /// </summary>
        public void UpdateColors()
        {
            if(circularScale == null)
            {
                return;
            }
            Color labelColor = (Color)WK.GetThemeColor(GalviroColors.White_24);
            
            string colorHex = string.Format("#{0:X2}{1:X2}{2:X2}", labelColor.R, labelColor.G, labelColor.B);
            Interop.ExecuteJavaScript(@"$0.labelStyle.font.color = $1", circularScale, colorHex);
        }

        void ApplyInitialSettingsToWebAssemblyObject()
        {
            if (CircularGaugeWebAssemblyObject == null)
            {
                return;
            }
            // Takes a handle to the existing first axis; every later call edits that object, which
            // is assigned back at the end.
            circularScale = Interop.ExecuteJavaScript(@"$0.axes[0]", CircularGaugeWebAssemblyObject);
            Interop.ExecuteJavaScript(@"$0.ranges[0].start = $1", circularScale, StartValue);
            Interop.ExecuteJavaScript(@"$0.ranges[0].end = $1", circularScale, EndValue);
            // The range is the colored rim: full radius, constant width equal to
            // RimStrokeThickness, spanning the whole value range.
            Interop.ExecuteJavaScript(@"$0.ranges[0].radius = '100%'", circularScale);
            Interop.ExecuteJavaScript(@"$0.ranges[0].startWidth = $1", circularScale, RimStrokeThickness);
            Interop.ExecuteJavaScript(@"$0.ranges[0].endWidth = $1", circularScale, RimStrokeThickness);
            Interop.ExecuteJavaScript(@"$0.ranges[0].color = $1", circularScale, SfCircularGauge.BrushToRgbaString(RimStroke));
            Interop.ExecuteJavaScript(@"$0.lineStyle.width = $1", circularScale, RimStrokeThickness);

            // The axis line is made transparent so only the range draws the rim.
            Interop.ExecuteJavaScript(@"$0.lineStyle.color = 'transparent'", circularScale);

            double fontSize = 0;
            if(ShowLabels)
            {
                fontSize = FontSize;

            }
            // Custom label position falls back to Inside.
            string position = "Inside";
            if(this.LabelPosition == LabelPosition.Outside)
            {
                position = "Outside";
            }
            Color labelColor = (Color)WK.GetThemeColor(GalviroColors.White_24);
            string colorHex = string.Format("#{0:X2}{1:X2}{2:X2}", labelColor.R, labelColor.G, labelColor.B);
            // Replaces the whole label style object, so earlier label style values are lost.
            Interop.ExecuteJavaScript(@"$0.labelStyle = {font: {size: $1, fontFamily: 'inherit', color:$2 }, position: $3, offset: -5}", circularScale, fontSize.ToString() + "px", colorHex, position);
            
            double offset = RimStrokeThickness / 2;

            double majorHeight = MajorTickSettings?.Length ?? 0;
            double minorHeight = MinorTickSettings?.Length ?? 0;
            // With ticks hidden, sizes are zeroed and interval and offset aren't sent.
            if (!showTicks)
            {
                Interop.ExecuteJavaScript(@"$0.majorTicks.width = 0", circularScale);

                Interop.ExecuteJavaScript(@"$0.majorTicks.height = 0", circularScale);
                Interop.ExecuteJavaScript(@"$0.minorTicks.width = 0", circularScale);
                Interop.ExecuteJavaScript(@"$0.minorTicks.height = 0", circularScale);
            }
            else
            {
                // Assigning new objects drops any earlier tick width or height; heights are
                // reapplied only when positive.
                Interop.ExecuteJavaScript(@"$0.majorTicks = {interval: $1, offset: $2}", circularScale, Interval, offset);
                Interop.ExecuteJavaScript(@"$0.minorTicks = {interval: $1, offset: $2}", circularScale, MinorTicksInterval, offset);
                if (majorHeight > 0)
                {
                    Interop.ExecuteJavaScript(@"$0.majorTicks.height = $1", circularScale, majorHeight);
                }

                if (minorHeight > 0)
                {
                    Interop.ExecuteJavaScript(@"$0.minorTicks.height = $1", circularScale, minorHeight);
                }
            }

            Interop.ExecuteJavaScript(@"$0.minimum = $1", circularScale, StartValue);
            Interop.ExecuteJavaScript(@"$0.maximum =  $1", circularScale, EndValue);
            // Angles go through TConvert.ToString rather than as numbers.
            Interop.ExecuteJavaScript(@"$0.startAngle = $1", circularScale, TConvert.ToString(StartAngle));
            Interop.ExecuteJavaScript(@"$0.endAngle =  $1", circularScale, TConvert.ToString(EndAngle));
            // Writes the edited axis back into the gauge's axes array.
            Interop.ExecuteJavaScript(@"$0.axes[0] = $1", CircularGaugeWebAssemblyObject, circularScale);
        }
    }
}
