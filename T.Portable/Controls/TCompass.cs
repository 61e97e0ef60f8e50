/*
 * Shows a heading as a compass. The gauge is a full-circle scale from 0 to 8 with two needles: a
 * red one at the heading and a grey one half the span away. A header text can sit above or below
 * the gauge. The constructor builds the header, scale and gauge and lays them out through
 * UpdateGridContent, which the HeaderAlignment setter reruns. A LinkedValue without '@' or '{'
 * moves the needles at once, while StartRuntime parses HeaderLink and LinkedValue into object
 * references whose events call HandleTagEvent to refresh the text and needles. EndInit hooks
 * sizing and theme handlers once, and Dispose releases the references and the theme handler.
 */
using T.Portable.Components.Gauges;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using T.Toolkit;
using T.Toolkit.Wpf;
using Wpf = T.Toolkit.Wpf;
using T.Library;
using System.Threading.Tasks;

namespace T.Portable.Controls;

    public class TCompass : UserControl, IPortableControl, IDisposable, INotifyPropertyChanged, IHTML5ControlDependencies, IWKUpdateColors
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed, though every
        /// setter here passes nameof explicitly.
        /// </summary>
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Properties's Implementation

        /// <summary>
        /// These three parts are readonly and created only in the constructor, so the property
        /// getters and setters that reach into them never see null once construction finishes.
        /// </summary>
        private readonly TextBlock gHeader;
        private readonly SfCircularGauge gauge;
        private readonly CircularScale gScale;
        private Grid mainGrid;

        public SfCircularGauge Gauge => gauge;
        public CircularScale Scale => gScale;

        /// <summary>
        /// The raw link is stored and saved as is, while the header shows its untokenized form;
        /// StartRuntime later replaces that text with the referenced value.
        /// </summary>
        [DefaultValue("")]
        public string HeaderLink
        {
            get { return _headerLink; }

            set
            {
                if (_headerLink != value)
                {
                    _headerLink = value;
                    NotifyPropertyChanged(nameof(HeaderLink));

                    string str = Wpf.WK.UntokenizeObjectName(value);

                    if (gHeader != null) gHeader.Text = str;
                }
            }
        }

        /// <summary>
        /// Write-only alias that forwards to HeaderLink, so change checks and notification happen
        /// in one place; FontSizeTitle, Value, FontSizeLabel and RimBackground follow the same
        /// pattern for their targets.
        /// </summary>
        public string GaugeTitle { set => HeaderLink = value; }

        [DefaultValue(12)]
        public double HeaderFontSize
        {
            // Font size lives on the header TextBlock itself, with no backing field, so the getter
            // and the setter's change check both read the live value.
            get { return gHeader.FontSize; }

            set
            {
                if (gHeader.FontSize != value)
                {
                    gHeader.FontSize = value;
                    NotifyPropertyChanged(nameof(HeaderFontSize));
                }
            }
        }

        public double FontSizeTitle { set => HeaderFontSize = value; }

        /// <summary>
        /// A new array is built on each get, so callers may change the returned list without
        /// affecting later reads.
        /// </summary>
        public double[] HeaderFontSizes
        { get { return new double[] { 6, 7, 8, 9, 10, 11, 12, 13, 16, 18, 20, 22, 24, 32, 36, 48, 64, 72, 108, 144 }; } }

        public TK.eTkHeaderAlignment[] HeaderAlignments
        { get { return (TK.eTkHeaderAlignment[])Enum.GetValues(typeof(TK.eTkHeaderAlignment)); } }

        public TK.eTkHeaderAlignment HeaderAlignment
        {
            get { return _headerAlignment; }

            set
            {
                if (_headerAlignment != value)
                {
                    _headerAlignment = value;
                    NotifyPropertyChanged(nameof(HeaderAlignment));
                    // Rebuilding the grid is required because the alignment decides both the
                    // header's row and its horizontal alignment.
                    UpdateGridContent();
                }
            }
        }

        [DefaultValue("")]
        public string LinkedValue
        {
            get { return _linkedValue; }

            set
            {
                if (_linkedValue != value)
                {
                    _linkedValue = value;
                    NotifyPropertyChanged(nameof(LinkedValue));

                    // Only values passing IsStaticValue are turned into a number here; linked
                    // expressions are resolved later through StartRuntime and HandleTagEvent.
                    if (IsStaticValue(value))
                    {
                        var heading = TConvert.ToDouble(value);
                        // Clamping to the scale keeps the needle on the dial, for example 9.5
                        // becomes 8 and -1 becomes 0.
                        heading = Math.Min(heading, gScale.EndValue);
                        heading = Math.Max(heading, gScale.StartValue);
                        var halfRange = (gScale.EndValue - gScale.StartValue) / 2;
                        gScale.Pointers[0].Value = heading;

                        // The grey needle points half the span away, wrapping inside 0 to 8: with
                        // halfRange 4, a heading of 1 puts it at 5 and a heading of 6 puts it at
                        // 2.
                        if (heading < 4)
                            gScale.Pointers[1].Value = halfRange + heading;
                        else
                            gScale.Pointers[1].Value = heading - halfRange;
                    }
                }
            }
        }

        public string Value { set => LinkedValue = value; }

        [DefaultValue(8)]
        public double ScaleFontSize
        {
            get { return gScale.FontSize; }

            set
            {
                if (gScale.FontSize != value)
                {
                    gScale.FontSize = value;
                    NotifyPropertyChanged(nameof(ScaleFontSize));
                }
            }
        }

        public double FontSizeLabel { set => ScaleFontSize = value; }

        [DefaultValue(typeof(SolidColorBrush), "#FF39B2C6")]
        public Brush RimStroke
        {
            get { return gScale.RimStroke; }

            set
            {
                if (gScale.RimStroke != value)
                {
                    gScale.RimStroke = value;
                    NotifyPropertyChanged(nameof(RimStroke));
                }
            }
        }

        public Brush RimBackground { set => RimStroke = value; }

        [DefaultValue(10)]
        public double RimThicknessLink
        {
            get { return gScale.RimStrokeThickness; }

            set
            {
                if (gScale.RimStrokeThickness != value)
                {
                    gScale.RimStrokeThickness = value;
                    NotifyPropertyChanged(nameof(RimThicknessLink));
                }
            }
        }

        #endregion Properties's Implementation

        #region Fields

        /// <summary>
        /// The parsed runtime references are public fields so Dispose can pass them by ref to be
        /// released and cleared.
        /// </summary>
        public ObjectReference headerRun = null;
        string _headerLink;
        TK.eTkHeaderAlignment _headerAlignment;
        public ObjectReference linkedValueRun = null;
        string _linkedValue;
        /// <summary>
        /// Guards EndInit so handlers are attached only once even if it is called repeatedly.
        /// </summary>
        bool endInitAlreadyRun = false;

        #endregion of Fields

        #region Methods

        public TCompass()
        {
            _headerLink = "";
            _linkedValue = "";
            mainGrid = new Grid();
            // The same assignment sets both minimums, so the control never shrinks below 40 by 40.
            this.MinHeight = this.MinWidth = 40;

            gHeader = new TextBlock
            {
                Text = Wpf.WK.UntokenizeObjectName(TConvert.ToString(HeaderLink)),
                FontFamily = new FontFamily("Verdana"),
                FontSize = 12,
                Foreground = Wpf.WK.GetBrush(WK.eThemeColor.Lighter) as Brush,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };

            var minorTicks = new MinorTickSetting
            {
                StrokeThickness = 1,
                Offset = 0.5,
                Length = 5,
            };

            var majorTicks = new MajorTickSetting
            {
                StrokeThickness = 2,
                Offset = 1,
                Length = 7
            };

            // StartAngle 0 with a 360 sweep makes the end value 8 land at the same angle as 0;
            // ShowLastLabel false leaves only the 0 label there. Interval 1 gives eight major
            // steps, with one minor tick between each pair.
            gScale = new CircularScale
            {
                StartAngle = 0,
                SweepAngle = 360,
                ShowLastLabel = false,
                TickPosition = TickPosition.Inside,
                LabelOffset = 0.75,
                RimStroke = new SolidColorBrush(Color.FromArgb(128, 57, 178, 198)),
                Interval = 1,
                RimStrokeThickness = 10,
                StartValue = 0,
                EndValue = 8,
                FontSize = 18,
                LabelPosition = LabelPosition.Inside,
                LabelStroke = Wpf.WK.GetBrush(WK.eThemeColor.Lighter) as Brush,
                RangePosition = RangePosition.Outside,
                MinorTicksPerInterval = 1,
                MinorTickSettings = minorTicks,
                MajorTickSettings = majorTicks,
            };

            // Pointer order matters: index 0 is the heading needle and index 1 the opposite
            // needle, and both LinkedValue and HandleTagEvent address them by these indexes.
            var pointers = new CircularPointerCollection();
            var headingPointer = new CircularPointer()
            {
                PointerType = PointerType.NeedlePointer,
                Value = 7,
                NeedlePointerStroke = new SolidColorBrush(Color.FromArgb(255, 240, 62, 62)),
                NeedlePointerStrokeThickness = 20,
                EnableAnimation = true,
                NeedlePointerType = NeedlePointerType.Triangle,
                NeedleLengthFactor = .5
            };
            // The starting values 7 and 3 sit half the span (4) apart, the same spacing the update
            // code keeps between the two needles.
            var oppositePointer = new CircularPointer()
            {
                PointerType = PointerType.NeedlePointer,
                NeedlePointerType = NeedlePointerType.Triangle,
                KnobRadiusFactor = .1,
                NeedlePointerStroke = new SolidColorBrush(Color.FromArgb(255, 158, 158, 158)),
                NeedleLengthFactor = .5,
                EnableAnimation = true,
                NeedlePointerStrokeThickness = 20,
                Value = 3
            };

            pointers.Add(headingPointer);
            pointers.Add(oppositePointer);
            gScale.Pointers = pointers;

            gauge = new SfCircularGauge
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Scales = { gScale },
                MainScale = gScale
            };

            gauge.IsCompass = true;

            // Must run after the gauge and header exist, because it places both into the grid and
            // sets the grid as Content.
            UpdateGridContent();
        }

        public void EndInit()
        {
            // The flag is set before any work, so even a failure further on does not let a second
            // call attach the handlers again.
            if (endInitAlreadyRun) return;
            endInitAlreadyRun = true;

            Wpf.WK.EndInit(this);

            // In design mode the sizing and theme handlers are never attached, so resizing or
            // theme changes do not reach the gauge while designing.
            if (Wpf.WK.IsDesignMode)
                return;

            gauge.Loaded += Gauge_Loaded;
            this.SizeChanged += UserControl_SizeChanged;
            // RuntimeThemeChanged is a static event on WK, so this subscription keeps the control
            // reachable until Dispose removes it.
            Wpf.WK.RuntimeThemeChanged += WK_RuntimeThemeChanged;
        }

        private void WK_RuntimeThemeChanged(object sender, EventArgs e)
        {
            UpdateColors();
        }

        private void Gauge_Loaded(object sender, RoutedEventArgs e)
        {
            // Copies the control's background and explicit size onto the gauge once the gauge is
            // loaded.
            gauge.Background = this.Background;
            gauge.GaugeHeight = this.Height;
            gauge.GaugeWidth = this.Width;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The gauge is sized to the new layout size, then UpdateAxesRadius recomputes the
            // scale radius for it; without that call the dial keeps its old radius.
            gauge.Width = e.NewSize.Width;
            gauge.Height = e.NewSize.Height;
            gauge.GaugeHeight = this.Height;
            gauge.GaugeWidth = this.Width;
            gauge.UpdateAxesRadius();
        }

        #region IControlDependencies Support

        /// <summary>
        /// Script and stylesheet paths required when the control is rendered as HTML5: one script
        /// and two stylesheets.
        /// </summary>
        public string[] ControlDataJS => new string[] { "Libraries/ej2/dist/ej2.min.js" };

        public string[] ControlDataCSS => new string[] { "/Libraries/ej2-popups/styles/material.css",
                                                         "https://fonts.googleapis.com/css?family=Roboto:400,500"};

        #endregion IControlDependencies Support

        public static byte[] GetImage()
        {
            // Loads the control's icon from a pack URI that points to a resource inside the
            // assembly.
            return Wpf.WK.GetImageFromUri("pack://application:,,,/T.Portable.Controls.TCompass;component/TCompass.png");
        }

        public IControlConfig GetConfigControl()
        {
            // No configuration control is supplied, so callers receive null.
            return null;
        }

        public void UpdateColors()
        {
            // Returns early when the gauge is missing; otherwise the theme's Lighter brush is
            // applied to the header and scale labels.
            if (gauge == null) return;

            var brush = Wpf.WK.GetBrush(WK.eThemeColor.Lighter) as Brush;

            // Header.
            gHeader.Foreground = brush;

            // Axes.
            gScale.LabelStroke = brush;
            // Lets the scale refresh its own internal colors after its label brush changes.
            gScale.UpdateColors();
        }

        public void StartRuntime()
        {
            UpdateColors();

            try
            {
                // Quotes are trimmed from the untokenized header before parsing, so a quoted title
                // parses the same as an unquoted one.
                headerRun = ObjectReference.ParseString(Wpf.WK.UntokenizeObjectName(HeaderLink).Trim('"'));
                // While a report is being updated, the references are parsed but no events are
                // registered on them.
                if (!Wpf.WK.IsUpdatingReport && headerRun != null)
                    headerRun.RegisterEvent(HandleTagEvent);

                linkedValueRun = ObjectReference.ParseExpression(LinkedValue.Trim());
                if (!Wpf.WK.IsUpdatingReport && linkedValueRun != null)
                    linkedValueRun.RegisterEvent(HandleTagEvent);
                // Queues HandleTagEvent to run through ObjectReference, in addition to the event
                // registrations above.
                ObjectReference.AddEventToExecute(HandleTagEvent);
            }
            catch (System.Exception ex)
            {
                // Any parse or registration failure is logged and swallowed, so the control still
                // runs and shows its design-time values.
                Wpf.WK.ExceptionLog(ex);
            }
        }

        public void Dispose()
        {
            // Dispose takes the references by ref, so the fields themselves are released through
            // that call.
            Wpf.WK.Dispose(ref headerRun);
            Wpf.WK.Dispose(ref linkedValueRun);
            Wpf.WK.RuntimeThemeChanged -= WK_RuntimeThemeChanged;
        }

        public async Task HandleTagEvent()
        {
            try
            {
                // Header.
                if (headerRun != null)
                    gHeader.Text = TK.To<string>(await headerRun.GetValueAsync());

                // Needle.
                if (linkedValueRun != null)
                {
                    // The referenced value is converted to a double and clamped to the scale
                    // before moving the needles, just as a static LinkedValue is.
                    var heading = TK.To<double>(await linkedValueRun.GetValueAsync());

                    heading = Math.Min(heading, gScale.EndValue);
                    heading = Math.Max(heading, gScale.StartValue);

                    gScale.Pointers[0].Value = heading;
                    double lowerLimit = 0;
                    // The half span is computed from a fixed range of 0 to 8, giving 4, rather
                    // than read from the scale.
                    var halfRange = (8 - lowerLimit) / 2;

                    // For example, a heading of 2.5 is below 4, so the grey needle goes to 6.5,
                    // while 7 puts it at 3.
                    if (heading < halfRange)
                        gScale.Pointers[1].Value = heading + halfRange;
                    else
                        gScale.Pointers[1].Value = heading - halfRange;
                }
            }
            catch (System.Exception ex)
            {
                Wpf.WK.ExceptionLog(ex);
            }
        }

        public void GetStrings(object replaceControl) { }

        public void ApplyStrings(object replaceControl) { }

        public void GetLabels(object symbol)
        {
            WK.GetLabel(symbol, LinkedValue, eFieldTypeTk.Data);
            WK.GetLabel(symbol, HeaderLink, eFieldTypeTk.String);
        }

        public void ResolveLabels(object symbol)
        {
            // Working by ref on the backing fields skips the setters, so no PropertyChanged is
            // raised, the header text is not refreshed and the needles do not move.
            WK.ResolveLabel(symbol, ref _linkedValue, eFieldTypeTk.Data);
            WK.ResolveLabel(symbol, ref _headerLink, eFieldTypeTk.String);
        }

        public void GetTokens(object symbol)
        {
            WK.GetTokens(symbol, LinkedValue, eFieldTypeTk.Data);
            WK.GetTokens(symbol, HeaderLink, eFieldTypeTk.String);
        }

        public void ApplyTokens(object symbol)
        {
            // Going through the setters here means a changed header is untokenized into the
            // TextBlock and a changed static value moves the needles.
            LinkedValue = WK.ApplyTokens(symbol, LinkedValue, eFieldTypeTk.Data);
            HeaderLink = WK.ApplyTokens(symbol, HeaderLink, eFieldTypeTk.String);
        }

        public void OnFinishClipboardCopy()
        {
            LinkedValue = WK.OnFinishClipboardCopy(LinkedValue);
            HeaderLink = WK.OnFinishClipboardCopy(HeaderLink);
        }

        public void OnFinishClipboardPaste()
        {
            LinkedValue = WK.OnFinishClipboardPaste(LinkedValue);
            HeaderLink = WK.OnFinishClipboardPaste(HeaderLink);
        }

        public void OnStartClipboardCopy()
        {
            LinkedValue = WK.OnStartClipboardCopy(LinkedValue);
            HeaderLink = WK.OnStartClipboardCopy(HeaderLink);
        }

        public void OnSave(int displayId, object el)
        {
            // Runs the start and finish copy steps on both links first, so the saved links are in
            // the form the copy steps produce.
            OnStartClipboardCopy();
            OnFinishClipboardCopy();

            // SaveStart runs before the links are written; the links are saved under the names
            // "LinkedValue" and "Title".
            WK.SaveHelper.SaveStart(displayId, el);
            WK.SaveHelper.SaveLink(LinkedValue, "LinkedValue");
            WK.SaveHelper.SaveLink(HeaderLink, "Title");
        }

        void UpdateGridContent()
        {
            // Both children are removed before being added again, since WPF throws when an element
            // already in a panel's children is added again.
            mainGrid.Children.Clear();
            mainGrid.RowDefinitions.Clear();

            var rowDefinition = new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Auto)
            };

            var rowDefinition2 = new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star)
            };


            // Any alignment outside the listed cases keeps these starting values: header in row 1,
            // gauge in row 0, with the first row sized Auto and the second Star.
            var headerRow = 1;
            var graphRow = 0;
            var horz = HorizontalAlignment.Center;

            switch (HeaderAlignment)
            {
                case TK.eTkHeaderAlignment.Bottom:
                case TK.eTkHeaderAlignment.BottomLeft:
                case TK.eTkHeaderAlignment.BottomRight:

                    headerRow = 1;
                    graphRow = 0;

                    // For bottom alignments the gauge row takes the remaining space (Star) and the
                    // header row fits its text (Auto).
                    rowDefinition.Height = new GridLength(1, GridUnitType.Star);
                    rowDefinition2.Height = new GridLength(1, GridUnitType.Auto);
                    horz = HorizontalAlignment.Center;

                    if (HeaderAlignment == TK.eTkHeaderAlignment.BottomLeft) horz = HorizontalAlignment.Left;
                    if (HeaderAlignment == TK.eTkHeaderAlignment.BottomRight) horz = HorizontalAlignment.Right;
                    break;

                case TK.eTkHeaderAlignment.Top:
                case TK.eTkHeaderAlignment.TopRight:
                case TK.eTkHeaderAlignment.TopLeft:

                    headerRow = 0;
                    graphRow = 1;
                    horz = HorizontalAlignment.Center;
                    // For top alignments the header row comes first at Auto height and the gauge
                    // fills the Star row beneath it.
                    rowDefinition.Height = new GridLength(1, GridUnitType.Auto);
                    rowDefinition2.Height = new GridLength(1, GridUnitType.Star);

                    if (HeaderAlignment == TK.eTkHeaderAlignment.TopLeft) horz = HorizontalAlignment.Left;
                    if (HeaderAlignment == TK.eTkHeaderAlignment.TopRight) horz = HorizontalAlignment.Right;

                    break;

            }

            mainGrid.RowDefinitions.Add(rowDefinition);
            mainGrid.RowDefinitions.Add(rowDefinition2);


            mainGrid.Children.Add(gauge);
            Grid.SetRow(gauge, graphRow);

            mainGrid.Children.Add(gHeader);
            Grid.SetRow(gHeader, headerRow);

            gHeader.HorizontalAlignment = horz;

            Content = mainGrid;
        }

        private bool IsStaticValue(string value)
        {
            // Null or empty input counts as not static, so clearing LinkedValue leaves the needles
            // where they were.
            if (string.IsNullOrEmpty(value)) return false;
            // A value containing '@' or '{' counts as a link or expression and is not converted to
            // a number in the LinkedValue setter.
            if (value.Contains("@") || value.Contains("{"))
                return false;

            return true;
        }

        #endregion Methods
    }
