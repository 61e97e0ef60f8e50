/*
 * WPF user control that draws one circular scale with a main pointer, an optional needle, five
 * coloured range bands and a header line. The constructor builds these children and lays them out
 * through UpdateGridContent. Most properties then forward to one child and raise PropertyChanged.
 * The string "Link" properties also parse a literal number so the designer preview follows them.
 * Several setters derive tick spacing from the scale limits and majorTicksQuantity. EndInit
 * attaches load, resize and theme handlers outside design mode, and UpdateColors reapplies theme
 * brushes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using T.Library;
using T.Toolkit;
using T.Toolkit.Wpf;
using T.Portable.Components.Gauges;

namespace T.Portable.Controls
{
    public partial class TRangeCircularGauge : UserControl, IPortableControl, IDisposable, INotifyPropertyChanged, IHTML5ControlDependencies, IWKUpdateColors
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setters here pass their names explicitly. CallerMemberName only supplies the name
        /// when a caller leaves it out.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Fields

        /// <summary>
        /// Placed in a grid row by UpdateGridContent. Its text comes from HeaderLink in the
        /// designer and from headerRun at runtime.
        /// </summary>
        private readonly TextBlock gHeader;

        /// <summary>
        /// All these readonly children are created in the constructor, before any property of the
        /// instance can be set from outside.
        /// </summary>
        private readonly SfCircularGauge gauge;

        /// <summary>
        /// The only scale on the gauge. StartValue and EndValue are the gauge limits, and Interval
        /// is the tick spacing derived from majorTicksQuantity.
        /// </summary>
        private readonly CircularScale gScale;

        /// <summary>
        /// Added first to gScale.Pointers and never removed by this class, which is why
        /// HandleTagEvent addresses it as Pointers[0].
        /// </summary>
        private readonly CircularPointer gPointer;

        /// <summary>
        /// Needle shown alongside the main pointer. PointerType and ShowNeedlePointer add it to or
        /// remove it from gScale.Pointers, and every place that sets gPointer's value sets this one
        /// to the same value.
        /// </summary>
        private readonly CircularPointer gPointer2;

        /// <summary>
        /// The five bands each end where the next begins. The defaults are 0-20, 20-40, 40-60,
        /// 60-80 and 80-100.
        /// </summary>
        private readonly CircularRange gRange1;

        private readonly CircularRange gRange2;

        private readonly CircularRange gRange3;

        private readonly CircularRange gRange4;

        private readonly CircularRange gRange5;

        int labelsCreated = 0;

        /// <summary>
        /// Number of major ticks (labels). Spacing is span/(n - 1), so the default 11 on 0..100
        /// gives 10. A value of 1 would divide by zero, so ScaleInterval and HandleTagEvent keep
        /// their values at 2 or more.
        /// </summary>
        double majorTicksQuantity = 11;

        #endregion Fields

        #region Public Properties

        /// <summary>
        /// These accessors return the child objects themselves, so changes made through them bypass
        /// this control's PropertyChanged.
        /// </summary>
        public SfCircularGauge Gauge
        {
            get
            {
                return gauge;
            }
        }

        public CircularScale Scale
        {
            get
            {
                return gScale;
            }
        }

        public CircularPointer Pointer
        {
            get
            {
                return gPointer;
            }
        }

        public CircularRange GaugeRange1
        {
            get
            {
                return gRange1;
            }
        }

        public CircularRange GaugeRange2
        {
            get
            {
                return gRange2;
            }
        }

        public CircularRange GaugeRange3
        {
            get
            {
                return gRange3;
            }
        }

        public CircularRange GaugeRange4
        {
            get
            {
                return gRange4;
            }
        }

        public CircularRange GaugeRange5
        {
            get
            {
                return gRange5;
            }
        }

        #endregion Public Properties

        #region HTML5Properties

        //Base
        Grid mainGrid;

        /// <summary>
        /// Raw header link, possibly tokenized. HasDynamicHeader and HasStaticHeader read this
        /// field directly.
        /// </summary>
        private string _headerLink = "";

        [DefaultValue("")]
        public string HeaderLink
        {
            get
            {
                return _headerLink;
            }
            // The untokenized form is shown at once, even for a dynamic link, so the designer
            // displays the link text until HandleTagEvent replaces it at runtime.
            set
            {
                if (_headerLink != value)
                {
                    _headerLink = value;
                    NotifyPropertyChanged("HeaderLink");

                    string text = WK.UntokenizeObjectName(value);
                    if (gHeader != null)
                        gHeader.Text = text;
                }
            }
        }
        /// <summary>
        /// Write-only alias routed through HeaderLink, so it gets the same notification and text
        /// update.
        /// </summary>
        public string GaugeTitle
        {
            set
            {
                HeaderLink = value;
            }
        }

        /// <summary>
        /// return true if header text is dynamic link
        /// </summary>
        public bool HasDynamicHeader
        {
            // Any '@' or '{' anywhere counts as dynamic, so a header that uses either character as
            // plain text is treated as a link.
            get
            {
                return _headerLink.Contains("@") || _headerLink.Contains("{");
            }
        }

        /// <summary>
        /// return true if header text is static text
        /// </summary>
        public bool HasStaticHeader
        {
            // A blank or whitespace-only header is neither static nor dynamic, so the localization
            // and save steps skip it.
            get
            {
                return !HasDynamicHeader && !string.IsNullOrWhiteSpace(_headerLink);
            }
        }
        public bool HeaderEnabled
        {
            set { }
        }
        /// <summary>
        /// Stored on the gauge rather than in a field of this class, and the getter reads it back
        /// from there.
        /// </summary>
        [DefaultValue(typeof(Point), "0 0")]
        public Point HeaderPosition
        {
            get
            {
                return gauge.GaugeHeaderPosition;
            }
            set
            {
                if (gauge.GaugeHeaderPosition != value)
                {
                    gauge.GaugeHeaderPosition = value;
                    NotifyPropertyChanged("HeaderPosition");
                }
            }
        }

        /// <summary>
        /// UpdateColors replaces this brush with the theme foreground when StartRuntime runs and on
        /// every runtime theme change, so a value set here lasts only until then.
        /// </summary>
        [DefaultValue(typeof(Brush), "#FFC8C8C8")]
        public Brush HeaderForeground
        {
            get
            {
                return gHeader.Foreground;
            }
            set
            {
                if (gHeader.Foreground != value)
                {
                    gHeader.Foreground = value;
                    NotifyPropertyChanged("HeaderForeground");
                }
            }
        }

        /// <summary>
        /// The setter writes both this field and gScale.LabelPosition, but the getter reads only
        /// the field.
        /// </summary>
        LabelPosition _labelPosition = LabelPosition.Inside;

        /// <summary>
        /// Notifies the gauge label position type.
        /// </summary>
        [DefaultValue(LabelPosition.Inside)]
        public LabelPosition LabelPosition
        {
            get
            {
                return _labelPosition;
            }
            set
            {
                if (_labelPosition != value)
                {
                    _labelPosition = value;
                    gScale.LabelPosition = value;
                    NotifyPropertyChanged("LabelPosition");
                }
            }
        }

        /// <summary>
        /// Applied to the whole control's FontFamily, which WPF passes down to children that do not
        /// set their own. gHeader gets an explicit family in the constructor, so the header is
        /// unaffected.
        /// </summary>
        string _labelFontFamily = "Verdana";

        [DefaultValue("Verdana")]
        public string LabelFontFamily
        {
            get
            {
                return _labelFontFamily;
            }
            set
            {
                if (_labelFontFamily != value)
                {
                    _labelFontFamily = value;
                    this.FontFamily = new FontFamily(_labelFontFamily);
                    NotifyPropertyChanged("LabelFontFamily");
                }
            }
        }

        string _headerFontFamily = "Segoe UI";

        [DefaultValue(typeof(FontFamily), "Segoe UI")]
        public string HeaderFontFamily
        {
            get
            {
                return _headerFontFamily;
            }
            set
            {
                if (_headerFontFamily != value)
                {
                    _headerFontFamily = value;
                    // A new FontFamily is built from the name on each change, and only the header
                    // uses it.
                    gHeader.FontFamily = new FontFamily(_headerFontFamily);
                    NotifyPropertyChanged("HeaderFontFamily");
                }
            }
        }

        [DefaultValue(12)]
        public double HeaderFontSize
        {
            get
            {
                return gHeader.FontSize;
            }
            set
            {
                if (gHeader.FontSize != value)
                {
                    gHeader.FontSize = value;
                    NotifyPropertyChanged("HeaderFontSize");
                }
            }
        }

        /// <summary>
        /// Fixed list of header size choices, built as a new array on each read so no caller can
        /// alter a shared copy.
        /// </summary>
        public double[] HeaderFontSizes
        {
            get { return new double[] { 6, 7, 8, 9, 10, 11, 12, 13, 14, 16, 18, 20, 22, 24, 32, 36, 48, 64, 72, 108, 144 }; }
        }

        public double FontSizeTitle
        {
            set
            {
                this.HeaderFontSize = value;
            }
        }

        /// <summary>
        /// Every value of the alignment enum in declaration order. Enum.GetValues returns an array
        /// of the enum type, so the cast succeeds.
        /// </summary>
        public TK.eTkHeaderAlignment[] HeaderAlignments
        {
            get
            {
                return System.Enum.GetValues(typeof(TK.eTkHeaderAlignment)) as TK.eTkHeaderAlignment[];
            }
        }

        TK.eTkHeaderAlignment _headerAlignment;

        public TK.eTkHeaderAlignment HeaderAlignment
        {
            get
            {
                return _headerAlignment;
            }
            set
            {
                // Only a real change rebuilds the grid, because UpdateGridContent clears and
                // re-adds both children.
                if (_headerAlignment != value)
                {
                    _headerAlignment = value;
                    NotifyPropertyChanged("HeaderAlignment");
                    this.UpdateGridContent();
                }
            }
        }

        //Labels

        /// <summary>
        /// Gets or sets the size of the label font used by the control.
        /// </summary>
        [DefaultValue(10d)]
        public double LabelFontSize
        {
            // Forwarded to the scale's own FontSize. The constructor sets it to 8.
            get
            {
                return gScale.FontSize;
            }
            set
            {
                if (gScale.FontSize != value)
                {
                    gScale.FontSize = value;
                    NotifyPropertyChanged("LabelFontSize");
                }
            }
        }

        string _centerTextLink = "";

        /// <summary>
        /// The center label string.
        /// </summary>
        [DefaultValue("")]
        public string CenterTextLink
        {
            get
            {
                return _centerTextLink;
            }
            set
            {
                if (_centerTextLink != value)
                {
                    _centerTextLink = value;
                    NotifyPropertyChanged("CenterTextLink");
                    if (WK.IsDesignMode)
                    {
                        string text = WK.UntokenizeObjectName(value);
                    }
                }
            }
        }
        /// <summary>
        /// Write-only alias routed through CenterTextLink.
        /// </summary>
        public string Label
        {
            set
            {
                CenterTextLink = value;
            }
        }

        /// <summary>
        /// Read by OnSave: a static header is registered for localization only while this is true.
        /// </summary>
        bool _localize;

        [DefaultValue(false)]
        public bool Localize
        {
            get
            {
                return _localize;
            }
            set
            {
                if (_localize != value)
                {
                    _localize = value;
                    NotifyPropertyChanged("Localize");
                }
            }
        }

        /// <summary>
        /// Gets or sets returns the sweep angle of the scale that is expressed in degrees.
        /// </summary>
        [DefaultValue(270d)]
        public double ScaleSweepAngle
        {
            // Writes the scale directly. The SweepAngle property keeps a separate _sweepAngle
            // copy, which this setter does not change.
            get
            {
                return gScale.SweepAngle;
            }
            set
            {
                if (gScale.SweepAngle != value)
                {
                    gScale.SweepAngle = value;
                    NotifyPropertyChanged("ScaleSweepAngle");
                }
            }
        }

        [DefaultValue(0d)]
        public double SpacingMargin
        {
            get
            {
                return gauge.SpacingMargin;
            }
            set
            {
                if (gauge.SpacingMargin != value)
                {
                    gauge.SpacingMargin = value;
                    NotifyPropertyChanged("SpacingMargin");
                }
            }
        }

        /// <summary>
        /// Scale Radius
        /// </summary>
        [DefaultValue(0d)]
        public double ScaleRadius
        {
            get { return Scale.Radius; }
            set
            {
                NotifyPropertyChanged("ScaleRadius");
            }
        }

        //scale interval is ticks quantity in this control - in WPF it is an actual scale interval
        private double scaleInterval = 10;

        /// <summary>
        /// Scale Interval
        /// </summary>
        [DefaultValue(10d)]
        public double ScaleInterval
        {
            get
            {
                return scaleInterval;
            }
            // Stores the raw value, then recomputes spacing from the current limits using a local
            // copy raised to at least 2. On 0..100, a value of 5 gives 100/4 = 25, and 1 gives two
            // ticks 100 apart. There is no cap at 15 as in HandleTagEvent, so 20 gives 100/19 =
            // 5.263 here until the runtime recalculation. The setter runs in full even when the
            // value is unchanged.
            set
            {
                this.scaleInterval = value;

                if (Scale == null)
                    return;

                double startValue = Scale.StartValue;
                double endValue = Scale.EndValue;

                double scaleInterval = this.scaleInterval;

                if (scaleInterval <= 2)
                {
                    scaleInterval = 2;
                }

                majorTicksQuantity = scaleInterval;

                double interval = (endValue - startValue) / (scaleInterval - 1);

                Scale.Interval = RoundDown(interval, 3);

                // Both label counters are zeroed together with the new quantity, as the limit
                // setters and Gauge_Loaded also do.
                labelsCreated = 0;
                Gauge.LabelsCreated = 0;
                Gauge.LabelsQuantity = TConvert.ToInt(majorTicksQuantity);

                NotifyPropertyChanged("ScaleInterval");
            }
        }

        /// <summary>
        /// Gets or sets sweep direction.
        /// </summary>
        [DefaultValue(SweepDirection.Clockwise)]
        public SweepDirection SweepDirection
        {
            get
            {
                return Scale.SweepDirection;
            }
            set
            {
                Scale.SweepDirection = value;
                NotifyPropertyChanged("SweepDirection");
            }
        }

        /// <summary> 
        /// Scale Radius Factor
        /// </summary>
        [DefaultValue(1d)]
        public double ScaleRadiusFactor
        {
            get
            {
                return Scale.RadiusFactor;
            }
            set
            {
                Scale.RadiusFactor = value;
                NotifyPropertyChanged("ScaleRadiusFactor");
            }
        }

        /// <summary>
        /// Sets only the rim. RimThicknessLink also sets all five range strokes.
        /// </summary>
        [DefaultValue(10d)]
        public double RimStrokeThickness
        {
            get
            {
                return gScale.RimStrokeThickness;
            }
            set
            {
                gScale.RimStrokeThickness = value;
                NotifyPropertyChanged("RimStrokeThickness");
            }
        }
        [DefaultValue(typeof(SolidColorBrush), "0x00FFFFFF")]
        public Brush RimBackground
        {
            get
            {
                return gScale.Background;
            }
            set
            {
                gScale.Background = value;
            }
        }
        //html5 Only
        public double RimRadius
        {
            set { }
        }

        [DefaultValue(true)]
        public bool ShowRim
        {
            get
            {
                return gScale.ShowRim;
            }
            set
            {
                gScale.ShowRim = value;
                NotifyPropertyChanged("ShowRim");
            }
        }

        /// <summary>
        /// The constructor replaces this empty default with a tokenized object reference, writing
        /// the field without going through the setter.
        /// </summary>
        string _linkedValue = "";

        [DefaultValue("")]
        public string LinkedValue
        {
            get
            {
                return _linkedValue;
            }
            // Design-time preview: the string is parsed as a number and applied to both pointers.
            // At runtime HandleTagEvent overwrites them from linkedValueRun and clamps to the
            // scale.
            set
            {
                if (_linkedValue != value)
                {
                    _linkedValue = value;
                    NotifyPropertyChanged("LinkedValue");

                    double val = TConvert.ToDouble(value);
                    gPointer.Value = val;
                    gPointer2.Value = val;
                }
            }
        }

        string _minValueLink = "0";

        [DefaultValue("0")]
        public string MinValueLink
        {
            get
            {
                return _minValueLink;
            }
            // Moves the scale start and recomputes spacing with the current tick count: min 20
            // with max 100 and 11 ticks gives 80/10 = 8. Reversed or equal limits are left as they
            // are here; HandleTagEvent normalises them at runtime.
            set
            {
                if (_minValueLink != value)
                {
                    _minValueLink = value;
                    NotifyPropertyChanged("MinValueLink");

                    double val = TConvert.ToDouble(value);
                    gScale.StartValue = val;
                    double interval = (gScale.EndValue - gScale.StartValue) / (majorTicksQuantity - 1);

                    gScale.Interval = RoundDown(interval, 3);

                    labelsCreated = 0;
                    gauge.LabelsCreated = 0;
                }
            }
        }
        /// <summary>
        /// Alias that writes _minValueLink directly, with no notification and no scale update. The
        /// new start takes effect only when MinValueLink is next read, for example by StartRuntime
        /// or OnSave.
        /// </summary>
        public string StartValue
        {
            set
            {
                _minValueLink = value;
            }
        }
        /// <summary>
        /// Same direct field write as StartValue.
        /// </summary>
        public string RangeStartLink
        {
            set
            {
                _minValueLink = value;
            }
        }

        string _maxValueLink = "100";

        [DefaultValue("100")]
        public string MaxValueLink
        {
            get
            {
                return _maxValueLink;
            }
            // A parsed 0 leaves the scale end and the pointers unchanged. Any other value sets the
            // end and places both pointers at the midpoint of the two links; "0" and "100" give
            // 50. Spacing is recomputed in both cases.
            set
            {
                if (_maxValueLink != value)
                {
                    _maxValueLink = value;
                    NotifyPropertyChanged("MaxValueLink");

                    double val = TConvert.ToDouble(value);
                    if (val != 0)
                    {
                        gScale.EndValue = val;

                        var targetVal = (TConvert.ToDouble(this.MinValueLink) + TConvert.ToDouble(this.MaxValueLink)) * 0.5;
                        gPointer.Value = targetVal;
                        gPointer2.Value = targetVal;
                    }

                    double interval = (gScale.EndValue - gScale.StartValue) / (majorTicksQuantity - 1);

                    gScale.Interval = RoundDown(interval, 3);

                    labelsCreated = 0;
                    gauge.LabelsCreated = 0;
                }
            }
        }
        /// <summary>
        /// Writes _maxValueLink directly, like StartValue, with no notification and no scale or
        /// pointer change.
        /// </summary>
        public string EndValue
        {
            set
            {
                _maxValueLink = value;
            }
        }
        /// <summary>
        /// Same direct field write as EndValue.
        /// </summary>
        public string RangeEndLink
        {
            set
            {
                _maxValueLink = value;
            }
        }

        /// <summary>
        /// Angles are in degrees. The default 135 with a 270 sweep matches the scale the
        /// constructor builds.
        /// </summary>
        double _startAngle = 135;

        [DefaultValue(135)]
        public double StartAngle
        {
            get
            {
                return _startAngle;
            }
            // The scale angle is written before the change check, so it is refreshed even when the
            // stored value is equal.
            set
            {
                gScale.StartAngle = value;
                if (_startAngle != value)
                {
                    _startAngle = value;
                    NotifyPropertyChanged("StartAngle");
                }
            }
        }

        double _sweepAngle = 270;

        [DefaultValue(270d)]
        public double SweepAngle
        {
            get
            {
                return _sweepAngle;
            }
            // The scale is written before the check, as in StartAngle. ScaleSweepAngle and
            // EndAngle also write gScale.SweepAngle without touching _sweepAngle, so this getter
            // can differ from the drawn sweep.
            set
            {
                gScale.SweepAngle = value;
                if (_sweepAngle != value)
                {
                    _sweepAngle = value;
                    NotifyPropertyChanged("SweepAngle");
                }
            }
        }

        //html5 only
        public string AxesEndAngle
        {
            // Parses the text and passes the number to EndAngle.
            set
            {
                double val = TConvert.ToDouble(value);
                EndAngle = val;
            }
        }
        //html5 only
        public double EndAngle
        {
            // Converts an end angle into a sweep from StartAngle, adding a full turn when the end
            // is smaller: start 135 and end 45 give 405 - 135 = 270. The current StartAngle is
            // used, so it must be set first. An end equal to the start gives a sweep of 0.
            set
            {
                double endAngle = value;
                if (StartAngle > endAngle)
                    endAngle += 360;

                gScale.SweepAngle = endAngle - StartAngle;
            }
        }

        [DefaultValue(PointerType.RangePointer)]
        public PointerType PointerType
        {
            get
            {
                if (gPointer == null)
                    return PointerType.RangePointer;
                return gPointer.PointerType;
            }
            // The needle (gPointer2) stays on the scale only when the main pointer is not a range
            // pointer and ShowNeedlePointer is true. ShowNeedlePointer's setter applies the same
            // rule, so the two must change together. The Contains checks stop the needle being
            // added twice.
            set
            {
                if (gPointer == null)
                    return;
                gPointer.PointerType = value;
                if (value == PointerType.RangePointer || !_showNeedlePointer)
                {
                    if (gScale.Pointers.Contains(gPointer2))
                    {
                        gScale.Pointers.Remove(gPointer2);
                    }
                }
                else if (_showNeedlePointer && !gScale.Pointers.Contains(gPointer2))
                {
                    gScale.Pointers.Add(gPointer2);
                }
                // IsSymbolPointer, IsRangePointer, IsNeedlePointer and CanSecondPointer derive
                // from PointerType, so bindings to them are told to refresh as well.
                NotifyPropertyChanged("PointerType");
                NotifyPropertyChanged("IsSymbolPointer");
                NotifyPropertyChanged("IsRangePointer");
                NotifyPropertyChanged("IsNeedlePointer");
                NotifyPropertyChanged("CanSecondPointer");
            }
        }
        /// <summary>
        /// The integer form is mapped onto the enum by TConvert.To and applied through the
        /// PointerType setter.
        /// </summary>
        public int Pointer_Type
        {
            set
            {
                this.PointerType = TConvert.To<PointerType>(value);
            }
        }

        //html5 only
        public bool CanSecondPointer
        {
            // True for needle and symbol pointers alike.
            get
            {
                return this.PointerType != PointerType.RangePointer;
            }
        }

        bool _showNeedlePointer = true;

        [DefaultValue(true)]
        public bool ShowNeedlePointer
        {
            get
            {
                return _showNeedlePointer;
            }
            // Re-evaluates the needle rule only on a real change. When true alongside a range
            // pointer, the needle stays off the scale. Only ShowNeedlePointer is announced here,
            // not CanSecondPointer.
            set
            {
                if (_showNeedlePointer != value)
                {
                    _showNeedlePointer = value;
                    if (this.PointerType == PointerType.RangePointer || !_showNeedlePointer)
                    {
                        if (gScale.Pointers.Contains(gPointer2))
                        {
                            gScale.Pointers.Remove(gPointer2);
                        }
                    }
                    else if (_showNeedlePointer && !gScale.Pointers.Contains(gPointer2))
                    {
                        gScale.Pointers.Add(gPointer2);
                    }

                    NotifyPropertyChanged("ShowNeedlePointer");
                }
            }
        }
        //html5 only
        public bool IsSymbolPointer
        {
            get
            {
                return this.PointerType == PointerType.SymbolPointer;
            }
        }
        //html5 only
        public bool IsRangePointer
        {
            get
            {
                return this.PointerType == PointerType.RangePointer;
            }
        }
        //html5 only
        public bool IsNeedlePointer
        {
            get
            {
                return this.PointerType == PointerType.NeedlePointer;
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the constructor's PointerStroke
        /// reads already receive this brush.
        /// </summary>
        Brush pointerColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 144));


        [DefaultValue(typeof(SolidColorBrush), "#FF000090")]
        public Brush PointerStroke
        {
            get
            {
                return pointerColor;
            }
            // One brush drives every stroke and knob of both pointers, whichever pointer type is
            // active. UpdateColors later replaces gPointer's needle stroke with the theme
            // foreground.
            set
            {
                if (pointerColor != value)
                {
                    pointerColor = value;

                    gPointer.RangePointerStroke = value;
                    gPointer.NeedlePointerStroke = value;
                    gPointer.SymbolPointerStroke = value;
                    gPointer.KnobStroke = value;
                    gPointer.KnobFill = value;

                    gPointer2.RangePointerStroke = value;
                    gPointer2.NeedlePointerStroke = value;
                    gPointer2.SymbolPointerStroke = value;
                    gPointer2.KnobStroke = value;
                    gPointer2.KnobFill = value;

                    NotifyPropertyChanged("PointerStroke");
                }
            }
        }
        //wpf legacy
        public Brush PointerColor
        {
            // Write-only alias routed through PointerStroke.
            set
            {
                this.PointerStroke = value;
            }
        }

        /// <summary>
        /// The legend settings are only stored and announced by this class; nothing here draws a
        /// legend from them.
        /// </summary>
        bool _legendVisible = false;

        [DefaultValue(false)]
        public bool LegendVisible
        {
            get
            {
                return _legendVisible;
            }
            set
            {
                if (_legendVisible != value)
                {
                    _legendVisible = value;
                    NotifyPropertyChanged("LegendVisible");
                }
            }
        }

        eLegendShapeTk _legendShape = eLegendShapeTk.Circle;

        [DefaultValue(eLegendShapeTk.Circle)]
        public eLegendShapeTk LegendShape
        {
            get
            {
                return _legendShape;
            }
            set
            {
                if (_legendShape != value)
                {
                    _legendShape = value;
                    NotifyPropertyChanged("LegendShape");
                }
            }
        }
        eLegendPositionTk _legendPosition = eLegendPositionTk.Right;

        [DefaultValue(eLegendPositionTk.Right)]
        public eLegendPositionTk LegendPosition
        {
            get
            {
                return _legendPosition;
            }
            set
            {
                if (_legendPosition != value)
                {
                    _legendPosition = value;
                    NotifyPropertyChanged("LegendPosition");
                }
            }
        }

        /// <summary>
        /// Boundary between range 1 and range 2. The defaults 20, 40, 60, 80 and 100 match the
        /// constructor's bands.
        /// </summary>
        string _range1Link = "20";

        [DefaultValue("20")]
        public string Range1Link
        {
            get
            {
                return _range1Link;
            }
            // Bands move only in design mode. At runtime StartRuntime parses the link and
            // HandleTagEvent sets the same two bounds. Moving gRange1's end and gRange2's start
            // together keeps the bands contiguous.
            set
            {
                if (_range1Link != value)
                {
                    _range1Link = value;
                    NotifyPropertyChanged("Range1Link");

                    if (T.Toolkit.Wpf.WK.IsDesignMode)
                    {
                        double val = TConvert.ToDouble(value);
                        gRange1.EndValue = val;
                        gRange2.StartValue = val;
                    }
                }
            }
        }
        bool _showRange1 = false;

        [DefaultValue(false)]
        public bool ShowRange1
        {
            get
            {
                return _showRange1;
            }
            // A collapsed band takes no space. All five start collapsed in the constructor,
            // matching the false defaults.
            set
            {
                if (this.ShowRange1 != value)
                {
                    _showRange1 = value;
                    gRange1.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    NotifyPropertyChanged("ShowRange1");
                }
            }
        }

        /// <summary>
        /// Band width and offset are forwarded directly. The band's stroke thickness is set
        /// separately, from RimThicknessLink or the runtime rim value.
        /// </summary>
        [DefaultValue(5d)]
        public double StartWidth1
        {
            get
            {
                return gRange1.StartWidth;
            }
            set
            {
                if (gRange1.StartWidth != value)
                {
                    gRange1.StartWidth = value;
                    NotifyPropertyChanged("StartWidth1");
                }
            }
        }

        [DefaultValue(5d)]
        public double EndWidth1
        {
            get
            {
                return gRange1.EndWidth;
            }
            set
            {
                if (gRange1.EndWidth != value)
                {
                    gRange1.EndWidth = value;
                    NotifyPropertyChanged("EndWidth1");
                }
            }
        }

        [DefaultValue(0d)]
        public double Offset1
        {
            get
            {
                return gRange1.Offset;
            }
            set
            {
                if (gRange1.Offset != value)
                {
                    gRange1.Offset = value;
                    NotifyPropertyChanged("Offset1");
                }
            }
        }

        [DefaultValue(typeof(SolidColorBrush), "#FF828944")]
        public Brush Stroke1
        {
            get
            {
                return gRange1.Stroke;
            }
            set
            {
                if (gRange1.Stroke != value)
                {
                    gRange1.Stroke = value;
                    NotifyPropertyChanged("Stroke1");
                }
            }
        }

        /// <summary>
        /// The legend text is kept in the band's Tag. Comparing its string form avoids raising
        /// PropertyChanged when the same text is set again.
        /// </summary>
        [DefaultValue("")]
        public string Legend1
        {
            get
            {
                return TConvert.ToString(gRange1.Tag);
            }
            set
            {
                if (TConvert.ToString(gRange1.Tag) != value)
                {
                    gRange1.Tag = value;
                    NotifyPropertyChanged("Legend1");
                }
            }
        }

        //deprecated - unused
        public int _roundedCorner1 = 0;

        [DefaultValue(0)]
        public int RoundedCorner1
        {
            get
            {
                return _roundedCorner1;
            }
            set
            {
                if (_roundedCorner1 != value)
                {
                    _roundedCorner1 = value;
                    NotifyPropertyChanged("RoundedCorner1");
                }
            }
        }
        string _range2Link = "40";

        [DefaultValue("40")]
        public string Range2Link
        {
            get
            {
                return _range2Link;
            }
            // Boundary between range 2 and range 3, following the same design-mode pattern as
            // Range1Link.
            set
            {
                if (_range2Link != value)
                {
                    _range2Link = value;
                    NotifyPropertyChanged("Range2Link");

                    if (T.Toolkit.Wpf.WK.IsDesignMode)
                    {
                        double val = TConvert.ToDouble(value);
                        gRange2.EndValue = val;
                        gRange3.StartValue = val;
                    }
                }
            }
        }
        bool _showRange2 = false;

        [DefaultValue(false)]
        public bool ShowRange2
        {
            get
            {
                return _showRange2;
            }
            // Same visibility rule as ShowRange1.
            set
            {
                if (this.ShowRange2 != value)
                {
                    _showRange2 = value;
                    gRange2.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    NotifyPropertyChanged("ShowRange2");
                }
            }
        }

        [DefaultValue(5d)]
        public double StartWidth2
        {
            get
            {
                return gRange2.StartWidth;
            }
            set
            {
                if (gRange2.StartWidth != value)
                {
                    gRange2.StartWidth = value;
                    NotifyPropertyChanged("StartWidth2");
                }
            }
        }

        [DefaultValue(5d)]
        public double EndWidth2
        {
            get
            {
                return gRange2.EndWidth;
            }
            set
            {
                if (gRange2.EndWidth != value)
                {
                    gRange2.EndWidth = value;
                    NotifyPropertyChanged("EndWidth2");
                }
            }
        }

        [DefaultValue(0d)]
        public double Offset2
        {
            get
            {
                return gRange2.Offset;
            }
            set
            {
                if (gRange2.Offset != value)
                {
                    gRange2.Offset = value;
                    NotifyPropertyChanged("Offset2");
                }
            }
        }

        [DefaultValue(typeof(SolidColorBrush), "#FFA1CB43")]
        public Brush Stroke2
        {
            get
            {
                return gRange2.Stroke;
            }
            set
            {
                if (gRange2.Stroke != value)
                {
                    gRange2.Stroke = value;
                    NotifyPropertyChanged("Stroke2");
                }
            }
        }

        [DefaultValue("")]
        public string Legend2
        {
            get
            {
                return TConvert.ToString(gRange2.Tag);
            }
            set
            {
                if (TConvert.ToString(gRange2.Tag) != value)
                {
                    gRange2.Tag = value;
                    NotifyPropertyChanged("Legend2");
                }
            }
        }
        public int _roundedCorner2 = 0;

        [DefaultValue(0)]
        public int RoundedCorner2
        {
            get
            {
                return _roundedCorner2;
            }
            set
            {
                if (_roundedCorner2 != value)
                {
                    _roundedCorner2 = value;
                    NotifyPropertyChanged("RoundedCorner2");
                }
            }
        }

        string _range3Link = "60";

        [DefaultValue("60")]
        public string Range3Link
        {
            get
            {
                return _range3Link;
            }
            // Boundary between range 3 and range 4; gRange3's end and gRange4's start move
            // together.
            set
            {
                if (_range3Link != value)
                {
                    _range3Link = value;
                    NotifyPropertyChanged("Range3Link");

                    if (T.Toolkit.Wpf.WK.IsDesignMode)
                    {
                        double val = TConvert.ToDouble(value);
                        gRange3.EndValue = val;
                        gRange4.StartValue = val;
                    }
                }
            }
        }
        bool _showRange3 = false;

        [DefaultValue(false)]
        public bool ShowRange3
        {
            get
            {
                return _showRange3;
            }
            set
            {
                if (this.ShowRange3 != value)
                {
                    _showRange3 = value;
                    gRange3.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    NotifyPropertyChanged("ShowRange3");
                }
            }
        }

        [DefaultValue(5d)]
        public double StartWidth3
        {
            get
            {
                return gRange3.StartWidth;
            }
            set
            {
                if (gRange3.StartWidth != value)
                {
                    gRange3.StartWidth = value;
                    NotifyPropertyChanged("StartWidth3");
                }
            }
        }

        [DefaultValue(5d)]
        public double EndWidth3
        {
            get
            {
                return gRange3.EndWidth;
            }
            set
            {
                if (gRange3.EndWidth != value)
                {
                    gRange3.EndWidth = value;
                    NotifyPropertyChanged("EndWidth3");
                }
            }
        }

        [DefaultValue(0d)]
        public double Offset3
        {
            get
            {
                return gRange3.Offset;
            }
            set
            {
                if (gRange3.Offset != value)
                {
                    gRange3.Offset = value;
                    NotifyPropertyChanged("Offset3");
                }
            }
        }

        [DefaultValue(typeof(SolidColorBrush), "#FFE5CE20")]
        public Brush Stroke3
        {
            get
            {
                return gRange3.Stroke;
            }
            set
            {
                if (gRange3.Stroke != value)
                {
                    gRange3.Stroke = value;
                    NotifyPropertyChanged("Stroke3");
                }
            }
        }

        [DefaultValue("")]
        public string Legend3
        {
            get
            {
                return TConvert.ToString(gRange3.Tag);
            }
            set
            {
                if (TConvert.ToString(gRange3.Tag) != value)
                {
                    gRange3.Tag = value;
                    NotifyPropertyChanged("Legend3");
                }
            }
        }

        //deprecated - unused
        public int _roundedCorner3 = 0;

        [DefaultValue(0)]
        public int RoundedCorner3
        {
            get
            {
                return _roundedCorner3;
            }
            set
            {
                if (_roundedCorner3 != value)
                {
                    _roundedCorner3 = value;
                    NotifyPropertyChanged("RoundedCorner3");
                }
            }
        }
        string _range4Link = "80";

        [DefaultValue("80")]
        public string Range4Link
        {
            get
            {
                return _range4Link;
            }
            // Boundary between range 4 and range 5; gRange4's end and gRange5's start move
            // together.
            set
            {
                if (_range4Link != value)
                {
                    _range4Link = value;
                    NotifyPropertyChanged("Range4Link");

                    if (T.Toolkit.Wpf.WK.IsDesignMode)
                    {
                        double val = TConvert.ToDouble(value);
                        gRange4.EndValue = val;
                        gRange5.StartValue = val;
                    }
                }
            }
        }
        bool _showRange4 = false;

        [DefaultValue(false)]
        public bool ShowRange4
        {
            get
            {
                return _showRange4;
            }
            set
            {
                if (this.ShowRange4 != value)
                {
                    _showRange4 = value;
                    gRange4.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    NotifyPropertyChanged("ShowRange4");
                }
            }
        }

        [DefaultValue(5d)]
        public double StartWidth4
        {
            get
            {
                return gRange4.StartWidth;
            }
            set
            {
                if (gRange4.StartWidth != value)
                {
                    gRange4.StartWidth = value;
                    NotifyPropertyChanged("StartWidth4");
                }
            }
        }

        [DefaultValue(5d)]
        public double EndWidth4
        {
            get
            {
                return gRange4.EndWidth;
            }
            set
            {
                if (gRange4.EndWidth != value)
                {
                    gRange4.EndWidth = value;
                    NotifyPropertyChanged("EndWidth4");
                }
            }
        }

        [DefaultValue(0d)]
        public double Offset4
        {
            get
            {
                return gRange4.Offset;
            }
            set
            {
                if (gRange4.Offset != value)
                {
                    gRange4.Offset = value;
                    NotifyPropertyChanged("Offset4");
                }
            }
        }

        [DefaultValue(typeof(SolidColorBrush), "#FFF79C09")]
        public Brush Stroke4
        {
            get
            {
                return gRange4.Stroke;
            }
            set
            {
                if (gRange4.Stroke != value)
                {
                    gRange4.Stroke = value;
                    NotifyPropertyChanged("Stroke4");
                }
            }
        }

        [DefaultValue("")]
        public string Legend4
        {
            get
            {
                return TConvert.ToString(gRange4.Tag);
            }
            set
            {
                if (TConvert.ToString(gRange4.Tag) != value)
                {
                    gRange4.Tag = value;
                    NotifyPropertyChanged("Legend4");
                }
            }
        }

        //deprecated - unused
        public int _roundedCorner4 = 0;

        [DefaultValue(0)]
        public int RoundedCorner4
        {
            get
            {
                return _roundedCorner4;
            }
            set
            {
                if (_roundedCorner4 != value)
                {
                    _roundedCorner4 = value;
                    NotifyPropertyChanged("RoundedCorner4");
                }
            }
        }
        string _range5Link = "100";

        [DefaultValue("100")]
        public string Range5Link
        {
            get
            {
                return _range5Link;
            }
            // The last band has no successor, so only gRange5's end moves. The scale end is not
            // tied to it.
            set
            {
                if (_range5Link != value)
                {
                    _range5Link = value;
                    NotifyPropertyChanged("Range5Link");

                    if (T.Toolkit.Wpf.WK.IsDesignMode)
                    {
                        double val = TConvert.ToDouble(value);
                        gRange5.EndValue = val;
                    }
                }
            }
        }
        bool _showRange5 = false;

        [DefaultValue(false)]
        public bool ShowRange5
        {
            get
            {
                return _showRange5;
            }
            set
            {
                if (this.ShowRange5 != value)
                {
                    _showRange5 = value;
                    gRange5.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    NotifyPropertyChanged("ShowRange5");
                }
            }
        }

        [DefaultValue(5d)]
        public double StartWidth5
        {
            get
            {
                return gRange5.StartWidth;
            }
            set
            {
                if (gRange5.StartWidth != value)
                {
                    gRange5.StartWidth = value;
                    NotifyPropertyChanged("StartWidth5");
                }
            }
        }

        [DefaultValue(5d)]
        public double EndWidth5
        {
            get
            {
                return gRange5.EndWidth;
            }
            set
            {
                if (gRange5.EndWidth != value)
                {
                    gRange5.EndWidth = value;
                    NotifyPropertyChanged("EndWidth5");
                }
            }
        }

        [DefaultValue(0d)]
        public double Offset5
        {
            get
            {
                return gRange5.Offset;
            }
            set
            {
                if (gRange5.Offset != value)
                {
                    gRange5.Offset = value;
                    NotifyPropertyChanged("Offset5");
                }
            }
        }

        [DefaultValue(typeof(SolidColorBrush), "#FF828044")]
        public Brush Stroke5
        {
            get
            {
                return gRange5.Stroke;
            }
            set
            {
                if (gRange5.Stroke != value)
                {
                    gRange5.Stroke = value;
                    NotifyPropertyChanged("Stroke5");
                }
            }
        }

        [DefaultValue("")]
        public string Legend5
        {
            get
            {
                return TConvert.ToString(gRange5.Tag);
            }
            set
            {
                if (TConvert.ToString(gRange5.Tag) != value)
                {
                    gRange5.Tag = value;
                    NotifyPropertyChanged("Legend5");
                }
            }
        }

        //deprecated - unused
        public int _roundedCorner5 = 0;

        [DefaultValue(0)]
        public int RoundedCorner5
        {
            get
            {
                return _roundedCorner5;
            }
            set
            {
                if (_roundedCorner5 != value)
                {
                    _roundedCorner5 = value;
                    NotifyPropertyChanged("RoundedCorner5");
                }
            }
        }

        //UI
        /// <summary>
        /// ShowLabels
        /// </summary>
        [DefaultValue(true)]
        public bool ShowLabels
        {
            get
            {
                return gScale.ShowLabels;
            }
            set
            {
                if (gScale.ShowLabels != value)
                {
                    gScale.ShowLabels = value;
                    NotifyPropertyChanged("ShowLabels");
                }
            }
        }

        /// <summary>
        /// The default 20 matches the rim thickness the constructor gives the scale.
        /// </summary>
        string _rimThicknessLink = "20";

        [DefaultValue("20")]
        public string RimThicknessLink
        {
            get
            {
                return _rimThicknessLink;
            }
            // A parsed negative value is stored and announced but stops before any drawing change.
            // Otherwise the rim and all five bands take the same width; "12" makes each of them
            // 12.
            set
            {
                if (_rimThicknessLink != value)
                {
                    _rimThicknessLink = value;
                    NotifyPropertyChanged("RimThicknessLink");

                    double val = TConvert.ToDouble(value);
                    if (val < 0) return;

                    gScale.RimStrokeThickness = val;
                    gRange1.StrokeThickness = val;
                    gRange2.StrokeThickness = val;
                    gRange3.StrokeThickness = val;
                    gRange4.StrokeThickness = val;
                    gRange5.StrokeThickness = val;
                }
            }
        }
        /// <summary>
        /// Write-only alias that goes through the full RimThicknessLink setter, unlike the
        /// direct-write aliases for the limits.
        /// </summary>
        public string RimThickness
        {
            set
            {
                RimThicknessLink = value;
            }
        }

        [DefaultValue(typeof(SolidColorBrush), "#FF39B2C6")]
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
                    NotifyPropertyChanged("RimStroke");
                }
            }
        }

        /// <summary>
        /// if Show ticks
        /// </summary>
        [DefaultValue(true)]
        public bool ShowTicks
        {
            get
            {
                return gScale.ShowTicks;
            }
            set
            {
                if (gScale.ShowTicks != value)
                {
                    gScale.ShowTicks = value;
                    NotifyPropertyChanged("ShowTicks");
                }
            }
        }

        //deprecated
        public int MinorTicksPerInterval
        {
            set { }
        }
        //deprecated
        public double MinorTickLength
        {
            set { }
        }
        //deprecated
        public Brush MinorTickStroke
        {
            set { }
        }
        //deprecated
        public double MinorTickStrokeThickness
        {
            set { }
        }
        //deprecated
        public double MajorTickLength
        {
            set { }
        }
        //deprecated
        public Brush MajorTickStroke
        {
            set { }
        }
        //deprecated
        public double MajorTickStrokeThickness
        {
            set { }
        }
        public TickShape TickShape
        {
            set { }
        }
        //html5 only
        public TickPosition TickPosition
        {
            set { }
        }
        //deprecated
        public Brush LabelStroke
        {
            set { }
        }
        public NumericScaleType NumericScaleType
        {
            set { }
        }
        public double LabelOffset
        {
            set { }
        }
        public string LabelPostfix
        {
            set { }
        }
        public string LabelPrefix
        {
            set { }
        }
        //html5 only
        public Brush NeedlePointerStroke
        {
            set { }
        }
        //html5 only
        public double NeedlePointerStrokeThickness
        {
            set { }
        }
        //html5 only
        public double PointerThickness
        {
            set { }
        }
        //html5 only
        public System.Windows.Visibility NeedlePointerVisibility
        {
            set { }
        }
        //html5 only
        public NeedlePointerType NeedlePointerType
        {
            set { }
        }
        //html5 only
        public double PointerCapDiameter
        {
            set { }
        }
        //html5 only
        public double NeedleLengthFactor
        {
            set { }
        }
        //html5 only
        public Brush KnobStroke
        {
            set { }
        }
        //html5 only
        public double KnobStrokeThickness
        {
            set { }
        }
        //html5 only
        public Brush KnobFill
        {
            set { }
        }
        //html5 only
        public double KnobRadiusFactor
        {
            set { }
        }
        //html5 only
        public Brush TailFill
        {
            set { }
        }
        //html5 only
        public double TailLengthFactor
        {
            set { }
        }
        //html5 only
        public Brush TailStroke
        {
            set { }
        }
        //html5 only
        public double TailStrokeThickness
        {
            set { }
        }
        //html5 only
        public System.Windows.Visibility RangePointerVisibility
        {
            set { }
        }
        //html5 only
        public RangePointerPosition RangePointerPosition
        {
            set { }
        }
        //html5 only
        public double Offset
        {
            set { }
        }
        //html5 only
        public RangeCap RangePointerCap
        {
            set { }
        }
        //html5 only
        public Brush RangePointerStroke
        {
            set { }
        }
        //html5 only
        public double RangePointerStrokeThickness
        {
            set { }
        }
        //html5 only
        public Symbol SymbolPointerType
        {
            set { }
        }
        //html5 only
        public Visibility SymbolPointerVisibility
        {
            set { }
        }
        //html5 only
        public Brush SymbolPointerStroke
        {
            set { }
        }
        //html5 only
        public double SymbolPointerHeight
        {
            set { }
        }
        //html5 only
        public double SymbolPointerWidth
        {
            set { }
        }

        #endregion HTML5Properties

        public TRangeCircularGauge()
            : base()
        {
            // The grid must exist before UpdateGridContent runs at the end of the constructor.
            mainGrid = new Grid();

            this.MinHeight = this.MinWidth = 40;

            // HeaderLink is still empty at this point, so the header starts blank.
            gHeader = new TextBlock()
            {
                Text = WK.UntokenizeObjectName(TConvert.ToString(this.HeaderLink)),
                FontFamily = new FontFamily("Verdana"),
                FontSize = 12,
                Foreground = WK.GetBrush(WK.eThemeColor.Foreground) as Brush,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            // The main pointer starts as a range pointer at 20. PointerStroke returns the already
            // initialized pointerColor.
            gPointer = new CircularPointer()
            {
                RangePointerStrokeThickness = 10,
                NeedlePointerStrokeThickness = 10,
                RangeCap = RangeCap.None,
                PointerType = PointerType.RangePointer,
                NeedlePointerType = Components.Gauges.NeedlePointerType.Triangle,
                RangePointerStroke = PointerStroke,
                NeedlePointerStroke = PointerStroke,
                Value = 20
            };

            // The needle is added to the scale below and stays there until the PointerType or
            // ShowNeedlePointer setter first applies the needle rule.
            gPointer2 = new CircularPointer()
            {
                RangePointerStrokeThickness = 20,
                NeedlePointerStrokeThickness = 10,
                RangeCap = RangeCap.None,
                PointerType = PointerType.NeedlePointer,
                NeedlePointerType = Components.Gauges.NeedlePointerType.Triangle,
                RangePointerStroke = PointerStroke,
                NeedlePointerStroke = PointerStroke,
                Value = 20
            };

            // Bands start collapsed with a stroke of 2, thinner than the rim's 20, until
            // RimThicknessLink or HandleTagEvent sets them.
            gRange1 = new CircularRange()
            {
                Visibility = Visibility.Collapsed,
                Stroke = new SolidColorBrush(Color.FromArgb(255, 130, 137, 68)),
                StrokeThickness = 2,
                StartValue = 0,
                EndValue = 20
            };

            gRange2 = new CircularRange()
            {
                Visibility = Visibility.Collapsed,
                Stroke = new SolidColorBrush(Color.FromArgb(255, 161, 203, 67)),
                StrokeThickness = 2,
                StartValue = 20,
                EndValue = 40
            };

            gRange3 = new CircularRange()
            {
                Visibility = Visibility.Collapsed,
                Stroke = new SolidColorBrush(Color.FromArgb(255, 229, 206, 32)),
                StrokeThickness = 2,
                StartValue = 40,
                EndValue = 60
            };

            gRange4 = new CircularRange()
            {
                Visibility = Visibility.Collapsed,
                Stroke = new SolidColorBrush(Color.FromArgb(255, 247, 156, 9)),
                StrokeThickness = 2,
                StartValue = 60,
                EndValue = 80
            };

            gRange5 = new CircularRange()
            {
                Visibility = Visibility.Collapsed,
                Stroke = new SolidColorBrush(Color.FromArgb(255, 130, 128, 68)),
                StrokeThickness = 2,
                StartValue = 80,
                EndValue = 100
            };

            // The scale runs 0..100, starting at 135 degrees with a 270-degree sweep. Both
            // pointers, gPointer first, and all five bands are attached here.
            gScale = new CircularScale()
            {
                FontSize = 8,
                StartValue = 0,
                EndValue = 100,
                StartAngle = 135,
                SweepAngle = 270,
                RimStroke = new SolidColorBrush(Color.FromArgb(255, 57, 178, 198)),
                RimStrokeThickness = 20,
                RangePointerPosition = RangePointerPosition.Custom,
                ShowLabels = true,
                LabelStroke = WK.GetBrush(WK.eThemeColor.Foreground) as Brush,
                ShowTicks = true,
                MinorTicksPerInterval = 1,
                Pointers = { gPointer, gPointer2 },
                Ranges = { gRange1, gRange2, gRange3, gRange4, gRange5 }
            };

            // The default 11 ticks on 0..100 give 100/10 = 10 as the spacing.
            majorTicksQuantity = 11;
            double interval = (gScale.EndValue - gScale.StartValue) / (majorTicksQuantity - 1);

            gScale.Interval = RoundDown(interval, 3);

            // The gauge is built after the scale so it can take it as both its only scale and its
            // MainScale.
            gauge = new SfCircularGauge
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Scales = { gScale },
                MainScale = gScale
            };

            Gauge.LabelsQuantity = TConvert.ToInt(majorTicksQuantity);

            // Runs only once gauge and gHeader exist, because it adds both to the grid.
            UpdateGridContent();

            // Written to the field rather than the property, so no notification is raised and the
            // pointers stay at 20 until a value arrives.
            _linkedValue = "#Value:" + WK.TokenizeObjectName("Client.SimulationDouble");
        }

        /// <summary>
        /// Guards EndInit so its handlers are attached at most once.
        /// </summary>
        bool endInitAlreadyRun = false;
        /// <summary>
        /// Calls WK.EndInit on the first run. Load, resize and theme handlers are attached only
        /// outside design mode, and Dispose removes the theme handler.
        /// </summary>
        public void EndInit()
        {
            if (endInitAlreadyRun) return;
            endInitAlreadyRun = true;

            WK.EndInit(this);

            if (WK.IsDesignMode)
                return;

            gauge.Loaded += Gauge_Loaded;
            this.SizeChanged += UserControl_SizeChanged;

            WK.RuntimeThemeChanged += WK_RuntimeThemeChanged;
        }

        /// <summary>
        /// A runtime theme change reapplies the theme brushes through UpdateColors.
        /// </summary>
        private void WK_RuntimeThemeChanged(object sender, EventArgs e)
        {
            UpdateColors();
        }

        /// <summary>
        /// On load the gauge takes the control's Background and both label counters restart. Height
        /// and Width are the values set on the control, not its rendered size.
        /// </summary>
        void Gauge_Loaded(object sender, RoutedEventArgs e)
        {
            labelsCreated = 0;

            gauge.Background = this.Background;
            gauge.LabelsCreated = 0;

            gauge.GaugeHeight = Height;
            gauge.GaugeWidth = Width;
        }

        /// <summary>
        /// Sizes the gauge to the control's new rendered size, passes the set Height and Width as
        /// Gauge_Loaded does, and then asks the gauge to recompute its axis radius.
        /// </summary>
        void UserControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            gauge.Width = e.NewSize.Width;
            gauge.Height = e.NewSize.Height;

            gauge.GaugeHeight = Height;
            gauge.GaugeWidth = Width;

            gauge.UpdateAxesRadius();
        }

        #region IHTML5ControlDependencies

        /// <summary>
        /// Script dependency for the HTML5 rendering, returned as a new array on each read.
        /// </summary>
        public string[] ControlDataJS
        {
            get
            {
                return new string[]{
                    @"Libraries/ej2/dist/ej2.min.js"
                };
            }
        }
        /// <summary>
        /// Stylesheets for the HTML5 rendering: one relative path and one absolute web address.
        /// </summary>
        public string[] ControlDataCSS
        {
            get
            {
                return new string[]{
                    "Libraries/ej2-popups/styles/material.css",
                    "https://fonts.googleapis.com/css?family=Roboto:400,500"

                };
            }
        }

        #endregion IHTML5ControlDependencies

        /// <summary>
        /// Loads the toolbox image from a WPF pack URI resource.
        /// </summary>
        public static byte[] GetImage()
        {
            return WK.GetImageFromUri("pack://application:,,,/T.Portable.Controls.TRangeCircularGauge;component/TRangeCircularGauge.png");
        }

        /// <summary>
        /// No configuration control is provided; callers receive null.
        /// </summary>
        public IControlConfig GetConfigControl()
        {
            return null;
        }

        #region UpdateColors

        /// <summary>
        /// Reapplies the theme foreground to the header, the labels and gPointer's needle stroke,
        /// overriding HeaderForeground and PointerStroke for those parts. The scale then refreshes
        /// its own colours. StartRuntime and the runtime theme handler both call it.
        /// </summary>
        public void UpdateColors()
        {
            if (gauge == null)
                return;

            Brush foreground = WK.GetBrush(WK.eThemeColor.Foreground) as Brush;

            gHeader.Foreground = foreground;
            gScale.LabelStroke = foreground;
            gPointer.NeedlePointerStroke = foreground;

            gScale.UpdateColors();

        }
        #endregion UpdateColors
    }
}
