namespace T.Portable.Controls
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using T.Toolkit;
    using T.Toolkit.Wpf;
    using TLibrary = T.Library;
    using T.Portable.Components.Gauges;

    /// <content>
    /// Portable control - Gauges
    /// </content>
    public partial class TArcPointerCircularGauge : System.Windows.Controls.UserControl, IPortableControl, IDisposable, INotifyPropertyChanged, IHTML5ControlDependencies, IWKUpdateColors
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invoked when a property is changed.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public SfCircularGauge Gauge
        {
            get
            {
                return this.gauge;
            }
        }

        public CircularScale Scale
        {
            get
            {
                return this.gScale;
            }
        }

        public CircularPointer RangePointer
        {
            get
            {
                return this.gRangePointer;
            }
        }

        public CircularPointer NeedlePointer
        {
            get
            {
                return this.gNeedlePointer;
            }
        }

        // Variables:
        private readonly TextBlock gHeader;
        private readonly TextBlock gCenterText;

        private readonly SfCircularGauge gauge;
        private readonly CircularScale gScale;
        private readonly CircularPointer gRangePointer;
        private readonly CircularPointer gNeedlePointer;

        private int labelsCreated;
        private double majorTicksQuantity;

        private Grid mainGrid;

        /// <summary>
        /// Reference to HeaderLink.
        /// </summary>
        public ObjectReference headerRun;

        private string _headerLink;

        /// <summary>
        /// Reference to LinkedValue.
        /// </summary>
        public ObjectReference linkedValueRun;

        private string _linkedValue;

        /// <summary>
        /// Reference to MinValueLink.
        /// </summary>
        public ObjectReference minValueRun;

        private string _minValueLink;

        /// <summary>
        /// Reference to MaxValueLink.
        /// </summary>
        public ObjectReference maxValueRun;

        private string _maxValueLink;

        private double _startAngle;

        private double _sweepAngle;

        /// <summary>
        /// Reference to PointerThicknessLink.
        /// </summary>
        public ObjectReference pointerThicknessRun;

        private string _pointerThicknessLink;

        private Brush pointerColor;

        /// <summary>
        /// Reference to RimThicknessLink.
        /// </summary>
        public ObjectReference rimThicknessRun;

        private string _rimThicknessLink;

        private LabelPosition _labelPosition;

        private bool endInitAlreadyRun = false;

        /// <summary>
        /// Creates a new instance of this control.
        /// </summary>
        public TArcPointerCircularGauge()
        {
            this.majorTicksQuantity = 11;

            // The backing fields are set directly, so the setters and their scale updates do not
            // run here. The defaults "0", "100", "20" and "10" are mirrored by hand in gScale and
            // gRangePointer below, and the two must be kept in step.
            this._headerLink = "";
            this._linkedValue = "";
            this._minValueLink = "0";
            this._maxValueLink = "100";
            this._startAngle = 135;
            this._sweepAngle = 270;

            this._pointerThicknessLink = "10";
            this.pointerColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 144));

            this._rimThicknessLink = "20";

            this.MinHeight = this.MinWidth = 40;

            this.gHeader = new TextBlock
            {
                Text = WK.UntokenizeObjectName(TLibrary.TConvert.ToString(this.HeaderLink)),
                FontFamily = new FontFamily("Verdana"),
                FontSize = 14,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Foreground = WK.GetBrush(WK.eThemeColor.FontColor) as Brush
            };

            // Create the value label for the center: 
            this.gCenterText = new TextBlock
            {
                Text = "Value",
                FontFamily = new FontFamily("Verdana"),
                FontSize = 14,
                Foreground = WK.GetBrush(WK.eThemeColor.FontColor) as Brush,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom
            };

            this.gRangePointer = new CircularPointer
            {
                PointerType = PointerType.RangePointer,
                RangePointerStrokeThickness = 10,
                RangeCap = RangeCap.None,
                RangePointerStroke = new SolidColorBrush(Colors.DarkGray),
                Value = 20
            };

            this.gNeedlePointer = new CircularPointer
            {
                PointerType = PointerType.NeedlePointer,
                KnobFill = new SolidColorBrush(Colors.DarkGray),
                Value = 20,
                NeedlePointerStroke = WK.GetBrush(WK.eThemeColor.PointerColor) as Brush,
                NeedlePointerStrokeThickness = 10,
                EnableAnimation = true,
                NeedlePointerType = NeedlePointerType.Triangle,
                NeedleLengthFactor = 0.7
            };

            this.gScale = new CircularScale
            {
                FontSize = 8,
                ShowLabels = false,
                ShowTicks = false,

                StartValue = 0,
                EndValue = 100,

                StartAngle = 135,
                SweepAngle = 270,
                RimStroke = new SolidColorBrush(Color.FromArgb(255, 57, 178, 198)),
                RimStrokeThickness = 20,
                RangePointerPosition = RangePointerPosition.Custom,
                Pointers =
                {
                    this.gRangePointer,
                    this.gNeedlePointer
                },
            };

            this.gauge = new SfCircularGauge
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                HeaderAlignment = HeaderAlignment.Top,
                Scales = { this.gScale },
                MainScale = this.gScale
            };

            this.majorTicksQuantity = 11;
            // With the defaults 0..100 and 11 major ticks, the interval is 100 / 10 = 10.
            double ticksRange = this.gScale.EndValue - this.gScale.StartValue;
            double ticksInterval = ticksRange / (this.majorTicksQuantity - 1);
            this.gScale.Interval = this.RoundDown(ticksInterval, 3);

            // The tick count is held as a double for the interval division and converted to an
            // integer here.
            this.Gauge.LabelsQuantity = TLibrary.TConvert.ToInt(this.majorTicksQuantity);

            // Create grid
            this.mainGrid = new Grid();
            // Rows 0 and 2 share the star height equally. The auto-sized row 1 therefore sits at
            // the middle of the area the gauge spans, and the centre text is placed in that row.
            this.mainGrid.RowDefinitions.Add(new RowDefinition() { Height=new GridLength(1,GridUnitType.Star) });
            this.mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            this.mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            this.mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            this.mainGrid.Children.Add(this.gauge);
            Grid.SetRow(this.gauge, 0);
            // The gauge spans rows 0 to 2, so the centre text overlays it. Row 3 keeps the header
            // below the gauge.
            Grid.SetRowSpan(this.gauge, 3);

            this.mainGrid.Children.Add(this.gCenterText);
            Grid.SetRow(this.gCenterText, 1);

            this.mainGrid.Children.Add(this.gHeader);
            Grid.SetRow(this.gHeader, 3);

            this.Content = this.mainGrid;
        }

        /// <summary>
        /// Invoked when the control is ready to begin initializing itself with values gathered during
        /// the runtime. Don't set properties of this control while at design time, or else it will
        /// change your design.
        /// </summary>
        public void EndInit()
        {
            // This guard makes repeat calls do nothing, so handlers are never attached twice.
            if (this.endInitAlreadyRun == true)
            {
                return;
            }
            else
            {
                this.endInitAlreadyRun = true;
            }

            T.Toolkit.Wpf.WK.EndInit(this);

            // SizeChanged is attached before the design-mode return, so the gauge also resizes in
            // the designer. Loaded and theme handlers are attached only at runtime.
            this.SizeChanged += this.UserControl_SizeChanged;

            if (WK.IsDesignMode)
            {
                return;
            }

            this.Loaded += this.UserControl_Loaded;
            this.gauge.Loaded += this.Gauge_Loaded;
            WK.RuntimeThemeChanged += this.WK_RuntimeThemeChanged;
        }

        /// <summary>
        /// Handles when the runtime changes its theme.
        /// </summary>
        private void WK_RuntimeThemeChanged(object sender, EventArgs e)
        {
            this.UpdateColors();
        }

        private void Gauge_Loaded(object sender, RoutedEventArgs e)
        {
            this.labelsCreated = 0;
            // Both label counters go back to 0 on load, the same reset the min and max setters do.
            this.gauge.Background = this.Background;
            this.gauge.LabelsCreated = 0;

            // The declared Height and Width are passed on, not the rendered size.
            this.gauge.GaugeHeight = this.Height;
            this.gauge.GaugeWidth = this.Width;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The new size is set before UpdateAxesRadius so the radius is computed from it.
            this.gauge.Width = e.NewSize.Width;
            this.gauge.Height = e.NewSize.Height;

            this.gauge.GaugeHeight = this.Height;
            this.gauge.GaugeWidth = this.Width;

            this.gauge.UpdateAxesRadius();
        }
  
        /// <summary>
        /// Gets a list of JavaScript files required for the HTML5 version to function.
        /// The return values must be relative paths, e.g. "Libraries/Monaco/monaco.js".
        /// The files must also be embedded resources.
        /// </summary>
        public string[] ControlDataJS
        {
            get
            {
                return new string[] 
            {
                "Libraries/ej2/dist/ej2.min.js"
            };
            }
        }

        /// <summary>
        /// Gets a list of CSS files required for the HTML5 version to function.
        /// The return values must be relative paths, e.g. "Libraries/Monaco/monaco.css".
        /// The files must also be embedded resources.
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
        /// Gets an image representation of the object. Returns null if not supported.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetImage()
        {
            return WK.GetImageFromUri("pack://application:,,,/T.Portable.Controls.TArcPointerCircularGauge;component/TArcPointerCircularGauge.png");
        }

        /// <summary>
        /// Gets an instance of the class which can be used to configure this custom control.
        /// </summary>
        /// <returns></returns>
        public IControlConfig GetConfigControl()
        {
            return null;
        }

        /// <summary>
        /// Updates the colors on the control, for supporting live runtime theming:
        /// </summary>
        public void UpdateColors()
        {
            if (this.gauge == null)
            {
                return;
            }

            Brush fontColor = WK.GetBrush(WK.eThemeColor.FontColor) as Brush;
            this.gHeader.Foreground = fontColor;
            this.gCenterText.Foreground = fontColor;
            this.gScale.LabelStroke = fontColor;
            // A theme change replaces the needle stroke, including one set through PointerStroke,
            // with the font colour.
            this.gNeedlePointer.NeedlePointerStroke = fontColor;
            this.gScale.UpdateColors();
        }

        /// <summary>
        /// Invoked when the control is ready to begin connecting to the runtime.
        /// </summary>
        public void StartRuntime()
        {
            // This runs before the design-mode check, so theme colours are applied in the designer
            // as well.
            this.UpdateColors();

            try
            {
                if (WK.IsDesignMode)
                {
                    return;
                }

                // The header is untokenized and stripped of surrounding quotes, then parsed as a
                // plain string. The other links are parsed as expressions.
                this.headerRun = ObjectReference.ParseString(WK.UntokenizeObjectName(this.HeaderLink).Trim('"'));
                // While a report is updating, the reference is still kept so HandleTagEvent can
                // read it, but no change event is registered.
                if (!WK.IsUpdatingReport && this.headerRun != null)
                {
                    this.headerRun.RegisterEvent(this.HandleTagEvent);
                }

                this.linkedValueRun = ObjectReference.ParseExpression(this.LinkedValue.Trim(), null);
                if (!WK.IsUpdatingReport && this.linkedValueRun != null)
                {
                    this.linkedValueRun.RegisterEvent(this.HandleTagEvent);
                }

                this.minValueRun = ObjectReference.ParseExpression(this.MinValueLink.Trim(), null);
                if (!WK.IsUpdatingReport && this.minValueRun != null)
                {
                    this.minValueRun.RegisterEvent(this.HandleTagEvent);
                }

                this.maxValueRun = ObjectReference.ParseExpression(this.MaxValueLink.Trim(), null);
                if (!WK.IsUpdatingReport && this.maxValueRun != null)
                {
                    this.maxValueRun.RegisterEvent(this.HandleTagEvent);
                }

                this.rimThicknessRun = ObjectReference.ParseExpression(this.RimThicknessLink.Trim(), null);
                if (!WK.IsUpdatingReport && this.rimThicknessRun != null)
                {
                    this.rimThicknessRun.RegisterEvent(this.HandleTagEvent);
                }

                this.pointerThicknessRun = ObjectReference.ParseExpression(this.PointerThicknessLink.Trim(), null);
                if (!WK.IsUpdatingReport && this.pointerThicknessRun != null)
                {
                    this.pointerThicknessRun.RegisterEvent(this.HandleTagEvent);
                }

                // An exception in any parse above skips the remaining links, which then stay as
                // they were, and this final registration is skipped too.
                ObjectReference.AddEventToExecute(this.HandleTagEvent);
            }
            catch (Exception e)
            {
                WK.ExceptionLog(e, null);
            }
        }

        /// <summary>
        /// Invoked when the control is ready or needs to be disconnected from the runtime.
        /// </summary>
        public void Dispose()
        {
            // This covers the six references assigned in StartRuntime. A new link added there
            // needs a matching line here.
            WK.Dispose(ref this.headerRun);
            WK.Dispose(ref this.minValueRun);
            WK.Dispose(ref this.maxValueRun);
            WK.Dispose(ref this.linkedValueRun);
            WK.Dispose(ref this.rimThicknessRun);
            WK.Dispose(ref this.pointerThicknessRun);
            WK.RuntimeThemeChanged -= this.WK_RuntimeThemeChanged;
        }

        /// <summary>
        /// Handles data tag events and value changes.
        /// </summary>
        /// <returns>A Task.</returns>
        public async Task HandleTagEvent()
        {
            // Any failed read or conversion stops the rest of this update and is only logged.
            // Assignments made before the failure stay in place.
            try
            {
                if (this.headerRun != null)
                {
                    // Unlike the HeaderLink setter, this text is shown as read, without
                    // UntokenizeObjectName.
                    this.gHeader.Text = TK.To<string>(await this.headerRun.GetValueAsync());
                }

                if (this.minValueRun != null)
                {
                    this.gScale.StartValue = TK.To<double>(await this.minValueRun.GetValueAsync());
                }

                if (this.maxValueRun != null)
                {
                    this.gScale.EndValue = TK.To<double>(await this.maxValueRun.GetValueAsync());
                }

                // Bound values can arrive in either order, so an inverted range is swapped before
                // use. For example, min 100 and max 0 become a 0..100 scale.
                if (this.gScale.StartValue > this.gScale.EndValue)
                {
                    double minValue = this.gScale.StartValue;
                    this.gScale.StartValue = this.gScale.EndValue;
                    this.gScale.EndValue = minValue;
                }

                // An empty range is widened by one so the interval below never becomes zero. For
                // example, min 5 and max 5 become 5..6, giving an interval of 0.1.
                if (this.gScale.StartValue == this.gScale.EndValue)
                {
                    this.gScale.EndValue = this.gScale.StartValue + 1;
                }

                this.Gauge.LabelsQuantity = TLibrary.TConvert.ToInt(this.majorTicksQuantity);

                // The interval is computed only after the swap and widening above, so here it is
                // always positive. With 11 ticks the range splits into 10 steps: for example,
                // 0..100 gives 10.
                double ticksRange = this.gScale.EndValue - this.gScale.StartValue;
                double ticksInterval = ticksRange / (this.majorTicksQuantity - 1);
                this.gScale.Interval = this.RoundDown(ticksInterval, 3);

                if (this.rimThicknessRun != null)
                {
                    this.gScale.RimStrokeThickness = TK.To<double>(await this.rimThicknessRun.GetValueAsync());
                }

                if (this.pointerThicknessRun != null)
                {
                    this.gRangePointer.RangePointerStrokeThickness = TK.To<double>(await this.pointerThicknessRun.GetValueAsync());
                }

                if (this.linkedValueRun != null)
                {
                    double value = TK.To<double>(await this.linkedValueRun.GetValueAsync());
                    // Pointers[0] is the range pointer and Pointers[1] the needle, in the order
                    // they were added in the constructor. Reordering that collection changes which
                    // pointer this code drives.
                    this.gScale.Pointers[0].Value = value;
                    // The centre text is written before clamping, so it shows the raw value. For
                    // example, 120 on a 0..100 scale shows "120" while both pointers sit at 100.
                    this.gCenterText.Text = TLibrary.TConvert.ToString(value);
                }

                if(this.gScale.Pointers[0].Value<this.gScale.StartValue)
                {
                    this.gScale.Pointers[0].Value = this.gScale.StartValue;
                }

                if(this.gScale.Pointers[0].Value>this.gScale.EndValue)
                {
                    this.gScale.Pointers[0].Value = this.gScale.EndValue;
                }
                
                // The needle copies the range pointer only after clamping, so both always end on
                // the same in-range value.
                this.gScale.Pointers[1].Value = this.gScale.Pointers[0].Value;
            }
            catch (Exception e)
            {
                WK.ExceptionLog(e, null);
            }
        }

        /// <summary>
        /// Invoked when renaming a symbol on the frame. You can optionally implement this method
        /// to allow your custom HTML5 control to work with strings.
        /// </summary>
        public void GetStrings(object replaceControl)
        {
        }

        /// <summary>
        /// Invoked after strings have been renamed. You can optionally implement this method 
        /// to allow your custom HTML5 control to work with strings.
        /// </summary>
        public void ApplyStrings(object replaceControl)
        {
        }

        /// <summary>
        /// Invoked when renaming a symbol on the frame. You can optionally implement this method
        /// to allow your custom HTML5 control to work with labels.
        /// </summary>
        public void GetLabels(object symbol)
        {
            // The six links and their field types must match across GetLabels, ResolveLabels,
            // GetTokens and ApplyTokens.
            WK.GetLabel(symbol, this.MinValueLink, eFieldTypeTk.Numeric);
            WK.GetLabel(symbol, this.MaxValueLink, eFieldTypeTk.Numeric);
            WK.GetLabel(symbol, this.LinkedValue, eFieldTypeTk.AnyValueType);
            WK.GetLabel(symbol, this.HeaderLink, eFieldTypeTk.Alphanumeric);
            WK.GetLabel(symbol, this.RimThicknessLink, eFieldTypeTk.Numeric);
            WK.GetLabel(symbol, this.PointerThicknessLink, eFieldTypeTk.Numeric);
        }

        /// <summary>
        /// Invoked after labels have been renamed.  You can optionally implement this method 
        /// to allow your custom HTML5 control to work with labels.
        /// </summary>
        public void ResolveLabels(object symbol)
        {
            // Backing fields are passed by ref, so the setters do not run: nothing is notified and
            // the scale is not updated.
            WK.ResolveLabel(symbol, ref this._minValueLink, eFieldTypeTk.Numeric);
            WK.ResolveLabel(symbol, ref this._maxValueLink, eFieldTypeTk.Numeric);
            WK.ResolveLabel(symbol, ref this._linkedValue, eFieldTypeTk.AnyValueType);
            WK.ResolveLabel(symbol, ref this._headerLink, eFieldTypeTk.Alphanumeric);
            WK.ResolveLabel(symbol, ref this._rimThicknessLink, eFieldTypeTk.Numeric);
            WK.ResolveLabel(symbol, ref this._pointerThicknessLink, eFieldTypeTk.Numeric);
        }

        /// <summary>
        /// Invoked when redirecting a symbol on the frame. You can optionally implement this method
        /// to allow your custom HTML5 work with tokenized objects.
        /// </summary>
        public void GetTokens(object symbol)
        {
            WK.GetTokens(symbol, this.MinValueLink, eFieldTypeTk.Numeric);
            WK.GetTokens(symbol, this.MaxValueLink, eFieldTypeTk.Numeric);
            WK.GetTokens(symbol, this.LinkedValue, eFieldTypeTk.AnyValueType);
            WK.GetTokens(symbol, this.HeaderLink, eFieldTypeTk.Alphanumeric);
            WK.GetTokens(symbol, this.RimThicknessLink, eFieldTypeTk.Numeric);
            WK.GetTokens(symbol, this.PointerThicknessLink, eFieldTypeTk.Numeric);
        }

        /// <summary>
        /// Invoked after text strings have been redirected. You can optionally implement this method 
        /// to allow your custom HTML5 work with tokenized objects.
        /// </summary>
        public void ApplyTokens(object symbol)
        {
            // These go through the setters, so fixed numbers are applied to the scale and pointers
            // as they are written.
            this.MinValueLink = WK.ApplyTokens(symbol, this.MinValueLink, eFieldTypeTk.Numeric);
            this.MaxValueLink = WK.ApplyTokens(symbol, this.MaxValueLink, eFieldTypeTk.Numeric);
            this.LinkedValue = WK.ApplyTokens(symbol, this.LinkedValue, eFieldTypeTk.AnyValueType);
            this.HeaderLink = WK.ApplyTokens(symbol, this.HeaderLink, eFieldTypeTk.Alphanumeric);
            this.RimThicknessLink = WK.ApplyTokens(symbol, this.RimThicknessLink, eFieldTypeTk.Numeric);
            this.PointerThicknessLink = WK.ApplyTokens(symbol, this.PointerThicknessLink, eFieldTypeTk.Numeric);
        }

        /// <summary>
        /// Invoked after clipboard content has been copied. You can optionally implement this method 
        /// to allow your custom HTML5 work with tags on the clipboard.
        /// </summary>
        public void OnFinishClipboardCopy()
        {
            this.MinValueLink = WK.OnFinishClipboardCopy(this.MinValueLink);
            this.MaxValueLink = WK.OnFinishClipboardCopy(this.MaxValueLink);
            this.LinkedValue = WK.OnFinishClipboardCopy(this.LinkedValue);
            this.HeaderLink = WK.OnFinishClipboardCopy(this.HeaderLink);
            this.RimThicknessLink = WK.OnFinishClipboardCopy(this.RimThicknessLink);
            this.PointerThicknessLink = WK.OnFinishClipboardCopy(this.PointerThicknessLink);
        }

        /// <summary>
        /// Invoked after clipboard content has been pasted. You can optionally implement this method 
        /// to allow your custom HTML5 work with tags on the clipboard.
        /// </summary>
        public void OnFinishClipboardPaste()
        {
            this.MinValueLink = WK.OnFinishClipboardPaste(this.MinValueLink);
            this.MaxValueLink = WK.OnFinishClipboardPaste(this.MaxValueLink);
            this.LinkedValue = WK.OnFinishClipboardPaste(this.LinkedValue);
            this.HeaderLink = WK.OnFinishClipboardPaste(this.HeaderLink);
            this.RimThicknessLink = WK.OnFinishClipboardPaste(this.RimThicknessLink);
            this.PointerThicknessLink = WK.OnFinishClipboardPaste(this.PointerThicknessLink);
        }

        /// <summary>
        /// Invoked during clipboard copy to write new values into the clipboard.  You can optionally implement 
        /// this method to allow your custom HTML5 work with tags on the clipboard.
        /// </summary>
        public void OnStartClipboardCopy()
        {
            this.MinValueLink = WK.OnStartClipboardCopy(this.MinValueLink);
            this.MaxValueLink = WK.OnStartClipboardCopy(this.MaxValueLink);
            this.LinkedValue = WK.OnStartClipboardCopy(this.LinkedValue);
            this.HeaderLink = WK.OnStartClipboardCopy(this.HeaderLink);
            this.RimThicknessLink = WK.OnStartClipboardCopy(this.RimThicknessLink);
            this.PointerThicknessLink = WK.OnStartClipboardCopy(this.PointerThicknessLink);
        }

        /// <summary>
        /// Invoked during save to write new values into the output file.  You can optionally implement 
        /// this method to allow your custom HTML5 work with tags.
        /// </summary>
        public void OnSave(int displayId, object el)
        {
            // Links are first converted as for a clipboard copy and then written in that form.
            this.OnStartClipboardCopy();
            this.OnFinishClipboardCopy();

            WK.SaveHelper.SaveStart(displayId, el);
            // The saved keys differ from the property names. RangeStart, RangeEnd, RimThickness
            // and PointerThickness match the write-only aliases, and Title holds HeaderLink.
            WK.SaveHelper.SaveLink(this.LinkedValue, "LinkedValue");
            WK.SaveHelper.SaveLink(this.MinValueLink, "RangeStart");
            WK.SaveHelper.SaveLink(this.MaxValueLink, "RangeEnd");
            WK.SaveHelper.SaveLink(this.HeaderLink, "Title");
            WK.SaveHelper.SaveLink(this.RimThicknessLink, "RimThickness");
            WK.SaveHelper.SaveLink(this.PointerThicknessLink, "PointerThickness");
        }

        /// <summary>
        /// Rounds the specified value down to the given number of decimal digits.
        /// </summary>
        /// <param name="value">The value to be rounded.</param>
        /// <param name="digits">The numbers of digits after the decimal point.</param>
        /// <returns>Returns the rounded value.</returns>
        public double RoundDown(double value, double digits)
        {
            // Math.Truncate moves toward zero. For example, 1.23456 with 3 digits gives 1.234, and
            // -1.23456 gives -1.234.
            var factor = Math.Pow(10, digits);
            return Math.Truncate(value * factor) / factor;
        }

        private bool IsStaticValue(string value)
        {
            // Empty text counts as not static, so the setters leave the scale and pointers
            // untouched.
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            else if (value.Contains("@") || value.Contains("{"))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Public Attributes
    /// </summary>
    public partial class TArcPointerCircularGauge
    {
        /// <summary>
        /// The title of the gauge.
        /// </summary>
        [DefaultValue("")]
        public string HeaderLink
        {
            get
            {
                return this._headerLink;
            }

            set
            {
                if (this._headerLink != value)
                {
                    this._headerLink = value;
                    this.NotifyPropertyChanged("HeaderLink");

                    string newText = WK.UntokenizeObjectName(value);

                    if (this.gHeader != null)
                    {
                        this.gHeader.Text = newText;
                    }

                    // GaugeHeader is only updated when it already holds a TextBlock. Any other
                    // content is left as is.
                    if (this.gauge != null)
                    {
                        TextBlock headerTb = this.gauge.GaugeHeader as TextBlock;
                        if (headerTb != null)
                        {
                            headerTb.Text = newText;
                            this.gauge.GaugeHeader = headerTb;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The title of the gauge.
        /// </summary>
        public string GaugeTitle
        {
            set
            {
                // This routes through HeaderLink so the header text and notification follow.
                this.HeaderLink = value;
            }
        }

        /// <summary>
        /// The font size of the gauge.
        /// </summary>
        [DefaultValue(12)]
        public double HeaderFontSize
        {
            get
            {
                return this.gHeader.FontSize;
            }

            set
            {
                if (this.gHeader.FontSize != value)
                {
                    this.gHeader.FontSize = value;
                    this.NotifyPropertyChanged("HeaderFontSize");

                    if (this.gauge != null)
                    {
                        TextBlock headerTb = this.gauge.GaugeHeader as TextBlock;
                        if (headerTb != null)
                        {
                            headerTb.FontSize = value;
                            this.gauge.GaugeHeader = headerTb;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the valid values for the HeaderFontSize property.  Values can be typed by the user.
        /// </summary>
        public double[] HeaderFontSizes
        {
            get
            {
                return new double[] { 6, 7, 8, 9, 10, 11, 12, 13, 14, 16, 18, 20, 22, 24, 32, 36, 48, 64, 72, 108, 144 };
            }
        }

        /// <summary>
        /// The font size of the gauge.
        /// </summary>
        public double FontSizeTitle
        {
            set
            {
                this.HeaderFontSize = value;
            }
        }

        /// <summary>
        /// The color of the gauge header.
        /// </summary>
        [DefaultValue(typeof(Brush), "#FFAC0C0C0")]
        public Brush HeaderForeground
        {
            get
            {
                return this.gHeader.Foreground;
            }

            set
            {
                if (this.gHeader.Foreground != value)
                {
                    this.gHeader.Foreground = value;
                    this.NotifyPropertyChanged("HeaderForeground");
                }
            }
        }

        /// <summary>
        /// The value used by the gauge.
        /// </summary>
        [DefaultValue("")]
        public string LinkedValue
        {
            get
            {
                return this._linkedValue;
            }

            set
            {
                if (this._linkedValue != value)
                {
                    this._linkedValue = value;
                    this.NotifyPropertyChanged("LinkedValue");

                    // A fixed value moves both pointers directly. Unlike HandleTagEvent, this path
                    // neither clamps to the scale nor updates the centre text.
                    if (this.IsStaticValue(value))
                    {
                        double newValue = TLibrary.TConvert.ToDouble(value);

                        this.gRangePointer.Value = newValue;
                        this.gNeedlePointer.Value = newValue;
                    }
                }
            }
        }

        /// <summary>
        /// The value used by the gauge.
        /// </summary>
        public string Value
        {
            set
            {
                this.LinkedValue = value;
            }
        }

        /// <summary>
        /// The start position of the gauge axis.
        /// </summary>
        [DefaultValue("0")]
        public string MinValueLink
        {
            get
            {
                return this._minValueLink;
            }

            set
            {
                if (this._minValueLink != value)
                {
                    this._minValueLink = value;
                    this.NotifyPropertyChanged("MinValueLink");

                    if (this.IsStaticValue(value))
                    {
                        double newValue = TLibrary.TConvert.ToDouble(value);

                        this.gScale.StartValue = newValue;

                        // No swap or widening happens here, so a start at or above EndValue gives
                        // a zero or negative interval. For example, min "20" with the scale ending
                        // at 100 gives 80 / 10 = 8.
                        double ticksInterval = (this.gScale.EndValue - this.gScale.StartValue) / (this.majorTicksQuantity - 1);
                        this.gScale.Interval = this.RoundDown(ticksInterval, 3);

                        // Both label counters go back to 0 after the scale changes, the same reset
                        // Gauge_Loaded does.
                        this.labelsCreated = 0;
                        this.gauge.LabelsCreated = 0;
                    }
                }
            }
        }

        /// <summary>
        /// The start position of the gauge axis.
        /// </summary>
        public string StartValue
        {
            set
            {
                // This writes the backing field only, so neither PropertyChanged nor the scale
                // update in MinValueLink runs.
                this._minValueLink = value;
            }
        }

        /// <summary>
        /// The start position of the gauge axis.
        /// </summary>
        public string RangeStartLink
        {
            set
            {
                // This writes the backing field only, so neither PropertyChanged nor the scale
                // update in MinValueLink runs.
                this._minValueLink = value;
            }
        }

        /// <summary>
        /// The end position of the gauge axis.
        /// </summary>
        [DefaultValue("100")]
        public string MaxValueLink
        {
            get
            {
                return this._maxValueLink;
            }

            set
            {
                if (this._maxValueLink != value)
                {
                    this._maxValueLink = value;
                    this.NotifyPropertyChanged("MaxValueLink");

                    if (this.IsStaticValue(value))
                    {
                        double newValue = TLibrary.TConvert.ToDouble(value);

                        // A value of 0 leaves EndValue and the pointers unchanged. The interval
                        // below is still recomputed from the current EndValue.
                        if (newValue != 0)
                        {
                            this.gScale.EndValue = newValue;
                            // The pointers move to the midpoint of the two link texts, not of
                            // gScale. For example, "0" and "100" give 50.
                            double pointerValue = (TLibrary.TConvert.ToDouble(this.MinValueLink) + TLibrary.TConvert.ToDouble(this.MaxValueLink)) * 0.5;
                            this.gRangePointer.Value = pointerValue;
                            this.gNeedlePointer.Value = pointerValue;
                        }

                        double ticksInterval = (this.gScale.EndValue - this.gScale.StartValue) / (this.majorTicksQuantity - 1);
                        this.gScale.Interval = this.RoundDown(ticksInterval, 3);

                        this.labelsCreated = 0;
                        this.gauge.LabelsCreated = 0;
                    }
                }
            }
        }

        /// <summary>
        /// The end position of the gauge axis.
        /// </summary>
        public string EndValue
        {
            set
            {
                // This writes the backing field only, so neither PropertyChanged nor the scale
                // update in MaxValueLink runs.
                this._maxValueLink = value;
            }
        }

        /// <summary>
        /// The end position of the gauge axis.
        /// </summary>
        public string RangeEndLink
        {
            set
            {
                // This writes the backing field only, so neither PropertyChanged nor the scale
                // update in MaxValueLink runs.
                this._maxValueLink = value;
            }
        }

        /// <summary>
        /// The font color of the gauge's value text.
        /// </summary>
        public Brush FontColor
        {
            set
            {
                // The header and centre texts carry their own Foreground, which takes precedence
                // over the value inherited from this control.
                this.Foreground = value;
            }
        }

        /// <summary>
        /// The start angle of the axis arc.
        /// </summary>
        [DefaultValue(135d)]
        public double StartAngle
        {
            get
            {
                return this._startAngle;
            }

            set
            {
                if (this._startAngle != value)
                {
                    this._startAngle = value;
                    this.NotifyPropertyChanged("StartAngle");

                    this.gScale.StartAngle = value;
                }
            }
        }

        /// <summary>
        /// The angle of the axis arc.
        /// </summary>
        [DefaultValue(270d)]
        public double SweepAngle
        {
            get
            {
                return this._sweepAngle;
            }

            set
            {
                if (this._sweepAngle != value)
                {
                    this._sweepAngle = value;
                    this.NotifyPropertyChanged("SweepAngle");

                    this.gScale.SweepAngle = value;
                }
            }
        }

        /// <summary>
        /// Sweep angle for circular gauge scale.
        /// </summary>
        public string AxesEndAngle
        {
            set
            {
                this.EndAngle = TLibrary.TConvert.ToDouble(value);
            }
        }

        /// <summary>
        /// The end angle of the axis arc.
        /// </summary>
        public double EndAngle
        {
            set
            {
                double endAngle = value;
                // An end angle below the start wraps by a full turn. For example, start 135 and
                // end 45 give 405 - 135 = 270.
                if (this.StartAngle > endAngle)
                {
                    endAngle = endAngle + 360;
                }

                // Only gScale is written here, so the SweepAngle property keeps its stored value
                // and raises no notification.
                this.gScale.SweepAngle = endAngle - this.StartAngle;
            }
        }

        /// <summary>
        /// The thickness of the pointer.
        /// </summary>
        [DefaultValue("10")]
        public string PointerThicknessLink
        {
            get
            {
                return this._pointerThicknessLink;
            }

            set
            {
                if (this._pointerThicknessLink != value)
                {
                    this._pointerThicknessLink = value;
                    this.NotifyPropertyChanged("PointerThicknessLink");

                    double newValue = TLibrary.TConvert.ToDouble(value);

                    // A negative result leaves the stroke unchanged, although the text has already
                    // been stored and notified.
                    if (newValue < 0)
                    {
                        return;
                    }

                    if (this.gRangePointer != null)
                    {
                        this.gRangePointer.RangePointerStrokeThickness = newValue;
                    }
                }
            }
        }

        /// <summary>
        /// The thickness of the pointer.
        /// </summary>
        public string PointerThickness
        {
            set
            {
                this.PointerThicknessLink = value;
            }
        }

        /// <summary>
        /// The color of the pointer.
        /// </summary>
        [DefaultValue(typeof(SolidColorBrush), "#FF000090")]
        public Brush PointerStroke
        {
            get
            {
                return this.pointerColor;
            }

            set
            {
                if (this.pointerColor != value)
                {
                    this.pointerColor = value;

                    // One brush drives the stroke and knob of both pointers, so range and needle
                    // always share this colour until a theme change.
                    this.gRangePointer.RangePointerStroke = value;
                    this.gRangePointer.KnobStroke = value;
                    this.gRangePointer.KnobFill = value;

                    this.gNeedlePointer.NeedlePointerStroke = value;
                    this.gNeedlePointer.KnobStroke = value;
                    this.gNeedlePointer.KnobFill = value;

                    // The notification comes after all six pointer parts hold the new brush.
                    this.NotifyPropertyChanged("PointerStroke");
                }
            }
        }

        /// <summary>
        /// The color of the pointer.
        /// </summary>
        public Brush PointerColor
        {
            set
            {
                this.PointerStroke = value;
            }
        }

        /// <summary>
        /// The color of the pointer.
        /// </summary>
        public Brush PointerBarColor
        {
            set
            {
                this.PointerStroke = value;
            }
        }

        /// <summary>
        /// The thickness of the gauge background.
        /// </summary>
        [DefaultValue("20")]
        public string RimThicknessLink
        {
            get
            {
                return this._rimThicknessLink;
            }

            set
            {
                if (this._rimThicknessLink != value)
                {
                    this._rimThicknessLink = value;
                    this.NotifyPropertyChanged("RimThicknessLink");

                    double newValue = TLibrary.TConvert.ToDouble(value);

                    // A negative result leaves the rim unchanged, although the text has already
                    // been stored and notified.
                    if (newValue < 0)
                    {
                        return;
                    }

                    if (this.gScale != null)
                    {
                        this.gScale.RimStrokeThickness = newValue;
                    }
                }
            }
        }

        /// <summary>
        /// The thickness of the gauge background.
        /// </summary>
        public string RimThickness
        {
            set
            {
                this.RimThicknessLink = value;
            }
        }

        /// <summary>
        /// The color of the gauge background.
        /// </summary>
        [DefaultValue(typeof(SolidColorBrush), "#FF39B2C6")]
        public Brush RimStroke
        {
            get
            {
                return this.gScale.RimStroke;
            }

            set
            {
                if (this.gScale.RimStroke != value)
                {
                    this.gScale.RimStroke = value;
                    this.NotifyPropertyChanged("RimStroke");
                }
            }
        }

        /// <summary>
        /// The color of the gauge background.
        /// </summary>
        public Brush RimBackground
        {
            set
            {
                this.RimStroke = value;
            }
        }

        /// <summary>
        /// The color of the gauge background.
        /// </summary>
        public Brush RangeColor
        {
            set
            {
                this.RimStroke = value;
            }
        }

        /// <summary>
        /// The position of the gauge labels.
        /// </summary>
        [DefaultValue(LabelPosition.Inside)]
        public LabelPosition LabelPosition
        {
            get
            {
                return this._labelPosition;
            }

            set
            {
                if (this._labelPosition != value)
                {
                    this._labelPosition = value;

                    // This is mirrored to gScale only when the value differs from the stored one.
                    this.gScale.LabelPosition = value;

                    this.NotifyPropertyChanged("LabelPosition");
                }
            }
        }
    }
}
