/*
 * Builds a circular gauge that shows one value as a coloured bar running from the scale start to
 * the pointer, with the value as text in the middle, up to five coloured bands, and a header whose
 * position is set by HeaderAlignment. Each data-bound setting is kept as a link string. Setters
 * apply a setting at once only when it is a plain literal (IsStaticValue). StartRuntime parses
 * every link into an ObjectReference and registers HandleTagEvent, which reads all of them,
 * reorders and clamps the scale and pointer, and rechains the bands. The remaining
 * IPortableControl members pass the same ten link fields through the toolkit's label, token,
 * clipboard and save helpers.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using T.Portable.Components.Gauges;
using T.Toolkit;
using T.Toolkit.Wpf;
using T.Library;
using System.Windows.Media;
using W = T.Toolkit.Wpf.WK;
using static T.Toolkit.TK;


namespace T.Portable.Controls
{
    public class TCenterValueCircularGauge : UserControl, IPortableControl, IDisposable, INotifyPropertyChanged, IHTML5ControlDependencies, IWKUpdateColors
    {
        /// <summary>
        /// Centre text showing the current value. HandleTagEvent, LinkedValue and design-mode paths
        /// write it. UpdateGridContent places it in the Auto row between the two Star rows, so it
        /// sits over the middle of the gauge.
        /// </summary>
        private readonly TextBlock gAnnotationTextBlock;
        private readonly TextBlock gHeader;
        /// <summary>
        /// The gauge, scale, pointer and ranges are built once in the constructor and only
        /// reconfigured afterwards. UpdateGridContent re-parents the same instances each time it
        /// rebuilds the grid.
        /// </summary>
        private readonly SfCircularGauge gauge;
        private readonly CircularScale gScale;
        private readonly CircularPointer gPointer;
        private readonly CircularRange gRange1;
        private readonly CircularRange gRange2;
        private readonly CircularRange gRange3;
        private readonly CircularRange gRange4;
        private readonly CircularRange gRange5;
        /// <summary>
        /// The visible value bar. It starts at the scale start and ends at the pointer value. The
        /// symbol pointer itself is drawn with a transparent stroke, so this range is what the user
        /// sees move.
        /// </summary>
        private readonly CircularRange gPointerRange;
        /// <summary>
        /// Reset to zero, together with gauge.LabelsCreated, whenever the scale bounds change or
        /// the gauge loads.
        /// </summary>
        private int labelsCreated;
        /// <summary>
        /// Rebuilt from scratch by UpdateGridContent and set as the control's Content.
        /// </summary>
        private Grid mainGrid;

        /// <summary>
        /// Raised through NotifyPropertyChanged. Every setter in this class passes the property
        /// name explicitly with nameof.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name only when no argument is given.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Number of major tick labels. The scale interval is span / (quantity − 1), so the default
        /// of 11 gives 10 intervals, for example 0..100 gives a step of 10.
        /// </summary>
        private double majorTicksQuantity = 11d;

        private string _sampleValue = "";

        /// <summary>
        /// Design-time preview value, excluded from XML and designer serialization. A change pushes
        /// the value straight onto the pointer and bar through UpdateDesignUI.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [System.Xml.Serialization.XmlIgnore]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SampleValue
        {
            get
            {
                return _sampleValue;
            }
            set
            {
                // Equal strings skip the redraw, so setting the same sample twice has no effect.
                if(_sampleValue != value)
                {
                    _sampleValue = value;
                    UpdateDesignUI();
                }
            }
        }


        /// <summary>
        /// Exposes the inner gauge parts directly. Changes made through these bypass the link
        /// fields, so HandleTagEvent or a later static link value can overwrite them.
        /// </summary>
        public SfCircularGauge Gauge
        {
            get { return gauge; }
        }

        public CircularScale Scale
        {
            get { return gScale; }
        }
        public CircularRange GaugeRangePointer
        {
            get { return gPointerRange; }
        }
        public CircularRange GaugeRange1
        {
            get { return gRange1; }
        }
        
        public CircularRange GaugeRange2
        {
            get { return gRange2; }
        }

        public CircularRange GaugeRange3
        {
            get { return gRange3; }
        }

        public CircularRange GaugeRange4
        {
            get { return gRange4; }
        }

        public CircularRange GaugeRange5
        {
            get { return gRange5; }
        }


        // Header
        private string _headerLink = "";
        /// <summary>
        /// Header text source, stored either tokenized or as a link. The displayed text is the
        /// untokenized form. At runtime StartRuntime parses it into headerRun, and HandleTagEvent
        /// replaces the text with the link's value.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string HeaderLink
        {
            get { return _headerLink; }
            set
            {
                if (_headerLink != value)
                {
                    _headerLink = value;
                    NotifyPropertyChanged(nameof(HeaderLink));
                    // Untokenizing happens only for display; the raw value stays in _headerLink
                    // for saving and token handling.
                    string text = W.UntokenizeObjectName(value);
                    if (gHeader != null)
                        gHeader.Text = text;
                }
            }
        }

        /// <summary>
        /// Write-only alias that goes through HeaderLink, so the header text and the notification
        /// both update.
        /// </summary>
        public string GaugeTitle
        {
            set { HeaderLink = value; }
        }

        /// <summary>
        /// Backed directly by the header TextBlock's FontSize rather than by a field, so the getter
        /// always reflects what is drawn.
        /// </summary>
        [System.ComponentModel.DefaultValue(12)]
        public double HeaderFontSize
        {
            get { return gHeader.FontSize; }
            set
            {
                if(gHeader.FontSize != value)
                {
                    gHeader.FontSize = value;
                    NotifyPropertyChanged(nameof(HeaderFontSize));
                }
            }
        }

        public double FontSizeTitle
        {
            set { HeaderFontSize = value; }
        }

        /// <summary>
        /// A new array is returned on each call. It lists the sizes offered for the header font.
        /// </summary>
        public double[] HeaderFontSizes
        {
            get { return new double[] { 6d, 7d, 8d, 9d, 10d, 11d, 12d, 13d, 14d, 16d, 18d, 20d, 22d, 24d, 32d, 36d, 48d, 64d, 72d, 108d, 144d }; }
        }

        /// <summary>
        /// All values of the alignment enum, in declaration order, for a picker.
        /// </summary>
        public eTkHeaderAlignment[] HeaderAlignments
        {
            get { return (eTkHeaderAlignment[])(Enum.GetValues(typeof(eTkHeaderAlignment))); }
        }

        eTkHeaderAlignment _headerAlignment = eTkHeaderAlignment.Center;
        /// <summary>
        /// Besides notifying, a change rebuilds the whole grid layout. See UpdateGridContent for
        /// how each value maps to rows and horizontal alignment.
        /// </summary>
        public eTkHeaderAlignment HeaderAlignment
        {
            get { return _headerAlignment; }
            set
            {
                if (_headerAlignment != value)
                {
                    _headerAlignment = value;
                    NotifyPropertyChanged(nameof(HeaderAlignment));
                    this.UpdateGridContent();
                }
            }
        }


        // Linked Value
        private string _linkedValue = "";
        /// <summary>
        /// Source of the displayed value. A literal number is shown immediately. Any other text,
        /// such as the constructor's tokenized expression, waits for StartRuntime to parse it into
        /// linkedValueRun.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string LinkedValue
        {
            get { return _linkedValue; }
            set
            {
                if (_linkedValue != value)
                {
                    _linkedValue = value;
                    NotifyPropertyChanged(nameof(LinkedValue));
                    // Literal path: the pointer and the bar end move to the number, and the centre
                    // text shows it with two decimals, e.g. "42.5" shows "42.50". No clamping to
                    // the scale happens here.
                    if (IsStaticValue(value))
                    {
                        gPointer.Value = TConvert.ToDouble(value);
                        gPointerRange.EndValue = gPointer.Value;

                        gAnnotationTextBlock.Text = gPointer.Value.ToString("N2");
                    }
                    else
                    {
                        // For a non-literal link in the designer, the centre text shows the
                        // current pointer value with no decimals instead of the expression text.
                        if (W.IsDesignMode)
                            gAnnotationTextBlock.Text = gPointer.Value.ToString("0");
                    }
                }
            }
        }

        // Minimum value
        private string _minValueLink = "0";
        /// <summary>
        /// Scale start. A literal value moves the scale start and the bar start, then recomputes
        /// the tick step against the current end.
        /// </summary>
        [System.ComponentModel.DefaultValue("0")]
        public string MinValueLink
        {
            get { return _minValueLink; }
            set
            {
                if (_minValueLink != value)
                {
                    _minValueLink = value;
                    NotifyPropertyChanged(nameof(MinValueLink));
                    if(IsStaticValue(value))
                    {
                        gScale.StartValue = TConvert.ToDouble(value);
                        gPointerRange.StartValue = gScale.StartValue;
                        // Example: start 20, end 100 gives 80 / 10 = 8. RoundDown keeps at most
                        // three decimals.
                        double interval = (gScale.EndValue - gScale.StartValue) / (this.majorTicksQuantity - 1d);
                        gScale.Interval = this.RoundDown(interval, 3);

                        // Both label counters are reset so the gauge regenerates its labels for
                        // the new bounds.
                        this.labelsCreated = 0;
                        gauge.LabelsCreated = 0;
                    }                  
                }
            }
        }

        /// <summary>
        /// These write-only aliases store the text in the backing field only. The scale is not
        /// touched and no notification is raised; the value takes effect when StartRuntime parses
        /// MinValueLink.
        /// </summary>
        public string AxesMin {
            set { _minValueLink = value; }
        }

        public string RangeStartLink
        {
            set { _minValueLink = value; }
        }

        // Maximum value
        private string _maxValueLink = "100";
        /// <summary>
        /// Scale end. A literal of 0 is stored and notified but otherwise ignored, so the scale
        /// keeps its previous end.
        /// </summary>
        [System.ComponentModel.DefaultValue("100")]
        public string MaxValueLink
        {
            get { return _maxValueLink; }
            set
            {
                if (_maxValueLink != value)
                {
                    _maxValueLink = value;
                    NotifyPropertyChanged(nameof(MaxValueLink));
                    if (IsStaticValue(value))
                    {
                        double maxValue = TConvert.ToDouble(value);
                        if (maxValue != 0)
                        {
                            gScale.EndValue = maxValue;

                            //This means the Percentage of the pointer is 50% as default
                            double pointerValue = (TConvert.ToDouble(MinValueLink) + TConvert.ToDouble(MaxValueLink)) * 0.5;
                            // Both link strings are converted back to numbers. For example, min
                            // "20" and max "60" put the pointer and the bar end at 40 and the
                            // centre text at "40.00".
                            gPointer.Value = pointerValue;

                            gPointerRange.EndValue = pointerValue;

                            gAnnotationTextBlock.Text = gPointer.Value.ToString("N2");

                            // Recomputed after EndValue changes, because the step depends on both
                            // ends.
                            double interval = (gScale.EndValue - gScale.StartValue) / (this.majorTicksQuantity - 1d);
                            gScale.Interval = RoundDown(interval, 3);

                            this.labelsCreated = 0;
                            gauge.LabelsCreated = 0;
                        }
                    }
                }
            }
        }

        public string AxesMax
        {
            set { _maxValueLink = value; }
        }

        public string RangeEndLink
        {
            set { _maxValueLink = value; }
        }

        private double _startAngle = 135d;
        /// <summary>
        /// The scale angle is written before the change check, so every assignment reaches the
        /// scale even when the stored value is equal.
        /// </summary>
        [System.ComponentModel.DefaultValue(135d)]
        public double StartAngle
        {
            get
            {
                return _startAngle;
            }
            set
            {
                gScale.StartAngle = value;
                if (_startAngle != value)
                {                    
                    _startAngle = value;
                    NotifyPropertyChanged(nameof(StartAngle));                    
                }
            }
        }

        private double _sweepAngle = 270d;
        /// <summary>
        /// Same pattern as StartAngle: the scale is always updated, and notification happens only
        /// on a change.
        /// </summary>
        [System.ComponentModel.DefaultValue(270d)]
        public double SweepAngle
        {
            get
            {
                return _sweepAngle;
            }
            set
            {
                gScale.SweepAngle = value;
                if (_sweepAngle != value)
                {
                    _sweepAngle = value;
                    NotifyPropertyChanged(nameof(SweepAngle));
                }
            }
        }

        /// <summary>
        /// Converts the text with To&lt;double&gt; and hands it to EndAngle.
        /// </summary>
        public string AxesEndAngle
        {
            set
            {
                EndAngle = value.To<double>();
            }
        }

        /// <summary>
        /// Derives the sweep from an end angle. This writes the scale's sweep directly and leaves
        /// _sweepAngle and notifications untouched.
        /// </summary>
        public double EndAngle
        {
            set
            {
                var end = value;
                // Wraps past 360 so the sweep stays positive. Example: start 135, end 45 gives 405
                // − 135 = 270.
                if (StartAngle > end)
                    end += 360;
                gScale.SweepAngle = end - StartAngle;
            }
        }

        public int _roundedCorner = 0;
        [System.ComponentModel.DefaultValue(0)]
        public int RoundedCorner
        {
            get { return _roundedCorner; }
            set
            {
                if (_roundedCorner != value)
                {
                    _roundedCorner = value;
                    NotifyPropertyChanged(nameof(RoundedCorner));
                }
            }
        }


        private string _range1Link = "20";
        /// <summary>
        /// Upper bound of band 1. Bands are chained: band N ends where band N+1 starts. A literal
        /// here also pins band 1's start to the scale start and moves band 2's start.
        /// </summary>
        [System.ComponentModel.DefaultValue("20")]
        public string Range1Link
        {
            get { return _range1Link; }
            set
            {
                if (_range1Link != value)
                {
                    _range1Link = value;
                    NotifyPropertyChanged(nameof(Range1Link));
                    if (IsStaticValue(value)) 
                    {
                        double range1Value = TConvert.ToDouble(value);
                        gRange1.StartValue = gScale.StartValue;
                        gRange1.EndValue = range1Value;

                        // Keeps band 2 contiguous with band 1. Range2Link then sets band 2's end.
                        gRange2.StartValue = range1Value;
                    }
                }
            }
        }
        public string Range1
        {
            set { Range1Link = value; }
        }

        private bool _showRange1 = false;
        /// <summary>
        /// The field and notification change only on a difference, but visibility is reapplied on
        /// every assignment. Bands start collapsed in the constructor.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowRange1
        {
            get { return _showRange1; }
            set
            {
                if(_showRange1 != value)
                {
                    _showRange1 = value;
                    NotifyPropertyChanged(nameof(ShowRange1));
                }
                if (gRange1 == null)
                    return;

                gRange1.Visibility = value? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Band colour is backed by the band itself. If the band were absent, the getter falls back
        /// to the same colour as the DefaultValue attribute.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(SolidColorBrush), "#FF828944")]
        public Brush Stroke1
        {

            get
            {
                return (gRange1?.Stroke) ?? this.ConvertHexStringToSolidColorBrush("#FF828944");
            }
            set
            {
                if (gRange1 == null)
                    return;

                if (gRange1.Stroke != value)
                {
                    gRange1.Stroke = value;
                    NotifyPropertyChanged(nameof(Stroke1));
                }
            }
        }
        public Brush BarColor1
        {
            set { Stroke1 = value; }
        }


        private string _range2Link = "40";
        /// <summary>
        /// Upper bound of band 2 and the start of band 3. The band's own start comes from
        /// Range1Link.
        /// </summary>
        [System.ComponentModel.DefaultValue("40")]
        public string Range2Link
        {
            get { return _range2Link; }
            set
            {
                if (_range2Link != value)
                {
                    _range2Link = value;
                    NotifyPropertyChanged(nameof(Range2Link));
                    if (IsStaticValue(value))
                    {
                        double range2Value = TConvert.ToDouble(value);
                        // Only the end and the next band's start move. Nothing reorders values, so
                        // a bound below band 2's start is used as given.
                        gRange2.EndValue = range2Value;

                        gRange3.StartValue = range2Value;
                    }
                }
            }
        }
        public string Range2
        {
            set { Range2Link = value; }
        }

        private bool _showRange2 = false;
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowRange2
        {
            get { return _showRange2; }
            set
            {
                if (_showRange2 != value)
                {
                    _showRange2 = value;
                    NotifyPropertyChanged(nameof(ShowRange2));
                }
                if (gRange2 == null)
                    return;

                gRange2.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        [System.ComponentModel.DefaultValue(typeof(SolidColorBrush), "#FFA1CB43")]
        public Brush Stroke2
        {
            get 
            {
                return (gRange2?.Stroke) ?? this.ConvertHexStringToSolidColorBrush("#FFA1CB43");
            }
            set
            {
                if (gRange2 == null)
                    return;

                if (gRange2.Stroke != value)
                {
                    gRange2.Stroke = value;
                    NotifyPropertyChanged(nameof(Stroke2));
                }
            }
        }
        public Brush BarColor2
        {
            set { Stroke2 = value; }
        }


        private string _range3Link = "60";
        /// <summary>
        /// Upper bound of band 3 and the start of band 4, following the same chaining as the other
        /// bands.
        /// </summary>
        [System.ComponentModel.DefaultValue("60")]
        public string Range3Link
        {
            get { return _range3Link; }
            set
            {
                if (_range3Link != value)
                {
                    _range3Link = value;
                    NotifyPropertyChanged(nameof(Range3Link));
                    if (IsStaticValue(value))
                    {
                        double range3Value = TConvert.ToDouble(value);
                        gRange3.EndValue = range3Value;

                        gRange4.StartValue = range3Value;
                    }
                }
            }
        }
        public string Range3
        {
            set { Range3Link = value; }
        }

        private bool _showRange3 = false;
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowRange3
        {
            get { return _showRange3; }
            set
            {
                if (_showRange3 != value)
                {
                    _showRange3 = value;
                    NotifyPropertyChanged(nameof(ShowRange3));
                }
                if (gRange3 == null)
                    return;

                gRange3.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        [System.ComponentModel.DefaultValue(typeof(SolidColorBrush), "#FFE5CE20")]
        public Brush Stroke3
        {
            get 
            {
                return (gRange3?.Stroke) ?? this.ConvertHexStringToSolidColorBrush("#FFE5CE20");
            }
            set
            {
                if (gRange3 == null)
                    return;

                if (gRange3.Stroke != value)
                {
                    gRange3.Stroke = value;
                    NotifyPropertyChanged(nameof(Stroke3));
                }
            }
        }
        public Brush BarColor3
        {
            set { Stroke3 = value; }
        }


        private string _range4Link = "80";
        /// <summary>
        /// Upper bound of band 4 and the start of band 5.
        /// </summary>
        [System.ComponentModel.DefaultValue("80")]
        public string Range4Link
        {
            get { return _range4Link; }
            set
            {
                if (_range4Link != value)
                {
                    _range4Link = value;
                    NotifyPropertyChanged(nameof(Range4Link));
                    if (IsStaticValue(value))
                    {
                        double range4Value = TConvert.ToDouble(value);
                        gRange4.EndValue = range4Value;

                        gRange5.StartValue = range4Value;
                    }
                }
            }
        }

        public string Range4
        {
            set { Range4Link = value; }
        }

        private bool _showRange4 = false;
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowRange4
        {
            get { return _showRange4; }
            set
            {
                if (_showRange4 != value)
                {
                    _showRange4 = value;
                    NotifyPropertyChanged(nameof(ShowRange4));
                }
                if (gRange4 == null)
                    return;

                gRange4.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        [System.ComponentModel.DefaultValue(typeof(SolidColorBrush), "#FFF79C09")]
        public Brush Stroke4
        {
            get 
            {
                return (gRange4?.Stroke) ?? this.ConvertHexStringToSolidColorBrush("#FFF79C09");
            }
            set
            {
                if (gRange4 == null)
                    return;

                if (gRange4.Stroke != value)
                {
                    gRange4.Stroke = value;
                    NotifyPropertyChanged(nameof(Stroke4));
                }
            }
        }
        public Brush BarColor4
        {
            set { Stroke4 = value; }
        }


        private string _range5Link = "100";
        /// <summary>
        /// Upper bound of the last band. No further band is chained from it.
        /// </summary>
        [System.ComponentModel.DefaultValue("100")]
        public string Range5Link
        {
            get { return _range5Link; }
            set
            {
                if (_range5Link != value)
                {
                    _range5Link = value;
                    NotifyPropertyChanged(nameof(Range5Link));
                    if (IsStaticValue(value))
                    {
                        double range5Value = TConvert.ToDouble(value);
                        gRange5.EndValue = range5Value;
                    }
                }
            }
        }

        public string Range5
        {
            set { Range5Link = value; }
        }

        private bool _showRange5 = false;
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowRange5
        {
            get { return _showRange5; }
            set
            {
                if (_showRange5 != value)
                {
                    _showRange5 = value;
                    NotifyPropertyChanged(nameof(ShowRange5));
                }
                if (gRange5 == null)
                    return;

                gRange5.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        [System.ComponentModel.DefaultValue(typeof(SolidColorBrush), "#FF828044")]
        public Brush Stroke5
        {
            get 
            {
                // The fallback here parses through TConvert.ToBrush, while the other bands use
                // ConvertHexStringToSolidColorBrush.
                return (gRange5?.Stroke) ?? (TConvert.ToBrush("#FF828044") as SolidColorBrush);
            }
            set
            {
                if (gRange5 == null)
                    return;

                if (gRange5.Stroke != value)
                {
                    gRange5.Stroke = value;
                    NotifyPropertyChanged(nameof(Stroke5));
                }
            }
        }
        public Brush BarColor5
        {
            set { Stroke5 = value; }
        }

        /// <summary>
        /// Parses "#AARRGGBB" or "#RRGGBB", with or without the leading '#'. Example: "#80102030"
        /// gives alpha 0x80 = 128, red 16, green 32 and blue 48. A six-digit string gets alpha 255.
        /// </summary>
        private SolidColorBrush ConvertHexStringToSolidColorBrush(string hexColor)
        {
            // Null, empty or wrong-length input returns a transparent brush instead of throwing.
            if (string.IsNullOrEmpty(hexColor))
                return new SolidColorBrush(Colors.Transparent);

            try
            {
                string color = hexColor;
                if (hexColor.StartsWith("#"))
                    color = color.Substring(1);

                // Validate the hex color length (either 6 or 8 characters)
                if (color.Length != 6 && color.Length != 8)
                    return new SolidColorBrush(Colors.Transparent);

                // Parse the hex color components
                byte alpha = 255; // Default to fully opaque
                // With eight digits the first pair is alpha. It is stripped so that the RGB
                // parsing below always reads offsets 0, 2 and 4.
                if (color.Length == 8)
                {
                    alpha = byte.Parse(color.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                    color = color.Substring(2); // Remove alpha from the remaining string
                }

                byte red = byte.Parse(color.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                byte green = byte.Parse(color.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                byte blue = byte.Parse(color.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

                // Create and return the SolidColorBrush
                return new SolidColorBrush(Color.FromArgb(alpha, red, green, blue));
            }
            catch (Exception ex)
            {
                // Non-hex characters make byte.Parse throw. The exception is logged and execution
                // falls through to the transparent brush.
                TException.Log(ex);
            }

            return new SolidColorBrush(Colors.Transparent);
        }

        // Needle Color
        private System.Windows.Media.Brush _pointerStroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255,0,0,144));
        /// <summary>
        /// Colour of the value bar. It is applied only to gPointerRange; the symbol pointer keeps
        /// its transparent stroke.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(SolidColorBrush), "#FF000090")]
        public System.Windows.Media.Brush PointerStroke
        {
            get { return _pointerStroke; }
            set
            {
                if (_pointerStroke != value)
                {
                    _pointerStroke = value;
                    gPointerRange.Stroke = value;
                    NotifyPropertyChanged(nameof(PointerStroke));
                }
            }
        }
        public System.Windows.Media.Brush PointerColor
        {
            set { PointerStroke = value; }
        }

        // Rim/Arching background Color
        public System.Windows.Media.Brush RangeColor
        {
            set { RimStroke = value; }
        }

        /// <summary>
        /// Converts the text with To&lt;int&gt; and writes the field directly, with no
        /// notification.
        /// </summary>
        public string BarRoundedCorner
        {
            set { this._roundedCorner = value.To<int>(); }
        }

        private string _rimThicknessLink = "20";

        /// <summary>
        /// Width shared by the rim, the value bar and all five bands. A negative literal is stored
        /// and notified, but the early return leaves every stroke width unchanged.
        /// </summary>
        [System.ComponentModel.DefaultValue("20")]
        public string RimThicknessLink
        {
            get { return _rimThicknessLink; }
            set
            {
                if (_rimThicknessLink != value)
                {
                    _rimThicknessLink = value;
                    NotifyPropertyChanged(nameof(RimThicknessLink));
                    if (IsStaticValue(value))
                    {
                        double rimThickness = TConvert.ToDouble(value);
                        if (rimThickness < 0)
                            return;

                        // All seven widths are set together so the bands and the bar overlay the
                        // rim exactly.
                        gScale.RimStrokeThickness = rimThickness;
                        gPointerRange.StrokeThickness = rimThickness;

                        gRange1.StrokeThickness = rimThickness;
                        gRange2.StrokeThickness = rimThickness;
                        gRange3.StrokeThickness = rimThickness;
                        gRange4.StrokeThickness = rimThickness;
                        gRange5.StrokeThickness = rimThickness;
                    }
                }
            }
        }
        public string RimThickness
        {
            set { this.RimThicknessLink = value; }
        }

        /// <summary>
        /// Backed by the scale's RimStroke. RangeColor and RimBackground are write-only aliases
        /// that route here.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(SolidColorBrush), "#FF39B2C6")]
        public Brush RimStroke
        {
            get
            {
                return gScale.RimStroke;
            }
            set
            {
                if (gScale.RimStroke != value)
                {
                    gScale.RimStroke = value;
                    NotifyPropertyChanged(nameof(RimStroke));
                }
            }
        }
        public Brush RimBackground
        {
            set
            {

                 RimStroke = value;
            }
        }

        private bool _showLabels = false;
        /// <summary>
        /// Gets or set boolean value that shows/hides the labels.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowLabels
        {
            get { return _showLabels; }
            set
            {
                // Labels and ticks are switched together; there is no separate tick setting.
                if (_showLabels != value)
                {
                    _showLabels = value;
                    this.gScale.ShowLabels = value;
                    this.gScale.ShowTicks = value;
                    NotifyPropertyChanged(nameof(ShowLabels));
                }
            }
        }

        public LabelPosition LabelPosition
        {
            set {  }
        }


        /// <summary>
        /// Builds the visual tree once: header, centre text, pointer, value bar, five collapsed
        /// bands and the scale. It then sets the tick step, label count and grid layout.
        /// </summary>
        public TCenterValueCircularGauge()
        {
            this.mainGrid = new Grid();

            // Mandatory because the Control SfCircularGauge radius is 0
            this.MinHeight = 160;
            // These minimums give the inner gauge a non-zero area to compute its radius from.
            this.MinWidth = 180;

            this.gHeader = new TextBlock
            {
                Text = W.UntokenizeObjectName(HeaderLink.To<string>()),
                FontFamily = new FontFamily("Verdana"),
                FontSize = 12,
                FontWeight = FontWeights.Normal,
                Foreground = W.GetBrush(W.eThemeColor.Foreground) as Brush,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            this.gAnnotationTextBlock = new TextBlock
            {
                Text = "20",
                FontFamily = new FontFamily("Verdana"),
                FontSize = 12,
                FontWeight = FontWeights.Normal,
                Foreground = W.GetBrush(W.eThemeColor.ForegroundDullText) as Brush,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            double rimThickness = TConvert.ToDouble(RimThicknessLink);
            // If the default "20" converts to 0, the width falls back to 20 so the rim stays
            // visible.
            if (rimThickness == 0)
                rimThickness = 20;

            // The pointer is positioned at Value but drawn invisibly (transparent stroke below).
            // The moving indicator is the range that follows.
            this.gPointer = new CircularPointer()
            {
                PointerType = PointerType.SymbolPointer,
                SymbolPointerStroke = null,
                Value = 20,
                Offset = 0.5
            };

            this.gPointer.SymbolPointerStroke = new SolidColorBrush(Colors.Transparent);

            // The value bar starts at 0..20, matching the pointer's initial Value of 20 and the
            // centre text "20".
            this.gPointerRange = new CircularRange()
            {
                Stroke = PointerStroke,
                StrokeThickness = rimThickness,
                StartValue = 0,
                EndValue = 20,
                Visibility = Visibility.Visible
            };

            // Default bands split 0..100 into steps of 20, matching the Range1Link..Range5Link
            // defaults of "20" to "100". They stay collapsed until ShowRangeN is set.
            this.gRange1 = new CircularRange()
            {
                Visibility = Visibility.Collapsed,
                Stroke = new SolidColorBrush(Color.FromArgb(255, 130, 137, 68)),
                StrokeThickness = 2d,
                StartValue = 0d,
                EndValue = 20d
            };

            this.gRange2 = new CircularRange()
            {
                Visibility = Visibility.Collapsed,
                Stroke = new SolidColorBrush(Color.FromArgb(255, 161, 203, 67)),
                StrokeThickness = 2d,
                StartValue = 20d,
                EndValue = 40d
            };

            this.gRange3 = new CircularRange()
            {
                Visibility = Visibility.Collapsed,
                Stroke = new SolidColorBrush(Color.FromArgb(255, 229, 206, 32)),
                StrokeThickness = 2d,
                StartValue = 40d,
                EndValue = 60d
            };

            this.gRange4 = new CircularRange()
            {
                Visibility = Visibility.Collapsed,
                Stroke = new SolidColorBrush(Color.FromArgb(255, 247, 156, 9)),
                StrokeThickness = 2d,
                StartValue = 60d,
                EndValue = 80d
            };

            this.gRange5 = new CircularRange()
            {
                Visibility = Visibility.Collapsed,
                Stroke = new SolidColorBrush(Color.FromArgb(255, 130, 128, 68)),
                StrokeThickness = 2d,
                StartValue = 80d,
                EndValue = 100d
            };

            // Major Ticks Settings
            var majorTick = new MajorTickSetting
            {
                Length = 10
            };

            //minor Ticks Settings
            var minorTick = new MinorTickSetting
            {
                Length = 5
            };

            // Gauge Scales
            this.gScale = new CircularScale()
            {
                FontSize = 10d,
                StartValue = 0,
                EndValue = 100,
                StartAngle = 135d,
                SweepAngle = 270d,
                LabelPosition = LabelPosition.Outside,
                LabelStroke = W.GetBrush(W.eThemeColor.Foreground) as Brush,
                TickPosition = TickPosition.Outside,
                RimStroke = new SolidColorBrush(Color.FromArgb(255, 57, 178, 198)),
                RimStrokeThickness = rimThickness,
                ShowLabels = _showLabels,
                ShowTicks = _showLabels,
                MajorTickSettings = majorTick,
                MinorTickSettings = minorTick,
                MinorTicksPerInterval = 1,
                Pointers = { gPointer },
                Ranges = { gRange1, gRange2, gRange3, gRange4, gRange5, gPointerRange },
            };

            // The scale is both the only entry in Scales and the MainScale.
            this.gauge = new SfCircularGauge()
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Scales = { gScale },
                MainScale = gScale,
            };

            this.majorTicksQuantity = 11d;
            // Default 0..100 with 11 labels gives an interval of 10.
            double interval = (gScale.EndValue - gScale.StartValue) / (this.majorTicksQuantity - 1d);
            gScale.Interval = this.RoundDown(interval, 3);
            this.Gauge.LabelsQuantity = this.majorTicksQuantity.To<int>();
            // Builds the default Center layout, since _headerAlignment starts as Center.
            UpdateGridContent();

            // Assigned to the field, bypassing the setter, so the pointer stays at 20 and no
            // notification fires. StartRuntime later parses this expression.
            this._linkedValue = "#Value:" + W.TokenizeObjectName("Client.SimulationDouble");
        }


        // IPortableControl Code Start
        bool endInitAlreadyRun;
        /// <summary>
        /// Runs only once per instance. In design mode it stops after W.EndInit, so the load,
        /// resize and theme handlers are attached only at runtime.
        /// </summary>
        public void EndInit()
        {
            if (endInitAlreadyRun)
            {
                return;
            }
            endInitAlreadyRun = true;

            W.EndInit(this);

            if (W.IsDesignMode)
                return;

            gauge.Loaded += Gauge_Loaded;
            this.SizeChanged += UserControl_SizeChanged;

            // Detached again in Dispose. The Loaded and SizeChanged handlers stay attached.
            W.RuntimeThemeChanged += WK_RuntimeThemeChanged;
        }

        /// <summary>
        /// Theme changes re-read the foreground brushes through UpdateColors.
        /// </summary>
        private void WK_RuntimeThemeChanged(object sender, EventArgs e)
        {
            UpdateColors();
        }

        /// <summary>
        /// Required by the graph control so it can be adjusted.
        /// </summary>
        private void Gauge_Loaded(object sender, RoutedEventArgs e)
        {
            // Resetting both counters makes the gauge regenerate labels after it is loaded.
            labelsCreated = 0;
            gauge.Background = this.Background;
            gauge.LabelsCreated = 0;
            // These use the control's declared Height and Width. In WPF those are NaN unless set
            // explicitly, which differs from the actual rendered size.
            gauge.GaugeHeight = this.Height;
            gauge.GaugeWidth = this.Width;

            if (W.IsDesignMode)
                this.gAnnotationTextBlock.Text = "0";
        }
        private void UserControl_SizeChanged(object sender,
                                             SizeChangedEventArgs e)
        {
            // The gauge element takes the new rendered size, while the gauge's own size values
            // take the declared size before the radius is recomputed.
            gauge.Width = e.NewSize.Width;
            gauge.Height = e.NewSize.Height;

            // Matches the axes radius to control parent space
            gauge.GaugeHeight = this.Height;
            gauge.GaugeWidth = this.Width;
            // Must come after the size assignments, because the radius is derived from them.
            gauge.UpdateAxesRadius();
        }

        /// <summary>
        /// Script and style resources that this control declares through IHTML5ControlDependencies.
        /// </summary>
        public string[] ControlDataJS { get { return new[] { "Libraries/ej2/dist/ej2.min.js" }; } }
        public string[] ControlDataCSS { get { return new[] { "Libraries/ej2-popups/styles/material.css", "https://fonts.googleapis.com/css?family=Roboto:400,500" }; } }

        /// <summary>
        /// Returns the bytes of a PNG resource packed in this assembly, loaded through W.
        /// </summary>
        public static byte[] GetImage()
        {
            return W.GetImageFromUri("pack://application:,,,/T.Portable.Controls.TCenterValueCircularGauge;component/TCenterValueCircularGauge.png");
        }

        /// <summary>
        /// No configuration control is supplied for this gauge.
        /// </summary>
        public IControlConfig GetConfigControl()
        {
            return null;
        }

        /// <summary>
        /// Re-reads the theme's foreground brushes for the header, the scale labels and the centre
        /// text, then lets the scale refresh its own colours.
        /// </summary>
        public void UpdateColors()
        {
            if (gauge == null)
                return;

            Brush foreground = W.GetBrush(W.eThemeColor.Foreground) as Brush;
            gHeader.Foreground = foreground;
            gScale.LabelStroke = foreground;

            gAnnotationTextBlock.Foreground = W.GetBrush(W.eThemeColor.ForegroundDullText) as Brush;

            // Called after LabelStroke is set, so the scale refreshes with the new brush.
            gScale.UpdateColors();
        }

        /// <summary>
        /// Parses every link into an ObjectReference and registers HandleTagEvent on each one.
        /// While a report is being updated (W.IsUpdatingReport), no handlers are registered, but
        /// the references are still kept and read by HandleTagEvent.
        /// </summary>
        public void StartRuntime()
        {
            try
            {
                UpdateColors();

                // The header alone is parsed as a plain string: it is untokenized and stripped of
                // surrounding double quotes. The other nine links are parsed as expressions.
                headerRun = ObjectReference.ParseString(W.UntokenizeObjectName(HeaderLink).Trim('"'));
                if (!W.IsUpdatingReport && headerRun != null)
                    headerRun.RegisterEvent(HandleTagEvent);

                linkedValueRun = ObjectReference.ParseExpression(LinkedValue.Trim());
                if (!W.IsUpdatingReport && linkedValueRun != null)
                    linkedValueRun.RegisterEvent(HandleTagEvent);

                minValueRun = ObjectReference.ParseExpression(MinValueLink.Trim());
                if (!W.IsUpdatingReport && minValueRun != null)
                    minValueRun.RegisterEvent(HandleTagEvent);

                maxValueRun = ObjectReference.ParseExpression(MaxValueLink.Trim());
                if (!W.IsUpdatingReport && maxValueRun != null)
                    maxValueRun.RegisterEvent(HandleTagEvent);

                rimThicknessRun = ObjectReference.ParseExpression(RimThicknessLink.Trim());
                if (!W.IsUpdatingReport && rimThicknessRun != null)
                    rimThicknessRun.RegisterEvent(HandleTagEvent);

                range1Run = ObjectReference.ParseExpression(Range1Link.Trim());
                if (!W.IsUpdatingReport && range1Run != null)
                    range1Run.RegisterEvent(HandleTagEvent);

                range2Run = ObjectReference.ParseExpression(Range2Link.Trim());
                if (!W.IsUpdatingReport && range2Run != null)
                    range2Run.RegisterEvent(HandleTagEvent);

                range3Run = ObjectReference.ParseExpression(Range3Link.Trim());
                if (!W.IsUpdatingReport && range3Run != null)
                    range3Run.RegisterEvent(HandleTagEvent);

                range4Run = ObjectReference.ParseExpression(Range4Link.Trim());
                if (!W.IsUpdatingReport && range4Run != null)
                    range4Run.RegisterEvent(HandleTagEvent);

                range5Run = ObjectReference.ParseExpression(Range5Link.Trim());
                if (!W.IsUpdatingReport && range5Run != null)
                    range5Run.RegisterEvent(HandleTagEvent);

                // Registers HandleTagEvent once more with ObjectReference.AddEventToExecute, in
                // addition to the per-link registrations above.
                ObjectReference.AddEventToExecute(HandleTagEvent);
            }
            catch (Exception ex)
            {
                // An exception stops parsing at that link. References already created stay set,
                // and later ones stay null.
                W.ExceptionLog(ex);
            }
        }

        /// <summary>
        /// Releases the ten link references created in StartRuntime and the theme handler.
        /// </summary>
        public void Dispose()
        {
            // Unhooks the theme handler first. W.Dispose then takes each reference by ref and
            // releases it.
            W.RuntimeThemeChanged -= WK_RuntimeThemeChanged;
            W.Dispose(ref headerRun);
            W.Dispose(ref minValueRun);
            W.Dispose(ref maxValueRun);
            W.Dispose(ref linkedValueRun);
            W.Dispose(ref rimThicknessRun);
            W.Dispose(ref range1Run);
            W.Dispose(ref range2Run);
            W.Dispose(ref range3Run);
            W.Dispose(ref range4Run);
            W.Dispose(ref range5Run);
        }

        /// <summary>
        /// One reference per link, created by StartRuntime. A null reference means the link was not
        /// parsed, and HandleTagEvent then skips that setting.
        /// </summary>
        public ObjectReference headerRun;
        public ObjectReference linkedValueRun;
        public ObjectReference minValueRun;
        public ObjectReference maxValueRun;
        public ObjectReference range1Run;
        public ObjectReference range2Run;
        public ObjectReference range3Run;
        public ObjectReference range4Run;
        public ObjectReference range5Run;
        public ObjectReference rimThicknessRun;

        /// <summary>
        /// Refresh pass in a fixed order: header, scale bounds, tick step, rim width, pointer value
        /// and clamping, value bar, then bands. The bounds must be settled before clamping, and
        /// clamping must happen before the bar end is set.
        /// </summary>
        public async Task HandleTagEvent()
        {
            try
            {
                // Each await reads the current link value. Any exception ends the pass, and the
                // remaining settings keep their previous values.
                if (headerRun != null)
                    gHeader.Text = (await headerRun.GetValueAsync()).To<string>();

                if (minValueRun != null)
                    gScale.StartValue = (await minValueRun.GetValueAsync()).To<double>();

                if (maxValueRun != null)
                    gScale.EndValue = (await maxValueRun.GetValueAsync()).To<double>();

                // Reversed bounds are swapped, e.g. min 100 and max 0 become a 0..100 scale.
                if (gScale.StartValue > gScale.EndValue)
                {
                    double startValue = gScale.StartValue;
                    gScale.StartValue = gScale.EndValue;
                    gScale.EndValue = startValue;
                }
                // Equal bounds are widened by one, e.g. 5 and 5 become 5..6, so the interval below
                // is never zero.
                if (gScale.StartValue == gScale.EndValue)
                    gScale.EndValue = gScale.StartValue + 1d;

                // Simple labels
                gPointerRange.StartValue = gScale.StartValue;
                // The label count and the step are reapplied on every pass, because the bounds may
                // have changed. Example: 0..50 gives 50 / 10 = 5.
                this.Gauge.LabelsQuantity = this.majorTicksQuantity.To<int>();

                double interval = (gScale.EndValue - gScale.StartValue) / (this.majorTicksQuantity - 1d);
                gScale.Interval = this.RoundDown(interval, 3);

                // When a rim-width link exists, its value is copied to the bar and all five bands,
                // keeping them aligned with the rim.
                if (rimThicknessRun != null)
                {
                    gScale.RimStrokeThickness = (await rimThicknessRun.GetValueAsync()).To<double>();

                    gRange1.StrokeThickness = gScale.RimStrokeThickness;
                    gRange2.StrokeThickness = gScale.RimStrokeThickness;
                    gRange3.StrokeThickness = gScale.RimStrokeThickness;
                    gRange4.StrokeThickness = gScale.RimStrokeThickness;
                    gRange5.StrokeThickness = gScale.RimStrokeThickness;
                    gPointerRange.StrokeThickness = gScale.RimStrokeThickness;
                }

                // A double value is shown with two decimals. Any other value type is shown through
                // TConvert.ToString after being converted with To<double> for the pointer.
                if (linkedValueRun != null)
                {
                    object value = await linkedValueRun.GetValueAsync();
                    gScale.Pointers[0].Value = value.To<double>();
                    if (value is double)
                        gAnnotationTextBlock.Text = gScale.Pointers[0].Value.ToString("N2");
                    else
                        gAnnotationTextBlock.Text = TConvert.ToString(value);
                }

                //Need this to prevent Exception
                if (gScale.Pointers[0].Value < gScale.StartValue)
                    gScale.Pointers[0].Value = gScale.StartValue;
                // Example: a value of 150 on a 0..100 scale puts the pointer at 100. The centre
                // text, already written above, still reads 150.00.
                if (gScale.Pointers[0].Value > gScale.EndValue)
                    gScale.Pointers[0].Value = gScale.EndValue;

                // The value bar ends at the clamped value.
                if (linkedValueRun != null)
                    gPointerRange.EndValue = gScale.Pointers[0].Value;

                // Band 1 is re-anchored to the possibly changed scale start, then its end feeds
                // band 2's start. The same chaining continues down to band 5.
                if (range1Run != null)
                {
                    double range1Value = (await range1Run.GetValueAsync()).To<double>();
                    gRange1.StartValue = gScale.StartValue;
                    gRange1.EndValue = range1Value;

                    gRange2.StartValue = range1Value;
                }

                if (range2Run != null)
                {
                    double range2Value = (await range2Run.GetValueAsync()).To<double>();
                    gRange2.EndValue = range2Value;

                    gRange3.StartValue = range2Value;
                }

                if (range3Run != null)
                {
                    double range3Value = (await range3Run.GetValueAsync()).To<double>();
                    gRange3.EndValue = range3Value;

                    gRange4.StartValue = range3Value;
                }

                if (range4Run != null)
                {
                    double range4Value = (await range4Run.GetValueAsync()).To<double>();
                    gRange4.EndValue = range4Value;

                    gRange5.StartValue = range4Value;
                }

                // Band 5 has no successor, so only its end is set.
                if (range5Run != null)
                {
                    double range5Value = (await range5Run.GetValueAsync()).To<double>();
                    gRange5.EndValue = range5Value;
                }

            }
            catch (Exception ex)
            {
                // Errors in the pass are logged, and the exception is not rethrown to the caller.
                W.ExceptionLog(ex);
            }
        }

        public void GetStrings(object replaceControl)
        {
           
        }

        public void ApplyStrings(object replaceControl)
        {
            
        }

        /// <summary>
        /// Hands each of the ten link strings to the toolkit with its field type. LinkedValue is an
        /// expression, HeaderLink a string, and the rest are data-only.
        /// </summary>
        public void GetLabels(object symbol)
        {
            W.GetLabel(symbol, MinValueLink, eFieldTypeTk.DATAONLY);
            W.GetLabel(symbol, MaxValueLink, eFieldTypeTk.DATAONLY);
            W.GetLabel(symbol, LinkedValue, eFieldTypeTk.EXPRESSION);
            W.GetLabel(symbol, HeaderLink, eFieldTypeTk.STRING);
            W.GetLabel(symbol, RimThicknessLink, eFieldTypeTk.DATAONLY);
            W.GetLabel(symbol, Range1Link, eFieldTypeTk.DATAONLY);
            W.GetLabel(symbol, Range2Link, eFieldTypeTk.DATAONLY);
            W.GetLabel(symbol, Range3Link, eFieldTypeTk.DATAONLY);
            W.GetLabel(symbol, Range4Link, eFieldTypeTk.DATAONLY);
            W.GetLabel(symbol, Range5Link, eFieldTypeTk.DATAONLY);
        }

        /// <summary>
        /// Rewrites the backing fields by ref, so none of the setters run. The gauge is not updated
        /// and nothing is notified until the links are applied again.
        /// </summary>
        public void ResolveLabels(object symbol)
        {
            W.ResolveLabel(symbol, ref _minValueLink, eFieldTypeTk.DATAONLY);
            W.ResolveLabel(symbol, ref _maxValueLink, eFieldTypeTk.DATAONLY);
            W.ResolveLabel(symbol, ref _linkedValue, eFieldTypeTk.EXPRESSION);
            W.ResolveLabel(symbol, ref _headerLink, eFieldTypeTk.STRING);
            W.ResolveLabel(symbol, ref _rimThicknessLink, eFieldTypeTk.DATAONLY);
            W.ResolveLabel(symbol, ref _range1Link, eFieldTypeTk.DATAONLY);
            W.ResolveLabel(symbol, ref _range2Link, eFieldTypeTk.DATAONLY);
            W.ResolveLabel(symbol, ref _range3Link, eFieldTypeTk.DATAONLY);
            W.ResolveLabel(symbol, ref _range4Link, eFieldTypeTk.DATAONLY);
            W.ResolveLabel(symbol, ref _range5Link, eFieldTypeTk.DATAONLY);
        }

        /// <summary>
        /// Same ten links and field types as GetLabels, collected as tokens.
        /// </summary>
        public void GetTokens(object symbol)
        {
            W.GetTokens(symbol, MinValueLink, eFieldTypeTk.DATAONLY);
            W.GetTokens(symbol, MaxValueLink, eFieldTypeTk.DATAONLY);
            W.GetTokens(symbol, LinkedValue, eFieldTypeTk.EXPRESSION);
            W.GetTokens(symbol, HeaderLink, eFieldTypeTk.STRING);
            W.GetTokens(symbol, RimThicknessLink, eFieldTypeTk.DATAONLY);
            W.GetTokens(symbol, Range1Link, eFieldTypeTk.DATAONLY);
            W.GetTokens(symbol, Range2Link, eFieldTypeTk.DATAONLY);
            W.GetTokens(symbol, Range3Link, eFieldTypeTk.DATAONLY);
            W.GetTokens(symbol, Range4Link, eFieldTypeTk.DATAONLY);
            W.GetTokens(symbol, Range5Link, eFieldTypeTk.DATAONLY);
        }

        /// <summary>
        /// Goes through the setters, so literal results take effect on the gauge immediately.
        /// </summary>
        public void ApplyTokens(object symbol)
        {
            // MinValueLink is applied before MaxValueLink. The max setter reads MinValueLink and
            // the scale start when it computes the midpoint and the interval.
            MinValueLink = W.ApplyTokens(symbol, MinValueLink, eFieldTypeTk.DATAONLY);
            MaxValueLink = W.ApplyTokens(symbol, MaxValueLink, eFieldTypeTk.DATAONLY);
            LinkedValue = W.ApplyTokens(symbol, LinkedValue, eFieldTypeTk.EXPRESSION);
            HeaderLink = W.ApplyTokens(symbol, HeaderLink, eFieldTypeTk.STRING);
            RimThicknessLink = W.ApplyTokens(symbol, RimThicknessLink, eFieldTypeTk.DATAONLY);
            Range1Link = W.ApplyTokens(symbol, Range1Link, eFieldTypeTk.DATAONLY);
            Range2Link = W.ApplyTokens(symbol, Range2Link, eFieldTypeTk.DATAONLY);
            Range3Link = W.ApplyTokens(symbol, Range3Link, eFieldTypeTk.DATAONLY);
            Range4Link = W.ApplyTokens(symbol, Range4Link, eFieldTypeTk.DATAONLY);
            Range5Link = W.ApplyTokens(symbol, Range5Link, eFieldTypeTk.DATAONLY);
        }

        /// <summary>
        /// Each link is passed through the toolkit's copy-finish transform and written back through
        /// its setter.
        /// </summary>
        public void OnFinishClipboardCopy()
        {
            MinValueLink = W.OnFinishClipboardCopy(MinValueLink);
            MaxValueLink = W.OnFinishClipboardCopy(MaxValueLink);
            LinkedValue = W.OnFinishClipboardCopy(LinkedValue);
            HeaderLink = W.OnFinishClipboardCopy(HeaderLink);
            RimThicknessLink = W.OnFinishClipboardCopy(RimThicknessLink);
            Range1Link = W.OnFinishClipboardCopy(Range1Link);
            Range2Link = W.OnFinishClipboardCopy(Range2Link);
            Range3Link = W.OnFinishClipboardCopy(Range3Link);
            Range4Link = W.OnFinishClipboardCopy(Range4Link);
            Range5Link = W.OnFinishClipboardCopy(Range5Link);
        }

        /// <summary>
        /// Paste counterpart, with the same ten links in the same order.
        /// </summary>
        public void OnFinishClipboardPaste()
        {
            MinValueLink = W.OnFinishClipboardPaste(MinValueLink);
            MaxValueLink = W.OnFinishClipboardPaste(MaxValueLink);
            LinkedValue = W.OnFinishClipboardPaste(LinkedValue);
            HeaderLink = W.OnFinishClipboardPaste(HeaderLink);
            RimThicknessLink = W.OnFinishClipboardPaste(RimThicknessLink);
            Range1Link = W.OnFinishClipboardPaste(Range1Link);
            Range2Link = W.OnFinishClipboardPaste(Range2Link);
            Range3Link = W.OnFinishClipboardPaste(Range3Link);
            Range4Link = W.OnFinishClipboardPaste(Range4Link);
            Range5Link = W.OnFinishClipboardPaste(Range5Link);
        }

        /// <summary>
        /// Start of copy, with the same ten links in the same order.
        /// </summary>
        public void OnStartClipboardCopy()
        {
            MinValueLink = W.OnStartClipboardCopy(MinValueLink);
            MaxValueLink = W.OnStartClipboardCopy(MaxValueLink);
            LinkedValue = W.OnStartClipboardCopy(LinkedValue);
            HeaderLink = W.OnStartClipboardCopy(HeaderLink);
            RimThicknessLink = W.OnStartClipboardCopy(RimThicknessLink);
            Range1Link = W.OnStartClipboardCopy(Range1Link);
            Range2Link = W.OnStartClipboardCopy(Range2Link);
            Range3Link = W.OnStartClipboardCopy(Range3Link);
            Range4Link = W.OnStartClipboardCopy(Range4Link);
            Range5Link = W.OnStartClipboardCopy(Range5Link);
        }

        /// <summary>
        /// Runs the copy start and finish transforms on the links before writing them, so the saved
        /// text is in copied form. The links keep that transformed form afterward.
        /// </summary>
        public void OnSave(int displayId, object el)
        {
            this.OnStartClipboardCopy();
            this.OnFinishClipboardCopy();
            // SaveStart must come before the SaveLink calls. Each link is saved under a fixed key
            // name, not its property name.
            T.Toolkit.Wpf.WK.SaveHelper.SaveStart(displayId, el);

            T.Toolkit.Wpf.WK.SaveHelper.SaveLink(LinkedValue, "LinkedValue");
            T.Toolkit.Wpf.WK.SaveHelper.SaveLink(MinValueLink, "RangeStart");
            T.Toolkit.Wpf.WK.SaveHelper.SaveLink(MaxValueLink, "RangeEnd");
            T.Toolkit.Wpf.WK.SaveHelper.SaveLink(HeaderLink, "Title");
            T.Toolkit.Wpf.WK.SaveHelper.SaveLink(RimThicknessLink, "RimThickness");
            T.Toolkit.Wpf.WK.SaveHelper.SaveLink(Range1Link, "Range1");
            T.Toolkit.Wpf.WK.SaveHelper.SaveLink(Range2Link, "Range2");
            T.Toolkit.Wpf.WK.SaveHelper.SaveLink(Range3Link, "Range3");
            T.Toolkit.Wpf.WK.SaveHelper.SaveLink(Range4Link, "Range4");
            T.Toolkit.Wpf.WK.SaveHelper.SaveLink(Range5Link, "Range5");
        }
        // IPortableControl Code End



        private void UpdateGridContent()
        {
            // Rows and children are cleared so that repeated calls rebuild the layout instead of
            // stacking elements.
            this.mainGrid.Children.Clear();
            this.mainGrid.RowDefinitions.Clear();

            // Four rows. The gauge spans three of them, the centre text sits in an Auto row
            // between two Star rows, and the header takes the remaining Auto row.
            GridUnitType firstRowHeight = GridUnitType.Star;
            GridUnitType secondRowHeight = GridUnitType.Auto;
            GridUnitType thirdRowHeight = GridUnitType.Star;
            GridUnitType fourthRowHeight = GridUnitType.Auto;

            int headerRow = 3;
            int visualRow = 0;
            int annotationRow = 1;


            HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center;

            

            // Any value outside the six cases listed keeps the initial Center layout shown above.
            switch (this.HeaderAlignment)
            {
                case eTkHeaderAlignment.None:
                case eTkHeaderAlignment.Left:
                case eTkHeaderAlignment.Right:

                    // Header on top: row 0 holds the header, the gauge spans rows 1..3, and the
                    // centre text sits in row 2. Left and Right align the header horizontally;
                    // None centres it.
                    headerRow = 0;
                    visualRow = 1;
                    annotationRow = 2;

                    firstRowHeight = GridUnitType.Auto;
                    secondRowHeight = GridUnitType.Star;
                    thirdRowHeight = GridUnitType.Auto;
                    fourthRowHeight = GridUnitType.Star;

                    horizontalAlignment = HorizontalAlignment.Center;
                    if (this.HeaderAlignment == eTkHeaderAlignment.Left)
                        horizontalAlignment = HorizontalAlignment.Left;
                    if (this.HeaderAlignment == eTkHeaderAlignment.Right)
                        horizontalAlignment = HorizontalAlignment.Right;

                    break;

                // Header underneath: the gauge spans rows 0..2, the text sits in row 1, and the
                // header is in row 3. Top aligns the header left and Bottom aligns it right.
                case eTkHeaderAlignment.Center:
                case eTkHeaderAlignment.Top:
                case eTkHeaderAlignment.Bottom:

                    headerRow = 3;
                    visualRow = 0;
                    annotationRow = 1;

                    horizontalAlignment = HorizontalAlignment.Center;

                    firstRowHeight = GridUnitType.Star;
                    secondRowHeight = GridUnitType.Auto;
                    thirdRowHeight = GridUnitType.Star;
                    fourthRowHeight = GridUnitType.Auto;

                    if (this.HeaderAlignment == eTkHeaderAlignment.Top)
                        horizontalAlignment = HorizontalAlignment.Left;
                    if (this.HeaderAlignment == eTkHeaderAlignment.Bottom)
                        horizontalAlignment = HorizontalAlignment.Right;

                    break;
            }



            this.mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, firstRowHeight) });
            this.mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, secondRowHeight) });
            this.mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, thirdRowHeight) });
            this.mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, fourthRowHeight) });

            this.mainGrid.Children.Add(this.gauge);
            Grid.SetRow(this.gauge, visualRow);
            // The span of 3 lets the centre text's row sit over the middle of the gauge.
            Grid.SetRowSpan(this.gauge, 3);

            this.mainGrid.Children.Add(this.gAnnotationTextBlock);
            Grid.SetRow(this.gAnnotationTextBlock, annotationRow);

            this.mainGrid.Children.Add(this.gHeader);
            Grid.SetRow(this.gHeader, headerRow);

            this.gHeader.HorizontalAlignment = horizontalAlignment;

            // Reassigning Content installs the rebuilt grid.
            this.Content = this.mainGrid;
        }

        /// <summary>
        /// Truncates toward zero to the given number of decimals. Example: 3.14159 with 3 digits
        /// becomes 3141.59 → 3141 → 3.141, and −3.14159 becomes −3.141.
        /// </summary>
        public double RoundDown(double value, double digits)
        {
            double scale = System.Math.Pow(10.0, digits);
            return System.Math.Truncate(value * scale) / scale;
        }

        /// <summary>
        /// A link counts as a literal when it is non-empty and contains neither '@' nor '{'. For
        /// example, "50" returns true and "{x}" returns false. Only literals are applied at design
        /// time.
        /// </summary>
        private bool IsStaticValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            if (value.Contains("@") || value.Contains("{"))
                return false;

            return true;
        }

        public void UpdateDesignUI()
        {
            // Whitespace or empty samples are ignored. A sample moves the pointer and the bar end,
            // but neither the centre text nor clamping is touched.
            if(!string.IsNullOrWhiteSpace(_sampleValue))
            {
                gPointer.Value = TConvert.ToDouble(_sampleValue);
                gPointerRange.EndValue = gPointer.Value;
            }
        }
    }
}
