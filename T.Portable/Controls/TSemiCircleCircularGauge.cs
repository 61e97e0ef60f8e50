/*
 * Presents a semicircular needle gauge as a WPF user control, with a header text block and a gauge
 * holding one scale and one pointer, laid out in a two-row grid. Each configurable quantity is
 * kept as a link string. In the designer, strings without '@' or '{' are parsed at once and pushed
 * onto the scale or pointer. At runtime, StartRuntime turns each link into an ObjectReference and
 * registers HandleTagEvent, which reads every reference, normalises the range, recomputes the tick
 * interval and clamps the needle. The expected order is construct, EndInit, StartRuntime, then
 * Dispose, which releases the references.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using T.Portable.Components.Gauges;
using T.Toolkit;
using T.Toolkit.Wpf;
using T.Library;

namespace T.Portable.Controls
{
    public class TSemiCircleCircularGauge : UserControl, IPortableControl, IDisposable, INotifyPropertyChanged, IHTML5ControlDependencies, IWKUpdateColors
    {

        private readonly TextBlock gHeader;
        private readonly SfCircularGauge gauge;
        private readonly CircularScale gScale;
        private readonly CircularPointer gPointer;
        /// <summary>
        /// Written only as a reset to 0 whenever the range changes or the gauge loads, always
        /// paired with the same reset of gauge.LabelsCreated.
        /// </summary>
        private int labelsCreated;
        /// <summary>
        /// Count of major ticks, so the range is split into majorTicksQuantity - 1 steps; with 11
        /// ticks over 0..100 each step is 10.
        /// </summary>
        private double majorTicksQuantity = 11;
        private Grid mainGrid;
        /// <summary>
        /// Stays null until StartRuntime parses HeaderLink; HandleTagEvent skips the header while
        /// it is null.
        /// </summary>
        public ObjectReference headerRun;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters below call this
        /// with no argument.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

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

        /// <summary>
        /// Holds the raw link text; the header shows the text produced by WK.UntokenizeObjectName,
        /// not this string.
        /// </summary>
        string _headerLink = "";
        [System.ComponentModel.DefaultValue("")]
        public string HeaderLink
        {
            get { return _headerLink; }
            set
            {
                // The equality check keeps repeated assignments of the same text from raising
                // PropertyChanged or rewriting the header.
                if (_headerLink != value)
                {
                    _headerLink = value;
                    NotifyPropertyChanged();
                    var realText = WK.UntokenizeObjectName(value);
                    if (gHeader != null)
                        gHeader.Text = realText;
                }
            }
        }

        /// <summary>
        /// A write-only alias that routes through HeaderLink, so it gets the same notification and
        /// header update.
        /// </summary>
        public string GaugeTitle { set { HeaderLink = value; } }

        [System.ComponentModel.DefaultValue(12)]
        public double HeaderFontSize
        {
            // There is no backing field; the font size lives on the header TextBlock itself.
            get
            {
                return gHeader.FontSize;
            }
            set
            {
                if (gHeader.FontSize != value)
                {
                    gHeader.FontSize = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public double FontSizeTitle { set { HeaderFontSize = value; } }

        /// <summary>
        /// Fixed choices offered for the header size, with a new array built on every read.
        /// </summary>
        public double[] HeaderFontSizes
        {
            get
            {
                return new double[] { 6, 7, 8, 9, 10, 11, 12, 13, 14, 16, 18, 20, 22, 24, 32, 36, 48, 64, 72, 108, 144 };
            }
        }

        [System.ComponentModel.DefaultValue(12d)]
        public double LabelFontSize
        {
            get
            {
                // Label size is read from and written to the scale directly, with no backing
                // field.
                return gScale.FontSize;
            }
            set
            {
                if (gScale.FontSize != value)
                {
                    gScale.FontSize = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public TK.eTkHeaderAlignment[] HeaderAlignments
        {
            get
            {
                // Lists every value of the alignment enum, freshly on each read.
                return (TK.eTkHeaderAlignment[])Enum.GetValues(typeof(TK.eTkHeaderAlignment));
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
                if (_headerAlignment != value)
                {
                    _headerAlignment = value;
                    NotifyPropertyChanged();
                    // The grid is rebuilt only when the alignment actually changes.
                    UpdateGridContent();
                }
            }
        }

        public ObjectReference linkedValueRun;
        string _linkedValue = "";
        [System.ComponentModel.DefaultValue("")]
        public string LinkedValue
        {
            get
            {
                return _linkedValue;
            }
            set
            {
                if (_linkedValue != value)
                {
                    _linkedValue = value;
                    NotifyPropertyChanged();
                    // Only plain values are applied at design time. Strings containing '@' or '{'
                    // stay unparsed until StartRuntime resolves them.
                    if (IsStaticValue(value))
                    {
                        var newValue = TConvert.ToDouble(value);
                        gPointer.Value = newValue;
                    }
                }
            }
        }

        /// <summary>
        /// A write-only alias through LinkedValue, so it shares the static-value check.
        /// </summary>
        public string Value { set { LinkedValue = value; } }

        public ObjectReference minValueRun;
        string _minValueLink = "0";
        [System.ComponentModel.DefaultValue("0")]
        public string MinValueLink
        {
            get
            {
                return _minValueLink;
            }
            set
            {
                if (_minValueLink != value)
                {
                    _minValueLink = value;
                    NotifyPropertyChanged();
                    // Only update if the value is static (dynamic values can't be updated in the designer.)
                    if (IsStaticValue(value))
                    {
                        // The scale start moves first, so the interval below is computed from the
                        // new start and the current end.
                        double minValue = TConvert.ToDouble(value);
                        gScale.StartValue = minValue;
                        // Worked example: start 20 and end 100 give (100 - 20) / (11 - 1) = 8;
                        // start 0 and end 7 give 0.7.
                        var interval = (gScale.EndValue - gScale.StartValue) / (majorTicksQuantity - 1);
                        // Truncating to three decimals keeps labels short; an interval of 1/3
                        // becomes 0.333.
                        gScale.Interval = RoundDown(interval, 3);
                        labelsCreated = 0;
                        gauge.LabelsCreated = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Both aliases write the backing field only. No notification is raised, and the scale is
        /// untouched until MinValueLink is set again or StartRuntime parses the field.
        /// </summary>
        public string StartValue { set { _minValueLink = value; } }
        public string RangeStartLink { set { _minValueLink = value; } }

        public ObjectReference maxValueRun;
        string _maxValueLink = "100";
        [System.ComponentModel.DefaultValue("100")]
        public string MaxValueLink
        {
            get
            {
                return _maxValueLink;
            }
            set
            {
                if (_maxValueLink != value)
                {
                    _maxValueLink = value;
                    NotifyPropertyChanged();
                    // Only update if the value is static (dynamic values can't be updated in the designer.)
                    if (IsStaticValue(value))
                    {
                        double maxValue = TConvert.ToDouble(value);

                        // A maximum of 0 leaves the scale end and the pointer as they are. The
                        // interval is still recomputed from the current scale values.
                        if (maxValue != 0)
                        {
                            gScale.EndValue = maxValue;
                            // Both link strings are parsed again to centre the needle; links "0"
                            // and "100" put it at 50.
                            var pointerValue = (TConvert.ToDouble(this.MinValueLink) + TConvert.ToDouble(this.MaxValueLink)) * 0.5;
                            gPointer.Value = pointerValue;
                        }

                        var interval = (gScale.EndValue - gScale.StartValue) / (majorTicksQuantity - 1);
                        gScale.Interval = RoundDown(interval, 3);
                        labelsCreated = 0;
                        gauge.LabelsCreated = 0;
                    }
                }
            }
        }

        /// <summary>
        /// As with the start aliases, these write the backing field without notification or any
        /// scale update.
        /// </summary>
        public string EndValue { set { _maxValueLink = value; } }
        public string RangeEndLink { set { _maxValueLink = value; } }
        double _startAngle = 180;
        [System.ComponentModel.DefaultValue(180d)]
        public double StartAngle
        {
            get
            {
                return _startAngle;
            }
            set
            {
                // The scale is assigned before the equality check, so it receives the angle even
                // when the stored value is unchanged.
                gScale.StartAngle = value;
                if (_startAngle != value)
                {
                    _startAngle = value;
                    NotifyPropertyChanged();
                }
            }
        }
        double _sweepAngle = 180;
        [System.ComponentModel.DefaultValue(180d)]
        public double SweepAngle
        {
            get
            {
                return _sweepAngle;
            }
            set
            {
                // Same order as StartAngle: the scale always receives the value, and only a real
                // change raises PropertyChanged.
                gScale.SweepAngle = value;
                if (_sweepAngle != value)
                {
                    _sweepAngle = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string AxesEndAngle
        {
            set
            {
                // Converts the text and hands it to EndAngle, which turns an end angle into a
                // sweep.
                this.EndAngle = TConvert.ToDouble(value);
            }
        }

        /// <summary>
        /// The sweep is computed from the current StartAngle. Only gScale.SweepAngle is written, so
        /// the SweepAngle property keeps its earlier value.
        /// </summary>
        public double EndAngle
        {
            set
            {
                var endAngle = value;
                // An end angle below the start wraps one full turn. For example, start 180 and end
                // 0 give 360 - 180 = 180, and start 90 and end 270 give 180 with no wrap.
                if (this.StartAngle > endAngle)
                    endAngle += 360;
                gScale.SweepAngle = endAngle - this.StartAngle;
            }
        }

        public ObjectReference rimThicknessRun;
        string _rimThicknessLink = "20";
        [System.ComponentModel.DefaultValue("20")]
        public string RimThicknessLink
        {
            get
            {
                return _rimThicknessLink;
            }
            set
            {
                if (_rimThicknessLink != value)
                {
                    _rimThicknessLink = value;
                    NotifyPropertyChanged();
                    // Only update if the value is static (dynamic values can't be updated in the designer.)
                    if (IsStaticValue(value))
                    {
                        double rimThickness = TConvert.ToDouble(value);
                        // A negative thickness is dropped after the field and notification have
                        // already been updated, so the link text changes but the scale keeps its
                        // old thickness.
                        if (rimThickness < 0)
                            return;
                        gScale.RimStrokeThickness = rimThickness;
                    }
                }
            }
        }

        public string RimThickness { set { RimThicknessLink = value; } }

        /// <summary>
        /// The default matches the brush the constructor gives the scale rim.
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
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// A write-only alias through RimStroke.
        /// </summary>
        public Brush RimBackground { set { RimStroke = value; } }

        /// <summary>
        /// Makes EndInit run its body once per instance.
        /// </summary>
        private bool endInitAlreadyRun;
        

        /// <summary>
        /// Builds the children inside out (header, pointer, scale holding the pointer, gauge
        /// holding the scale) because each container's initializer needs the inner object. The
        /// interval is computed only after that.
        /// </summary>
        public TSemiCircleCircularGauge()
        {
            mainGrid = new Grid();
            // Keeps the control at least 40 by 40 so the gauge has room to draw.
            MinHeight = MinWidth = 40;
            gHeader = new TextBlock
            {
                Text = WK.UntokenizeObjectName(T.Library.TConvert.ToString(HeaderLink)),
                FontFamily = new FontFamily("Verdana"),
                FontSize = 12,
                FontWeight = FontWeights.Normal,
                Foreground = WK.GetBrush(WK.eThemeColor.ForegroundColor) as Brush,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center
            };
            // The needle starts at 20, and LinkedValue is later set without touching it, so 20 is
            // shown until a value is applied.
            gPointer = new CircularPointer
            {
                NeedlePointerStrokeThickness = 10,
                RangeCap = RangeCap.None,
                NeedlePointerType = NeedlePointerType.Triangle,
                NeedlePointerStroke = WK.GetBrush(WK.eThemeColor.LineSeriesColor) as Brush,
                Value = 20
            };
            // These values mirror the property defaults: range 0..100, start angle 180, sweep 180,
            // rim thickness 20.
            gScale = new CircularScale
            {
                FontSize = 12,
                StartValue = 0,
                EndValue = 100,
                StartAngle = 180,
                SweepAngle = 180,
                RimStroke = new SolidColorBrush(Color.FromArgb(255, 0x39, 0xb2, 0xc6)),
                RimStrokeThickness = 20,
                RangePointerPosition = RangePointerPosition.Inside,
                ShowLabels = true,
                ShowTicks = true,
                MinorTicksPerInterval = 1,
                LabelPosition = LabelPosition.Outside,
                LabelStroke = WK.GetBrush(WK.eThemeColor.ForegroundColor) as Brush,
                Pointers =
                {
                    gPointer
                }
            };
            gauge = new SfCircularGauge
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                Scales =
                {
                    gScale
                },
                MainScale = gScale
            };
            // With range 0..100 and 11 ticks, the interval is 100 / 10 = 10 and LabelsQuantity is
            // 11.
            majorTicksQuantity = 11;
            var interval = (gScale.EndValue - gScale.StartValue) / (majorTicksQuantity - 1);
            gScale.Interval = RoundDown(interval, 3);
            this.Gauge.LabelsQuantity = TConvert.ToInt(majorTicksQuantity);
            // Lays out the grid with the default HeaderAlignment and makes the grid the control's
            // content.
            UpdateGridContent();
            // The field is set directly, so the LinkedValue setter's notification and static-value
            // parsing are skipped for this default.
            this._linkedValue = "#Value:" + WK.TokenizeObjectName("Client.SimulationDouble");
        }

        /// <summary>
        /// Runs its body once. In design mode it returns after WK.EndInit, so the load, resize and
        /// theme handlers are hooked only at runtime.
        /// </summary>
        public void EndInit()
        {
            if (this.endInitAlreadyRun) return;
            this.endInitAlreadyRun = true;
            WK.EndInit(this);
            if (WK.IsDesignMode) return;
            gauge.Loaded += Gauge_Loaded;
            this.SizeChanged += UserControl_SizeChanged;
            // This static event subscription is removed in Dispose.
            WK.RuntimeThemeChanged += WK_RuntimeThemeChanged;
        }

        private void WK_RuntimeThemeChanged(object sender, EventArgs e)
        {
            UpdateColors();
        }

        /// <summary>
        /// Resets label counters on load and copies the control's background and layout size onto
        /// the gauge.
        /// </summary>
        private void Gauge_Loaded(object sender, RoutedEventArgs e)
        {
            labelsCreated = 0;
            //setting the background of the gauge.
            gauge.Background = this.Background;
            gauge.LabelsCreated = 0;
            gauge.GaugeHeight = Height;
            gauge.GaugeWidth = Width;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The gauge's own size follows the new layout size, while GaugeHeight and GaugeWidth
            // take the control's Height and Width properties. UpdateAxesRadius then recomputes the
            // radius from these.
            gauge.Width = e.NewSize.Width;
            gauge.Height = e.NewSize.Height;
            gauge.GaugeHeight = Height;
            gauge.GaugeWidth = Width;
            gauge.UpdateAxesRadius();
        }

        #region IHTML5ControlDependency
        public string[] ControlDataJS
        {
            // Script files listed as dependencies for the HTML5 form of this control.
            get { return new string[] { "Libraries/ej2/dist/ej2.min.js" }; }
        }

        public string[] ControlDataCSS
        {
            get
            {
                // Style sheets listed as dependencies alongside the script above.
                return new string[] {
                    "Libraries/ej2-popups/styles/material.css",
                    "https://fonts.googleapis.com/css?family=Roboto:400,500"
                };
            }
        }
        #endregion

        #region IPortableControl
        public static byte[] GetImage()
        {
            // Loads the control's image from a resource embedded in its assembly, addressed by a
            // pack URI.
            return WK.GetImageFromUri("pack://application:,,,/T.Portable.Controls.TSemiCircleCircularGauge;component/TSemiCircleCircularGauge.png");
        }

        public IControlConfig GetConfigControl()
        {
            // No configuration control is provided; callers receive null.
            return null;
        }

        public void UpdateColors()
        {
            // The guard covers calls made before the constructor has built the gauge.
            if (gauge == null) return;
            // The header, labels and needle all take the theme foreground brush, replacing the
            // line-series brush the needle got in the constructor.
            var brush = WK.GetBrush(WK.eThemeColor.ForegroundColor) as System.Windows.Media.Brush;
            gHeader.Foreground = brush;
            gScale.LabelStroke = brush;
            gPointer.NeedlePointerStroke = brush;
            gScale.UpdateColors();
        }

        /// <summary>
        /// Colours are refreshed first so runtime starts on the current theme. An exception in any
        /// parse skips the remaining links, and is logged.
        /// </summary>
        public void StartRuntime()
        {
            UpdateColors();
            try
            {
                // The header link is untokenized and stripped of surrounding double quotes, then
                // parsed as a string, while the other links are parsed as expressions.
                headerRun = ObjectReference.ParseString(WK.UntokenizeObjectName(HeaderLink).Trim('"'));
                // Handlers are registered only while WK.IsUpdatingReport is false; the parsed
                // references are kept either way.
                if ((!WK.IsUpdatingReport) && headerRun != null) { headerRun.RegisterEvent(HandleTagEvent); }
                linkedValueRun = ObjectReference.ParseExpression(LinkedValue.Trim(), null);
                if ((!WK.IsUpdatingReport) && linkedValueRun != null) { linkedValueRun.RegisterEvent(HandleTagEvent); }
                minValueRun = ObjectReference.ParseExpression(MinValueLink.Trim(), null);
                if ((!WK.IsUpdatingReport) && minValueRun != null) { minValueRun.RegisterEvent(HandleTagEvent); }
                maxValueRun = ObjectReference.ParseExpression(MaxValueLink.Trim(), null);
                if ((!WK.IsUpdatingReport) && maxValueRun != null) { maxValueRun.RegisterEvent(HandleTagEvent); }
                rimThicknessRun = ObjectReference.ParseExpression(RimThicknessLink.Trim(), null);
                if ((!WK.IsUpdatingReport) && rimThicknessRun != null) { rimThicknessRun.RegisterEvent(HandleTagEvent); }
                // Passes HandleTagEvent to ObjectReference.AddEventToExecute, in addition to the
                // per-reference registrations above.
                ObjectReference.AddEventToExecute(HandleTagEvent);
            }
            catch (Exception ex)
            {
                WK.ExceptionLog(ex, null);
            }
        }


        /// <summary>
        /// Releases all five runtime references and the theme subscription made in EndInit.
        /// </summary>
        public void Dispose()
        {
            WK.Dispose(ref headerRun);
            WK.Dispose(ref minValueRun);
            WK.Dispose(ref maxValueRun);
            WK.Dispose(ref linkedValueRun);
            WK.Dispose(ref rimThicknessRun);
            WK.RuntimeThemeChanged -= WK_RuntimeThemeChanged;
        }

        /// <summary>
        /// Re-reads every non-null reference on each call, whichever one changed. The order
        /// matters: range, then interval, then needle, so the clamp uses the final range. Any
        /// exception stops the remaining steps and is logged.
        /// </summary>
        public async Task HandleTagEvent()
        {
            try
            {
                // At runtime the header shows the fetched value as given, with no untokenizing.
                if (headerRun != null) { gHeader.Text = TK.To<string>(await headerRun.GetValueAsync()); }
                if (minValueRun != null) { gScale.StartValue = TK.To<double>(await minValueRun.GetValueAsync()); }
                if (maxValueRun != null) { gScale.EndValue = TK.To<double>(await maxValueRun.GetValueAsync()); }
                // A reversed range is swapped, so start 100 and end 0 become 0..100.
                if (gScale.StartValue > gScale.EndValue)
                {
                    var startValue = gScale.StartValue;
                    gScale.StartValue = gScale.EndValue;
                    gScale.EndValue = startValue;
                }
                // An empty range is widened by one, so 5..5 becomes 5..6, keeping the interval
                // division positive (here 0.1).
                if (gScale.StartValue == gScale.EndValue)
                    gScale.EndValue = gScale.StartValue + 1;
                this.Gauge.LabelsQuantity = TConvert.ToInt(majorTicksQuantity);
                var interval = (gScale.EndValue - gScale.StartValue) / (majorTicksQuantity - 1);
                gScale.Interval = RoundDown(interval, 3);
                if (rimThicknessRun != null) { gScale.RimStrokeThickness = TK.To<double>(await rimThicknessRun.GetValueAsync()); }
                // Pointers[0] is gPointer, the only pointer the constructor adds to the scale.
                if (linkedValueRun != null) { gScale.Pointers[0].Value = TK.To<double>(await linkedValueRun.GetValueAsync()); }
                // The needle is clamped into the range; a value of 150 on 0..100 shows as 100, and
                // -5 shows as 0.
                if (gScale.Pointers[0].Value < gScale.StartValue)
                    gScale.Pointers[0].Value = gScale.StartValue;
                if (gScale.Pointers[0].Value > gScale.EndValue)
                    gScale.Pointers[0].Value = gScale.EndValue;
            }
            catch (Exception ex)
            {
                WK.ExceptionLog(ex, null);
            }
        }

        /// <summary>
        /// Left empty; the control does nothing here.
        /// </summary>
        public void GetStrings(object replaceControl)
        {
        }
        public void ApplyStrings(object replaceControl)
        {
        }
        /// <summary>
        /// Reports each of the five links with its field type: Numeric for the range and rim, All
        /// for the value, BasicString for the header.
        /// </summary>
        public void GetLabels(object symbol)
        {
            WK.GetLabel(symbol, this.MinValueLink, eFieldTypeTk.Numeric);
            WK.GetLabel(symbol, this.MaxValueLink, eFieldTypeTk.Numeric);
            WK.GetLabel(symbol, this.LinkedValue, eFieldTypeTk.All);
            WK.GetLabel(symbol, this.HeaderLink, eFieldTypeTk.BasicString);
            WK.GetLabel(symbol, this.RimThicknessLink, eFieldTypeTk.Numeric);
        }
        /// <summary>
        /// Works on the backing fields by reference, which bypasses the setters, so no notification
        /// or scale update follows.
        /// </summary>
        public void ResolveLabels(object symbol)
        {
            WK.ResolveLabel(symbol, ref this._minValueLink, eFieldTypeTk.Numeric);
            WK.ResolveLabel(symbol, ref this._maxValueLink, eFieldTypeTk.Numeric);
            WK.ResolveLabel(symbol, ref this._linkedValue, eFieldTypeTk.All);
            WK.ResolveLabel(symbol, ref this._headerLink, eFieldTypeTk.BasicString);
            WK.ResolveLabel(symbol, ref this._rimThicknessLink, eFieldTypeTk.Numeric);
        }
        public void GetTokens(object symbol)
        {
            WK.GetTokens(symbol, this.MinValueLink, eFieldTypeTk.Numeric);
            WK.GetTokens(symbol, this.MaxValueLink, eFieldTypeTk.Numeric);
            WK.GetTokens(symbol, this.LinkedValue, eFieldTypeTk.All);
            WK.GetTokens(symbol, this.HeaderLink, eFieldTypeTk.BasicString);
            WK.GetTokens(symbol, this.RimThicknessLink, eFieldTypeTk.Numeric);
        }
        /// <summary>
        /// Goes through the setters, so static results update the scale. Min comes before max so
        /// that the max setter's midpoint uses the new minimum.
        /// </summary>
        public void ApplyTokens(object symbol)
        {
            this.MinValueLink = WK.ApplyTokens(symbol, this.MinValueLink, eFieldTypeTk.Numeric);
            this.MaxValueLink = WK.ApplyTokens(symbol, this.MaxValueLink, eFieldTypeTk.Numeric);
            this.LinkedValue = WK.ApplyTokens(symbol, this.LinkedValue, eFieldTypeTk.All);
            this.HeaderLink = WK.ApplyTokens(symbol, this.HeaderLink, eFieldTypeTk.BasicString);
            this.RimThicknessLink = WK.ApplyTokens(symbol, this.RimThicknessLink, eFieldTypeTk.Numeric);
        }

        public void OnFinishClipboardCopy()
        {
            // Each link is passed through the copy-finish transform and written back through its
            // setter.
            this.MinValueLink = WK.OnFinishClipboardCopy(this.MinValueLink);
            this.MaxValueLink = WK.OnFinishClipboardCopy(this.MaxValueLink);
            this.LinkedValue = WK.OnFinishClipboardCopy(this.LinkedValue);
            this.HeaderLink = WK.OnFinishClipboardCopy(this.HeaderLink);
            this.RimThicknessLink = WK.OnFinishClipboardCopy(this.RimThicknessLink);
        }
        public void OnFinishClipboardPaste()
        {
            // Each link is passed through the paste-finish transform, in the same order as the
            // copy handlers.
            this.MinValueLink = WK.OnFinishClipboardPaste(this.MinValueLink);
            this.MaxValueLink = WK.OnFinishClipboardPaste(this.MaxValueLink);
            this.LinkedValue = WK.OnFinishClipboardPaste(this.LinkedValue);
            this.HeaderLink = WK.OnFinishClipboardPaste(this.HeaderLink);
            this.RimThicknessLink = WK.OnFinishClipboardPaste(this.RimThicknessLink);
        }
        public void OnStartClipboardCopy()
        {
            // Each link is passed through the copy-start transform and written back through its
            // setter.
            this.MinValueLink = WK.OnStartClipboardCopy(this.MinValueLink);
            this.MaxValueLink = WK.OnStartClipboardCopy(this.MaxValueLink);
            this.LinkedValue = WK.OnStartClipboardCopy(this.LinkedValue);
            this.HeaderLink = WK.OnStartClipboardCopy(this.HeaderLink);
            this.RimThicknessLink = WK.OnStartClipboardCopy(this.RimThicknessLink);
        }

        public void OnSave(int displayId, object el)
        {
            // Runs the copy start and finish transforms on the links before they are written.
            OnStartClipboardCopy();
            OnFinishClipboardCopy();
            WK.SaveHelper.SaveStart(displayId, el);
            WK.SaveHelper.SaveLink(this.LinkedValue, "LinkedValue");
            // Saved names differ from the property names: RangeStart, RangeEnd and Title.
            WK.SaveHelper.SaveLink(this.MinValueLink, "RangeStart");
            WK.SaveHelper.SaveLink(this.MaxValueLink, "RangeEnd");
            WK.SaveHelper.SaveLink(this.HeaderLink, "Title");
            WK.SaveHelper.SaveLink(this.RimThicknessLink, "RimThickness");
        }
        #endregion



        /// <summary>
        /// Clears the grid and adds the gauge and header back each time, so repeated calls never
        /// leave duplicate children.
        /// </summary>
        private void UpdateGridContent()
        {
            this.mainGrid.Children.Clear();
            this.mainGrid.RowDefinitions.Clear();
            var firstRowHeight = GridUnitType.Auto;
            var secondRowHeight = GridUnitType.Star;
            var headerRow = 1;
            var gaugeRow = 0;
            var headerHorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            // Alignments not listed below keep the defaults: header below the gauge, the gauge row
            // sized to its content and the header row taking the rest of the space.
            switch (this.HeaderAlignment)
            {
                // These alignments put the header in the top row, sized to its text, with the
                // gauge filling the rest.
                case TK.eTkHeaderAlignment.Center:
                case TK.eTkHeaderAlignment.Left:
                case TK.eTkHeaderAlignment.Right:
                    headerRow = 0;
                    gaugeRow = 1;
                    firstRowHeight = GridUnitType.Auto;
                    secondRowHeight = GridUnitType.Star;
                    headerHorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    if (this.HeaderAlignment == TK.eTkHeaderAlignment.Left)
                        headerHorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    if (this.HeaderAlignment == TK.eTkHeaderAlignment.Right)
                        headerHorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    break;
                // For these alignments the header sits below the gauge. The gauge row takes the
                // remaining space and the header row sizes to its content.
                case TK.eTkHeaderAlignment.CenterLeft:
                // CenterLeft keeps a centred header; only LeftCenter and RightCenter change its
                // horizontal alignment.
                case TK.eTkHeaderAlignment.LeftCenter:
                case TK.eTkHeaderAlignment.RightCenter:
                    headerRow = 1;
                    gaugeRow = 0;
                    headerHorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    firstRowHeight = GridUnitType.Star;
                    secondRowHeight = GridUnitType.Auto;
                    if (this.HeaderAlignment == TK.eTkHeaderAlignment.LeftCenter)
                        headerHorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    if (this.HeaderAlignment == TK.eTkHeaderAlignment.RightCenter)
                        headerHorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    break;
            }
            this.mainGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, firstRowHeight),
            });
            this.mainGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, secondRowHeight),
            });
            this.mainGrid.Children.Add(gauge);
            Grid.SetRow(gauge, gaugeRow);
            this.mainGrid.Children.Add(gHeader);
            Grid.SetRow(gHeader, headerRow);
            gHeader.HorizontalAlignment = headerHorizontalAlignment;

            // Reassigns the grid as the content after every rebuild.
            this.Content = mainGrid;
        }

        /// <summary>
        /// Truncates toward zero rather than rounding. With 3 digits, 8.3339 gives 8.333 and
        /// -0.12345 gives -0.123.
        /// </summary>
        public double RoundDown(double value, double digits)
        {
            double powered = Math.Pow(10, digits);
            return Math.Truncate((value) * powered) / powered;
        }
        /// <summary>
        /// Null or empty text, or text containing '@' or '{', counts as not static. Anything else
        /// is static, including text that is not a number.
        /// </summary>
        private bool IsStaticValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            if (value.Contains("@") || value.Contains("{"))
                return false;
            return true;
        }
    }
}
