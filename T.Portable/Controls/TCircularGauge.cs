/*
 * Shows a numeric value as a circular gauge with a header text, laid out in a two-row grid whose
 * row order follows HeaderAlignment. Most settings are strings. A plain number is applied to the
 * scale or pointers at once by the setter. A text with "@" or braces is an expression and waits
 * for runtime. StartRuntime parses each such string into an ObjectReference and registers
 * HandleTagEvent, which re-reads them all, normalizes the range, derives the tick interval and
 * clamps the pointer. The design, label, token, clipboard and save hooks all walk the same eight
 * link strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using T.Library;
using T.Portable.Components.Gauges;
using T.Toolkit;
using T.Toolkit.Wpf;

namespace T.Portable.Controls
{
    /// <summary>
    /// The whole visual tree is built in the constructor, so the readonly parts exist before any
    /// property setter runs. EndInit attaches the load, size and theme handlers. StartRuntime binds
    /// the link expressions. Without StartRuntime, only values that are plain numbers show on the
    /// gauge.
    /// </summary>
    public class TCircularGauge : UserControl, IPortableControl, IDisposable, INotifyPropertyChanged, IHTML5ControlDependencies, IWKUpdateColors
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so most setters call this with no
        /// argument. The PointerType setter passes "CanSecondPointer" explicitly to refresh that
        /// derived property as well.
        /// </summary>
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Header text. In design it shows the untokenized HeaderLink, and at runtime
        /// HandleTagEvent replaces it with headerRun's value.
        /// </summary>
        readonly TextBlock gHeader;
        /// <summary>
        /// Hosts gScale as its only scale and as MainScale. Range, ticks and pointers are all set
        /// through gScale rather than on the gauge itself.
        /// </summary>
        readonly SfCircularGauge gauge;
        readonly CircularScale gScale;
        /// <summary>
        /// Main pointer, added first to gScale.Pointers. Only gPointer2 is ever removed or
        /// re-added, so in the shown code Pointers[0] is this pointer.
        /// </summary>
        readonly CircularPointer gPointer;
        /// <summary>
        /// Needle pointer that mirrors gPointer's value, thickness and brush. Once PointerType or
        /// ShowNeedlePointer has changed, it stays in gScale.Pointers only while the type is not
        /// RangePointer and the needle flag is on.
        /// </summary>
        readonly CircularPointer gPointer2;
        /// <summary>
        /// Reset to 0 together with gauge.LabelsCreated whenever the range or tick count changes,
        /// and whenever the gauge loads.
        /// </summary>
        int labelsCreated = 0;
        /// <summary>
        /// Major tick count used to derive gScale.Interval as span / (count - 1). The setters keep
        /// it at 2 or more, so the divisor is never zero. For example, 0 to 100 with 11 ticks gives
        /// an interval of 10.
        /// </summary>
        double majorTicksQuantity = 11;

        /// <summary>
        /// Root content of the control, rebuilt by UpdateGridContent.
        /// </summary>
        Grid mainGrid;

        [DefaultValue("")]
        [XmlIgnore]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SampleValue
        {
            get { return _sampleValue; }
            set
            {
                if (_sampleValue != value)
                {
                    _sampleValue = value;
                    UpdateDesignUI();
                }
            }
        }

        string _sampleValue = "";
        /// <summary>
        /// Runtime binding for HeaderLink, created by StartRuntime and released by Dispose. The
        /// other public Run fields follow the same pattern for their links.
        /// </summary>
        public ObjectReference headerRun;

        /// <summary>
        /// Exposes the inner parts for direct styling. Changes made through these bypass the link
        /// properties and their notifications.
        /// </summary>
        public SfCircularGauge Gauge
        {
            get { return gauge; }
        }

        public CircularScale Scale
        {
            get { return gScale; }
        }

        public CircularPointer Pointer
        {
            get { return gPointer; }
        }

        string _headerLink = "";
        [DefaultValue("")]
        public string HeaderLink
        {
            get { return _headerLink; }
            set
            {
                if (_headerLink != value)
                {
                    _headerLink = value;
                    NotifyPropertyChanged();

                    var label = WK.UntokenizeObjectName(value);

                    if (gHeader != null)
                    {
                        gHeader.Text = label;
                    }
                }
            }
        }


        /// <summary>
        /// Write-only alias that forwards to HeaderLink. FontSizeTitle, Value, PointerThickness,
        /// PointerColor, FontSizeLabel, MajorTicksQuantity, MinorTicksPerInterval, RimThickness,
        /// RimBackground and Pointer_Type forward the same way, so the main setter's checks and
        /// notifications still run.
        /// </summary>
        public string GaugeTitle
        {
            set
            {
                HeaderLink = value;
            }
        }

        /// <summary>
        /// Treats a header containing "@" or "{" as an expression. Unlike IsStaticValue, a lone "{"
        /// is enough here, so "a{b" counts as dynamic.
        /// </summary>
        public bool HasDynamicHeader
        {
            get
            {
                return _headerLink.Contains("@") || _headerLink.Contains("{");
            }
        }

        /// <summary>
        /// True only for non-blank text with no "@" or "{". Only such headers are passed to the
        /// string hooks and saved as localizable strings.
        /// </summary>
        public bool HasStaticHeader
        {
            get
            {
                return !HasDynamicHeader && !string.IsNullOrWhiteSpace(_headerLink);
            }
        }

        [DefaultValue(14)]
        public double HeaderFontSize
        {
            get { return gHeader.FontSize; }
            set
            {
                if (gHeader.FontSize != value)
                {
                    gHeader.FontSize = value;
                    NotifyPropertyChanged("HeaderFontSize");
                }
            }
        }


        public double FontSizeTitle
        {
            set
            {
                HeaderFontSize = value;
            }
        }

        /// <summary>
        /// Fixed list of 21 sizes offered for choosing the header size. A new array is returned on
        /// each read.
        /// </summary>
        public double[] HeaderFontSizes
        {
            get
            {
                return new double[] { 6, 7, 8, 9, 10, 11, 12, 13, 14, 16, 18, 20, 22, 24, 32, 36, 48, 64, 72, 108, 144 };
            }
        }


        /// <summary>
        /// Every value of the header alignment enum, in declaration order, for choosing
        /// HeaderAlignment.
        /// </summary>
        public TK.eTkHeaderAlignment[] HeaderAlignments
        {
            get { return (TK.eTkHeaderAlignment[])System.Enum.GetValues(typeof(TK.eTkHeaderAlignment)); }
        }

        TK.eTkHeaderAlignment _headerAlignment = TK.eTkHeaderAlignment.Bottom;
        /// <summary>
        /// Changing the alignment rebuilds the grid, because the header's row and horizontal
        /// alignment both depend on it.
        /// </summary>
        public TK.eTkHeaderAlignment HeaderAlignment
        {
            get { return _headerAlignment; }
            set
            {
                if (_headerAlignment != value)
                {
                    _headerAlignment = value;
                    NotifyPropertyChanged();
                    UpdateGridContent();
                }
            }
        }


        bool _localize;
        [DefaultValue(false)]
        public bool Localize
        {
            get { return _localize; }
            set
            {
                if (_localize != value)
                {
                    _localize = value;
                    NotifyPropertyChanged();
                }
            }
        }



        string _linkedValue = "";
        public ObjectReference linkedValueRun;
        [DefaultValue("")]
        public string LinkedValue
        {
            get { return _linkedValue; }
            set
            {
                if (_linkedValue != value)
                {
                    _linkedValue = value;
                    NotifyPropertyChanged();

                    if (IsStaticValue(value))
                    {
                        var val = TConvert.ToDouble(value);
                        gPointer.Value = val;

                        if (gPointer2 != null)
                        {
                            gPointer2.Value = val;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Write-only alias for LinkedValue.
        /// </summary>
        public string Value
        {
            set
            {
                LinkedValue = value;
            }
        }

        string _minValueLink = "0";
        public ObjectReference minValueRun;
        [DefaultValue("0")]
        public string MinValueLink
        {
            get { return _minValueLink; }
            set
            {
                if (_minValueLink != value)
                {
                    _minValueLink = value;
                    NotifyPropertyChanged();

                    if (IsStaticValue(value))
                    {
                        var minValue = TConvert.ToDouble(value);

                        gScale.StartValue = minValue;


                        double interval = (gScale.EndValue - gScale.StartValue) / (majorTicksQuantity - 1);
                        gScale.Interval = RoundDown(interval, 3);
                    }

                    labelsCreated = 0;
                    gauge.LabelsCreated = 0;
                }
            }
        }


        /// <summary>
        /// Unlike MinValueLink, this writes only the backing field. There is no notification, no
        /// scale change and no interval update; the text takes effect when StartRuntime parses
        /// MinValueLink. RangeStartLink below behaves the same way.
        /// </summary>
        public string StartValue
        {
            set
            {
                _minValueLink = value;
            }
        }

        public string RangeStartLink
        {
            set
            {
                _minValueLink = value;
            }
        }

        string _maxValueLink = "100";
        public ObjectReference maxValueRun;
        [DefaultValue("100")]
        public string MaxValueLink
        {
            get { return _maxValueLink; }
            set
            {
                if (_maxValueLink != value)
                {
                    _maxValueLink = value;
                    NotifyPropertyChanged();

                    if (IsStaticValue(value))
                    {
                        var maxValue = TConvert.ToDouble(value);

                        if (maxValue != 0)
                        {
                            gScale.EndValue = maxValue;

                            var midValue = (TConvert.ToDouble(MinValueLink) + TConvert.ToDouble(MaxValueLink)) * 0.5;
                            gPointer.Value = midValue;
                            if (gPointer2 != null)
                            {
                                gPointer2.Value = midValue;
                            }
                        }


                        double interval = (gScale.EndValue - gScale.StartValue) / (majorTicksQuantity - 1);
                        gScale.Interval = RoundDown(interval, 3);
                    }


                    labelsCreated = 0;
                    gauge.LabelsCreated = 0;
                }
            }
        }


        /// <summary>
        /// Like StartValue, this stores the text only and leaves the scale as it is. RangeEndLink
        /// below does the same.
        /// </summary>
        public string EndValue
        {
            set
            {
                _maxValueLink = value;
            }
        }

        public string RangeEndLink
        {
            set
            {
                _maxValueLink = value;
            }
        }


        [DefaultValue(PointerType.RangePointer)]
        public PointerType PointerType
        {
            get
            {
                if (gPointer == null)
                {
                    return PointerType.RangePointer;
                }
                return gPointer.PointerType;
            }
            set
            {
                if (gPointer == null)
                {
                    return;
                }

                if (gPointer.PointerType != value)
                {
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

                    NotifyPropertyChanged();
                    // CanSecondPointer is derived from PointerType, so its bindings are told
                    // separately.
                    NotifyPropertyChanged("CanSecondPointer");
                }
            }
        }

        /// <summary>
        /// The integer is converted to the enum by TConvert.To before it passes through the
        /// PointerType setter.
        /// </summary>
        public int Pointer_Type
        {
            set
            {
                this.PointerType = TConvert.To<PointerType>(value);
            }
        }

        /// <summary>
        /// True for every pointer type except RangePointer, matching the cases in which the needle
        /// may be kept.
        /// </summary>
        public bool CanSecondPointer
        {
            get
            {
                return PointerType != PointerType.RangePointer;
            }
        }

        bool _showNeedlePointer = true;
        [DefaultValue(true)]
        public bool ShowNeedlePointer
        {
            get { return _showNeedlePointer; }
            set
            {
                if (_showNeedlePointer != value)
                {
                    _showNeedlePointer = value;

                    if (PointerType == PointerType.RangePointer || !_showNeedlePointer)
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

                    NotifyPropertyChanged();
                }
            }
        }


        string _pointerThicknessLink = "10";
        public ObjectReference pointerThicknessRun;
        [DefaultValue("10")]
        public string PointerThicknessLink
        {
            get { return _pointerThicknessLink; }
            set
            {
                if (_pointerThicknessLink != value)
                {
                    _pointerThicknessLink = value;
                    NotifyPropertyChanged();

                    var val = TConvert.ToDouble(value);
                    if (val < 0)
                    {
                        return;
                    }

                    gPointer.RangePointerStrokeThickness = val;
                    gPointer.NeedlePointerStrokeThickness = val;

                    if (gPointer2 != null)
                    {
                        gPointer2.RangePointerStrokeThickness = val;
                        gPointer2.NeedlePointerStrokeThickness = val;
                    }
                }
            }
        }

        public string PointerThickness
        {
            set
            {
                PointerThicknessLink = value;
            }
        }




        /// <summary>
        /// Default brush, ARGB 255, 0, 0, 144, which is the same colour as the #FF000090 given in
        /// the DefaultValue attribute.
        /// </summary>
        Brush pointerColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 144));

        [DefaultValue(typeof(SolidColorBrush), "#FF000090")]
        public Brush PointerStroke
        {
            get { return pointerColor; }
            set
            {
                if (pointerColor != value)
                {
                    pointerColor = value;

                    gPointer.RangePointerStroke = value;
                    gPointer.SymbolPointerStroke = value;
                    gPointer.KnobStroke = value;
                    gPointer.KnobFill = value;
                    gPointer.NeedlePointerStroke = value;

                    if (gPointer2 != null)
                    {
                        gPointer2.RangePointerStroke = value;
                        gPointer2.SymbolPointerStroke = value;
                        gPointer2.KnobStroke = value;
                        gPointer2.KnobFill = value;
                        gPointer2.NeedlePointerStroke = value;
                    }

                    NotifyPropertyChanged();
                }
            }
        }


        public Brush PointerColor
        {
            set
            {
                PointerStroke = value;
            }
        }

        [DefaultValue(true)]
        public bool ShowLabels
        {
            get { return gScale.ShowLabels; }
            set
            {
                if (gScale.ShowLabels != value)
                {
                    gScale.ShowLabels = value;
                    NotifyPropertyChanged();
                }
            }
        }

        [DefaultValue(12)]
        public double ScaleFontSize
        {
            get { return gScale.FontSize; }
            set
            {
                if (gScale.FontSize != value)
                {
                    gScale.FontSize = value;
                    NotifyPropertyChanged();
                }
            }
        }


        public double FontSizeLabel
        {
            set
            {
                ScaleFontSize = value;
            }
        }

        [DefaultValue(true)]
        public bool ShowTicks
        {
            get { return gScale.ShowTicks; }
            set
            {
                if (gScale.ShowTicks != value)
                {
                    gScale.ShowTicks = value;
                    NotifyPropertyChanged();
                }
            }
        }


        string _majorTicksQuantityLink = "11";
        public ObjectReference majorTicksQuantityRun;
        [DefaultValue("11")]
        public string MajorTicksQuantityLink
        {
            get { return _majorTicksQuantityLink; }
            set
            {
                if (_majorTicksQuantityLink != value)
                {
                    _majorTicksQuantityLink = value;
                    NotifyPropertyChanged();


                    if (gScale != null)
                    {
                        double startValue = gScale.StartValue;
                        double endValue = gScale.EndValue;

                        double quantity = TConvert.ToDouble(value);
                        if (quantity <= 2)
                        {
                            quantity = 2;
                        }

                        majorTicksQuantity = quantity;

                        double interval = (endValue - startValue) / (quantity - 1);
                        gScale.Interval = RoundDown(interval, 3);
                    }
                }

                // These resets and LabelsQuantity run even when the text is unchanged, because
                // they sit outside the change check. LabelsQuantity takes majorTicksQuantity
                // converted by TConvert.ToInt.
                labelsCreated = 0;
                Gauge.LabelsCreated = 0;

                Gauge.LabelsQuantity = TConvert.ToInt(majorTicksQuantity);
            }
        }

        public string MajorTicksQuantity
        {
            set
            {
                MajorTicksQuantityLink = value;
            }
        }


        string _minorTicksPerIntervalLink = "1";
        public ObjectReference minorTicksPerIntervalRun;
        [DefaultValue("1")]
        public string MinorTicksPerIntervalLink
        {
            get { return _minorTicksPerIntervalLink; }
            set
            {
                if (_minorTicksPerIntervalLink != value)
                {
                    _minorTicksPerIntervalLink = value;
                    NotifyPropertyChanged();

                    if (gScale != null)
                    {
                        gScale.MinorTicksPerInterval = TConvert.ToInt(value);
                    }
                }
            }
        }


        public string MinorTicksPerInterval
        {
            set
            {
                MinorTicksPerIntervalLink = value;
            }
        }


        string _rimThicknessLink = "20";
        public ObjectReference rimThicknessRun;
        [DefaultValue("20")]
        public string RimThicknessLink
        {
            get { return _rimThicknessLink; }
            set
            {
                if (_rimThicknessLink != value)
                {
                    _rimThicknessLink = value;
                    NotifyPropertyChanged();

                    var val = TConvert.ToDouble(value);
                    if (val < 0)
                    {
                        return;
                    }

                    gScale.RimStrokeThickness = val;
                }
            }
        }

        public string RimThickness
        {
            set
            {
                RimThicknessLink = value;
            }
        }


        [DefaultValue(typeof(SolidColorBrush), "#FFC1C1C1")]
        public Brush RimStroke
        {
            get
            {
                if (gScale == null)
                {
                    return new SolidColorBrush(Color.FromArgb(255, 193, 193, 193));

                }
                return gScale.RimStroke;
            }
            set
            {
                if (gScale.RimStroke != value)
                {
                    gScale.RimStroke = value;
                    NotifyPropertyChanged();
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


        /// <summary>
        /// Builds the parts in dependency order: header, the two pointers, the scale holding them,
        /// then the gauge holding the scale. Link properties read here return their field defaults,
        /// so the pointer thickness starts at 10 and the rim thickness at 20.
        /// </summary>
        public TCircularGauge()
        {
            mainGrid = new Grid();
            MinHeight = MinWidth = 40;


            gHeader = new TextBlock();
            gHeader.Text = WK.UntokenizeObjectName(TConvert.ToString(HeaderLink));
            gHeader.FontFamily = new FontFamily("Verdana");
            gHeader.FontSize = 12;
            gHeader.Foreground = WK.GetBrush(WK.eThemeColor.ControlForegroundColor) as Brush;
            gHeader.VerticalAlignment = VerticalAlignment.Center;
            gHeader.HorizontalAlignment = HorizontalAlignment.Center;

            gPointer = new CircularPointer();
            gPointer.RangePointerStrokeThickness = TConvert.ToDouble(PointerThicknessLink ?? "20");
            gPointer.RangeCap = RangeCap.None;
            gPointer.RangePointerStroke = PointerStroke;
            gPointer.PointerType = PointerType;
            gPointer.NeedlePointerType = NeedlePointerType.Triangle;
            gPointer.NeedlePointerStroke = PointerStroke;
            gPointer.Value = 20;


            gPointer2 = new CircularPointer();
            gPointer2.RangePointerStrokeThickness = TConvert.ToDouble(PointerThicknessLink ?? "20");
            gPointer2.RangeCap = RangeCap.None;
            gPointer2.RangePointerStroke = PointerStroke;
            gPointer2.PointerType = PointerType.NeedlePointer;
            gPointer2.NeedlePointerType = NeedlePointerType.Triangle;
            gPointer2.NeedlePointerStroke = PointerStroke;
            gPointer2.Value = 20;

            gScale = new CircularScale();
            gScale.FontSize = 8;
            gScale.StartValue = 0;
            gScale.EndValue = 100;
            gScale.StartAngle = 135;
            gScale.SweepAngle = 270;
            gScale.RimStroke = RimStroke;
            gScale.RimStrokeThickness = TConvert.ToDouble(RimThicknessLink ?? "20");
            gScale.RangePointerPosition = RangePointerPosition.Custom;
            gScale.ShowLabels = true;
            gScale.LabelStroke = WK.GetBrush(WK.eThemeColor.ControlForegroundColor) as Brush;
            gScale.ShowTicks = true;
            gScale.MinorTicksPerInterval = 1;
            // Both pointers start in the scale whatever PointerType is. The keep-or-remove rule
            // applies only when PointerType or ShowNeedlePointer changes.
            gScale.Pointers.Add(gPointer);
            gScale.Pointers.Add(gPointer2);

            gauge = new SfCircularGauge();
            gauge.VerticalAlignment = VerticalAlignment.Stretch;
            gauge.HorizontalAlignment = HorizontalAlignment.Stretch;
            gauge.Scales.Add(gScale);
            gauge.MainScale = gScale;


            // Uses the same interval derivation as the setters: (100 - 0) / (11 - 1) = 10.
            majorTicksQuantity = 11;

            double interval = (gScale.EndValue - gScale.StartValue) / (majorTicksQuantity - 1);
            gScale.Interval = RoundDown(interval, 3);

            Gauge.LabelsQuantity = TConvert.ToInt(majorTicksQuantity);

            // Builds the grid once, so Content is set before any alignment change.
            UpdateGridContent();

            // Assigns the field directly, bypassing the LinkedValue setter, so the pointers stay
            // at 20 until runtime binds this expression.
            _linkedValue = "#Value:" + WK.TokenizeObjectName("Client.SimulationDouble");
        }

        /// <summary>
        /// Set on the first EndInit, so the runtime handlers are attached only once.
        /// </summary>
        bool endInitAlreadyRun;

        /// <summary>
        /// WK.EndInit runs even in design mode. The load, size and theme handlers are attached only
        /// outside design mode.
        /// </summary>
        public void EndInit()
        {
            if (endInitAlreadyRun)
            {
                return;
            }

            endInitAlreadyRun = true;
            WK.EndInit(this);

            if (WK.IsDesignMode)
            {
                return;
            }

            gauge.Loaded += Gauge_Loaded;
            SizeChanged += UserControl_SizeChanged;
            WK.RuntimeThemeChanged += WK_RuntimeThemeChanged;
        }

        /// <summary>
        /// Theme changes at runtime reapply the foreground brushes through UpdateColors.
        /// </summary>
        private void WK_RuntimeThemeChanged(object sender, EventArgs e)
        {
            UpdateColors();
        }

        /// <summary>
        /// Truncates toward zero at the given number of decimals. For example, 16.6667 with 3
        /// becomes 16666.7, truncated to 16666, then 16.666; -1.2345 becomes -1.234.
        /// </summary>
        public double RoundDown(double value, double digits)
        {
            double power = Math.Pow(10, digits);
            return Math.Truncate(value * power) / power;
        }

        /// <summary>
        /// Writes the sample into whichever of the first two pointers are present, so it works
        /// whether or not the needle has been removed.
        /// </summary>
        public void UpdateDesignUI()
        {
            if (gScale.Pointers == null)
            {
                return;
            }

            if (gScale.Pointers.Count > 0)
            {
                gScale.Pointers[0].Value = TConvert.ToDouble(_sampleValue);
            }

            if (gScale.Pointers.Count > 1)
            {
                gScale.Pointers[1].Value = TConvert.ToDouble(_sampleValue);
            }
        }

        /// <summary>
        /// On each load, resets the label counters and copies this control's Background to the
        /// gauge. It also passes the control's Height and Width properties as the gauge size.
        /// </summary>
        void Gauge_Loaded(object sender, RoutedEventArgs e)
        {
            labelsCreated = 0;
            gauge.Background = Background;

            Gauge.LabelsCreated = 0;
            gauge.GaugeHeight = Height;
            gauge.GaugeWidth = Width;
        }

        /// <summary>
        /// Sets the gauge's layout size from the new actual size, but sets GaugeHeight and
        /// GaugeWidth from the Height and Width properties. It then asks the gauge to recompute its
        /// axis radius.
        /// </summary>
        void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            gauge.Width = e.NewSize.Width;
            gauge.Height = e.NewSize.Height;

            gauge.GaugeHeight = Height;
            gauge.GaugeWidth = Width;

            gauge.UpdateAxesRadius();
        }

        /// <summary>
        /// Script files the HTML5 rendering of this control depends on, given as relative library
        /// paths.
        /// </summary>
        public string[] ControlDataJS
        {
            get
            {
                return new string[]
                {
                    "Libraries/ej2-base/dist/global/ej2-base.min.js",
                    "Libraries/ej2-circulargauge/dist/global/ej2-circulargauge.min.js"
                };
            }
        }

        /// <summary>
        /// Stylesheets for the same rendering. The second entry is an absolute web address rather
        /// than a library path.
        /// </summary>
        public string[] ControlDataCSS
        {
            get
            {
                return new string[]
                {
                    "Libraries/ej2-popups/styles/material.css",
                    "https://fonts.googleapis.com/css?family=Roboto:400,500"
                };
            }
        }

        /// <summary>
        /// Returns the control's icon bytes, loaded through WK from a pack resource.
        /// </summary>
        public static byte[] GetImage()
        {
            return WK.GetImageFromUri("pack://application:,,,/T.Portable.Controls.TCircularGauge;component/TCircularGauge.png");
        }

        /// <summary>
        /// No configuration control is supplied.
        /// </summary>
        public IControlConfig GetConfigControl()
        {
            return null;
        }

        /// <summary>
        /// Reapplies the theme foreground to the header and the scale labels, then lets the scale
        /// refresh its own colours. It is called at runtime start and on each theme change.
        /// </summary>
        public void UpdateColors()
        {
            if (gauge == null)
            {
                return;
            }

            var foregroundColor = WK.GetBrush(WK.eThemeColor.ControlForegroundColor) as Brush;

            gHeader.Foreground = foregroundColor;
            gScale.LabelStroke = foregroundColor;

            gScale.UpdateColors();
        }

        /// <summary>
        /// Binds each link string to an ObjectReference. The header goes through ParseString after
        /// being untokenized and having surrounding quotes stripped; the rest go through
        /// ParseExpression. Only the min, max and value links are trimmed first. While
        /// WK.IsUpdatingReport is set, the references are created but no change events are
        /// registered.
        /// </summary>
        public void StartRuntime()
        {
            UpdateColors();

            headerRun = ObjectReference.ParseString(WK.UntokenizeObjectName(HeaderLink).Trim('"'));
            if (!WK.IsUpdatingReport && headerRun != null)
            {
                headerRun.RegisterEvent(HandleTagEvent);
            }


            linkedValueRun = ObjectReference.ParseExpression(LinkedValue.Trim(), null);
            if (!WK.IsUpdatingReport && linkedValueRun != null)
            {
                linkedValueRun.RegisterEvent(HandleTagEvent);
            }

            minValueRun = ObjectReference.ParseExpression(MinValueLink.Trim(), null);
            if (!WK.IsUpdatingReport && minValueRun != null)
            {
                minValueRun.RegisterEvent(HandleTagEvent);
            }

            maxValueRun = ObjectReference.ParseExpression(MaxValueLink.Trim(), null);
            if (!WK.IsUpdatingReport && maxValueRun != null)
            {
                maxValueRun.RegisterEvent(HandleTagEvent);
            }

            rimThicknessRun = ObjectReference.ParseExpression(RimThicknessLink, null);
            if (!WK.IsUpdatingReport && rimThicknessRun != null)
            {
                rimThicknessRun.RegisterEvent(HandleTagEvent);
            }

            pointerThicknessRun = ObjectReference.ParseExpression(PointerThicknessLink, null);
            if (!WK.IsUpdatingReport && pointerThicknessRun != null)
            {
                pointerThicknessRun.RegisterEvent(HandleTagEvent);
            }

            majorTicksQuantityRun = ObjectReference.ParseExpression(MajorTicksQuantityLink, null);
            if (!WK.IsUpdatingReport && majorTicksQuantityRun != null)
            {
                majorTicksQuantityRun.RegisterEvent(HandleTagEvent);
            }

            minorTicksPerIntervalRun = ObjectReference.ParseExpression(MinorTicksPerIntervalLink, null);
            if (!WK.IsUpdatingReport && minorTicksPerIntervalRun != null)
            {
                minorTicksPerIntervalRun.RegisterEvent(HandleTagEvent);
            }

            ObjectReference.AddEventToExecute(HandleTagEvent);
        }

        /// <summary>
        /// Releases the runtime references and the theme handler. The other handlers attached in
        /// EndInit are not detached here.
        /// </summary>
        public void Dispose()
        {
            WK.RuntimeThemeChanged -= WK_RuntimeThemeChanged;
            // Each reference is passed by ref, so WK.Dispose can replace the field it releases.
            WK.Dispose(ref headerRun);
            WK.Dispose(ref minValueRun);
            WK.Dispose(ref maxValueRun);
            WK.Dispose(ref linkedValueRun);
            WK.Dispose(ref rimThicknessRun);
            WK.Dispose(ref pointerThicknessRun);
            WK.Dispose(ref majorTicksQuantityRun);
            WK.Dispose(ref minorTicksPerIntervalRun);
        }

        /// <summary>
        /// Re-reads each bound reference and reapplies it in a fixed order. The range comes first,
        /// because the tick interval and the pointer clamp both depend on the final range. An
        /// exception is logged and ends that pass, leaving earlier updates in place.
        /// </summary>
        public async System.Threading.Tasks.Task HandleTagEvent()
        {
            try
            {
                if (headerRun != null && gHeader != null && gauge != null)
                {
                    gHeader.Text = TK.To<string>(await headerRun.GetValueAsync());
                }

                if (gScale == null)
                {
                    return;
                }

                if (minValueRun != null)
                {
                    gScale.StartValue = TK.To<double>(await minValueRun.GetValueAsync());
                }

                if (maxValueRun != null)
                {
                    gScale.EndValue = TK.To<double>(await maxValueRun.GetValueAsync());
                }


                // Reversed bounds are swapped: a start of 80 and an end of 20 become 20 and 80.
                if (gScale.StartValue > gScale.EndValue)
                {
                    var temp = gScale.StartValue;
                    gScale.StartValue = gScale.EndValue;
                    gScale.EndValue = temp;
                }

                // An empty range is widened by 1, so 50 to 50 becomes 50 to 51. For ordinary
                // numbers, the span used for the interval below is therefore positive.
                if (gScale.StartValue == gScale.EndValue)
                {
                    gScale.EndValue = gScale.StartValue + 1;
                }

                if (majorTicksQuantityRun != null)
                {
                    var quantity = TK.To<double>(await majorTicksQuantityRun.GetValueAsync());
                    // Counts of 15 or more fall back to 10, and counts of 2 or less rise to 2: 20
                    // gives 10, 1 gives 2 and 12 stays 12. With a range of 0 to 60 and 4 ticks,
                    // the interval is 60 / 3 = 20.
                    quantity = quantity >= 15 ? 10 : quantity;

                    if (quantity <= 2)
                    {
                        quantity = 2;
                    }

                    majorTicksQuantity = quantity;

                    Gauge.LabelsQuantity = TConvert.ToInt(majorTicksQuantity);
                    double interval = (gScale.EndValue - gScale.StartValue) / (quantity - 1);
                    gScale.Interval = RoundDown(interval, 3);
                }

                if (minorTicksPerIntervalRun != null)
                {
                    // The value is written to the scale before the check, and anything above 10 is
                    // then reduced to 10.
                    gScale.MinorTicksPerInterval = TK.To<int>(await minorTicksPerIntervalRun.GetValueAsync());
                    if (gScale.MinorTicksPerInterval > 10)
                    {
                        gScale.MinorTicksPerInterval = 10;
                    }
                }

                if (rimThicknessRun != null)
                {
                    // No negative check applies on this path, unlike in the RimThicknessLink
                    // setter.
                    gScale.RimStrokeThickness = TK.To<double>(await rimThicknessRun.GetValueAsync());
                }

                if (gScale.Pointers != null && gScale.Pointers.Count > 0)
                {
                    // Pointers[0] is the main pointer. Its value comes from the bound expression,
                    // or stays at its last value when no value link is bound. Either way it is
                    // then clamped to the range: 130 on a 0 to 100 scale shows as 100.
                    if (linkedValueRun != null)
                    {
                        gScale.Pointers[0].Value = TK.To<double>(await linkedValueRun.GetValueAsync());
                    }


                    if (gScale.Pointers[0].Value < gScale.StartValue)
                    {
                        gScale.Pointers[0].Value = gScale.StartValue;
                    }

                    if (gScale.Pointers[0].Value > gScale.EndValue)
                    {
                        gScale.Pointers[0].Value = gScale.EndValue;
                    }

                    // The thickness reference is read separately for each assignment, four reads
                    // in all when the needle is present.
                    if (pointerThicknessRun != null)
                    {
                        gScale.Pointers[0].RangePointerStrokeThickness = TK.To<double>(await pointerThicknessRun.GetValueAsync());
                        gScale.Pointers[0].NeedlePointerStrokeThickness = TK.To<double>(await pointerThicknessRun.GetValueAsync());
                    }

                    if (gScale.Pointers.Count > 1)
                    {
                        // The needle copies the main pointer's value after clamping, so both
                        // always point at the same place.
                        gScale.Pointers[1].Value = gScale.Pointers[0].Value;

                        if (pointerThicknessRun != null)
                        {
                            gScale.Pointers[1].RangePointerStrokeThickness = TK.To<double>(await pointerThicknessRun.GetValueAsync());
                            gScale.Pointers[1].NeedlePointerStrokeThickness = TK.To<double>(await pointerThicknessRun.GetValueAsync());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WK.ExceptionLog(ex);
            }
        }



        /// <summary>
        /// Only a static header is offered for string replacement; expression headers are left out.
        /// </summary>
        public void GetStrings(object replaceControl)
        {
            if (HasStaticHeader)
            {
                WK.GetStrings(replaceControl, _headerLink, T.Toolkit.eFieldTypeTk.HeaderOrFootText);
            }
        }

        public void ApplyStrings(object replaceControl)
        {
            if (HasStaticHeader)
            {
                // Writes the replaced text straight into the backing field, so the header
                // TextBlock is not updated and no notification is raised here.
                WK.ApplyStrings(replaceControl, ref _headerLink, T.Toolkit.eFieldTypeTk.HeaderOrFootText);
            }
        }

        /// <summary>
        /// Reports each link with its field type: the value as a display expression, the header as
        /// tag or label, and all others as field expressions.
        /// </summary>
        public void GetLabels(object symbol)
        {
            WK.GetLabel(symbol, MinValueLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.GetLabel(symbol, MaxValueLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.GetLabel(symbol, LinkedValue, T.Toolkit.eFieldTypeTk.DisplayExpression);
            WK.GetLabel(symbol, HeaderLink, T.Toolkit.eFieldTypeTk.TagOrLabel);
            WK.GetLabel(symbol, RimThicknessLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.GetLabel(symbol, PointerThicknessLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.GetLabel(symbol, MajorTicksQuantityLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.GetLabel(symbol, MinorTicksPerIntervalLink, T.Toolkit.eFieldTypeTk.FieldExpression);
        }

        /// <summary>
        /// Rewrites the backing fields by ref, bypassing the setters. Static values are therefore
        /// not pushed to the gauge by this call.
        /// </summary>
        public void ResolveLabels(object symbol)
        {
            WK.ResolveLabel(symbol, ref _minValueLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.ResolveLabel(symbol, ref _maxValueLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.ResolveLabel(symbol, ref _linkedValue, T.Toolkit.eFieldTypeTk.DisplayExpression);
            WK.ResolveLabel(symbol, ref _headerLink, T.Toolkit.eFieldTypeTk.TagOrLabel);
            WK.ResolveLabel(symbol, ref _rimThicknessLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.ResolveLabel(symbol, ref _pointerThicknessLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.ResolveLabel(symbol, ref _majorTicksQuantityLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.ResolveLabel(symbol, ref _minorTicksPerIntervalLink, T.Toolkit.eFieldTypeTk.FieldExpression);
        }

        /// <summary>
        /// Walks the links in the same order and with the same field types as GetLabels.
        /// </summary>
        public void GetTokens(object symbol)
        {
            WK.GetTokens(symbol, MinValueLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.GetTokens(symbol, MaxValueLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.GetTokens(symbol, LinkedValue, T.Toolkit.eFieldTypeTk.DisplayExpression);
            WK.GetTokens(symbol, HeaderLink, T.Toolkit.eFieldTypeTk.TagOrLabel);
            WK.GetTokens(symbol, RimThicknessLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.GetTokens(symbol, PointerThicknessLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.GetTokens(symbol, MajorTicksQuantityLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            WK.GetTokens(symbol, MinorTicksPerIntervalLink, T.Toolkit.eFieldTypeTk.FieldExpression);
        }

        /// <summary>
        /// Assigns through the setters, so a result that is a plain number updates the scale or
        /// pointers at once, and an unchanged result causes no work.
        /// </summary>
        public void ApplyTokens(object symbol)
        {
            MinValueLink = WK.ApplyTokens(symbol, MinValueLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            MaxValueLink = WK.ApplyTokens(symbol, MaxValueLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            LinkedValue = WK.ApplyTokens(symbol, LinkedValue, T.Toolkit.eFieldTypeTk.DisplayExpression);
            HeaderLink = WK.ApplyTokens(symbol, HeaderLink, T.Toolkit.eFieldTypeTk.TagOrLabel);
            RimThicknessLink = WK.ApplyTokens(symbol, RimThicknessLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            PointerThicknessLink = WK.ApplyTokens(symbol, PointerThicknessLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            MajorTicksQuantityLink = WK.ApplyTokens(symbol, MajorTicksQuantityLink, T.Toolkit.eFieldTypeTk.FieldExpression);
            MinorTicksPerIntervalLink = WK.ApplyTokens(symbol, MinorTicksPerIntervalLink, T.Toolkit.eFieldTypeTk.FieldExpression);
        }

        /// <summary>
        /// Each link is passed through WK and assigned back through its setter.
        /// OnFinishClipboardPaste and OnStartClipboardCopy below follow the same order.
        /// </summary>
        public void OnFinishClipboardCopy()
        {
            MinValueLink = WK.OnFinishClipboardCopy(MinValueLink);
            MaxValueLink = WK.OnFinishClipboardCopy(MaxValueLink);
            LinkedValue = WK.OnFinishClipboardCopy(LinkedValue);
            HeaderLink = WK.OnFinishClipboardCopy(HeaderLink);
            RimThicknessLink = WK.OnFinishClipboardCopy(RimThicknessLink);
            PointerThicknessLink = WK.OnFinishClipboardCopy(PointerThicknessLink);
            MajorTicksQuantityLink = WK.OnFinishClipboardCopy(MajorTicksQuantityLink);
            MinorTicksPerIntervalLink = WK.OnFinishClipboardCopy(MinorTicksPerIntervalLink);
        }

        public void OnFinishClipboardPaste()
        {
            MinValueLink = WK.OnFinishClipboardPaste(MinValueLink);
            MaxValueLink = WK.OnFinishClipboardPaste(MaxValueLink);
            LinkedValue = WK.OnFinishClipboardPaste(LinkedValue);
            HeaderLink = WK.OnFinishClipboardPaste(HeaderLink);
            RimThicknessLink = WK.OnFinishClipboardPaste(RimThicknessLink);
            PointerThicknessLink = WK.OnFinishClipboardPaste(PointerThicknessLink);
            MajorTicksQuantityLink = WK.OnFinishClipboardPaste(MajorTicksQuantityLink);
            MinorTicksPerIntervalLink = WK.OnFinishClipboardPaste(MinorTicksPerIntervalLink);
        }

        public void OnStartClipboardCopy()
        {
            MinValueLink = WK.OnStartClipboardCopy(MinValueLink);
            MaxValueLink = WK.OnStartClipboardCopy(MaxValueLink);
            LinkedValue = WK.OnStartClipboardCopy(LinkedValue);
            HeaderLink = WK.OnStartClipboardCopy(HeaderLink);
            RimThicknessLink = WK.OnStartClipboardCopy(RimThicknessLink);
            PointerThicknessLink = WK.OnStartClipboardCopy(PointerThicknessLink);
            MajorTicksQuantityLink = WK.OnStartClipboardCopy(MajorTicksQuantityLink);
            MinorTicksPerIntervalLink = WK.OnStartClipboardCopy(MinorTicksPerIntervalLink);
        }

        /// <summary>
        /// Runs the start and finish copy transforms over this control's own links, not a copy,
        /// before writing them. Each link is then saved under a fixed key. A static header is also
        /// registered as a localizable string when Localize is on.
        /// </summary>
        public void OnSave(int displayId, object el)
        {
            OnStartClipboardCopy();
            OnFinishClipboardCopy();

            WK.SaveHelper.SaveStart(displayId, el);
            WK.SaveHelper.SaveLink(LinkedValue, "LinkedValue");
            WK.SaveHelper.SaveLink(MinValueLink, "MinValue");
            WK.SaveHelper.SaveLink(MaxValueLink, "MaxValue");
            WK.SaveHelper.SaveLink(HeaderLink, "HeaderLink");
            WK.SaveHelper.SaveLink(RimThicknessLink, "RimThickness");
            WK.SaveHelper.SaveLink(PointerThicknessLink, "PointerThickness");
            WK.SaveHelper.SaveLink(MajorTicksQuantityLink, "MajorTicksQuantity");
            WK.SaveHelper.SaveLink(MinorTicksPerIntervalLink, "MinorTicksPerInterval");

            if (HasStaticHeader)
            {
                if (_localize)
                {
                    WK.SaveHelper.AddLocalizableString(_headerLink);
                }
            }
        }

        /// <summary>
        /// Clearing first lets the same gauge and header be added again, since a WPF element can
        /// have only one parent.
        /// </summary>
        void UpdateGridContent()
        {
            mainGrid.Children.Clear();
            mainGrid.RowDefinitions.Clear();

            var firstRowHeight = GridUnitType.Auto;
            var secondRowHeight = GridUnitType.Star;

            var gaugeRowIndex = 0;
            var headerRowIndex = 1;
            var headerHorizontalAlignment = HorizontalAlignment.Center;

            // Top and the HAlign values put the header in an Auto row 0 above a Star gauge row.
            // Bottom and the VAlign values put the gauge in a Star row 0 above an Auto header row.
            // Their left and right variants differ only in the header's horizontal alignment. Any
            // value not listed keeps the initial setup: the gauge in row 0 sized Auto and the
            // header in row 1 sized Star.
            switch (HeaderAlignment)
            {
                case TK.eTkHeaderAlignment.Top:
                case TK.eTkHeaderAlignment.HAlignLeft:
                case TK.eTkHeaderAlignment.HAlignRight:
                    gaugeRowIndex = 1;
                    headerRowIndex = 0;

                    firstRowHeight = GridUnitType.Auto;
                    secondRowHeight = GridUnitType.Star;

                    headerHorizontalAlignment = HorizontalAlignment.Center;

                    if (HeaderAlignment == TK.eTkHeaderAlignment.HAlignLeft)
                    {
                        headerHorizontalAlignment = HorizontalAlignment.Left;
                    }

                    if (HeaderAlignment == TK.eTkHeaderAlignment.HAlignRight)
                    {
                        headerHorizontalAlignment = HorizontalAlignment.Right;
                    }

                    break;

                case TK.eTkHeaderAlignment.Bottom:
                case TK.eTkHeaderAlignment.VAlignLeft:
                case TK.eTkHeaderAlignment.VAlignRight:
                    gaugeRowIndex = 0;
                    headerRowIndex = 1;
                    headerHorizontalAlignment = HorizontalAlignment.Center;

                    firstRowHeight = GridUnitType.Star;
                    secondRowHeight = GridUnitType.Auto;

                    if (HeaderAlignment == TK.eTkHeaderAlignment.VAlignLeft)
                    {
                        headerHorizontalAlignment = HorizontalAlignment.Left;
                    }

                    if (HeaderAlignment == TK.eTkHeaderAlignment.VAlignRight)
                    {
                        headerHorizontalAlignment = HorizontalAlignment.Right;
                    }
                    break;
            }

            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, firstRowHeight) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, secondRowHeight) });

            mainGrid.Children.Add(gauge);
            Grid.SetRow(gauge, gaugeRowIndex);

            mainGrid.Children.Add(gHeader);
            Grid.SetRow(gHeader, headerRowIndex);
            gHeader.HorizontalAlignment = headerHorizontalAlignment;

            // Replacing Content swaps in the rebuilt grid in one step.
            Content = mainGrid;
        }

        /// <summary>
        /// A null or empty value is not static, so an empty link never changes the gauge. A value
        /// is an expression when it has "@" or both braces: "12.5" is static, "{x}" is not, and
        /// "a{b" still counts as static here.
        /// </summary>
        private bool IsStaticValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // The following lines decide whether the value is static.
            if (value.Contains("@") || (value.Contains("{") && value.Contains("}")))
            {
                return false;
            }
            return true;
        }
    }
}
