/*
 * Draws a numeric value as seven-segment characters and binds it to a linked data expression.
 * SevenSegmentDisplay owns a Canvas and rebuilds it from scratch on every DrawCharacters call:
 * each character gets its own sub-canvas of lines, or dots for '.' and ','. TDigitalGauge keeps
 * the sizes, spacing and margin in backing fields and forwards each change to the display, which
 * redraws. EndInit replaces the display with a themed one wrapped in a Border. StartRuntime then
 * subscribes HandleTagEvent, which re-reads the linked value and redraws it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Threading.Tasks;
using static T.Toolkit.Wpf.WK;
using static T.Toolkit.TK;
using T.Toolkit;
using T.Toolkit.Wpf;

namespace T.Portable.Controls
{
    #region SevenSegmentDisplay
    /// <summary>
    /// Holds layout settings and a string. Only DrawCharacters turns them into child elements, so
    /// changing a property has no visible effect until it is called again.
    /// </summary>
    public class SevenSegmentDisplay
    {
        /// <summary>
        /// Created in the constructor and never replaced, so callers can place this same element
        /// once and keep getting redraws in it.
        /// </summary>
        public Canvas Canvas { get; private set; }
        public double CharacterHeight { get; set; }
        public double CharacterWidth { get; set; }
        public double Spacing { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Reads and writes go straight to the canvas, so setting Margin in an object initializer
        /// works because the canvas already exists by then.
        /// </summary>
        public Thickness Margin
        {
            get => Canvas?.Margin ?? new Thickness(0);
            set => Canvas.Margin = value;
        }
        public Brush CharacterStroke { get; set; } = new SolidColorBrush(Colors.Black); // Default stroke color

        /// <summary>
        /// Object initializer values are assigned after this constructor body runs, so the canvas
        /// starts at zero width and height here. DrawCharacters is what later sizes it.
        /// </summary>
        public SevenSegmentDisplay()
        {
            // Initialize canvas
            Canvas = new Canvas
            {
                Width = CharacterWidth,
                Height = CharacterHeight
            };

            Canvas.Margin = Margin;
        }

        public void DrawCharacters()
        {
            // Clear the canvas
            Canvas.Children.Clear();

            // Variable to store the offset for the next character
            double xOffset = 0;
            // With n characters this is CharacterWidth * n + (n - 1) * Spacing. For
            // example, three characters 30 wide with spacing 10 give 30 * 3 + 2 * 10 = 110. Value
            // must not be null. An empty string gives -Spacing, which Math.Max raises to 10.
            double width = CharacterWidth * Value.Length + (Value.Length - 1) * Spacing;
            Canvas.Width = Math.Max(10, width);
            Canvas.Height = CharacterHeight;
            // Draw each character in the value
            foreach (char c in Value)
            {
                // Unsupported characters come back as an empty canvas but still take a full
                // character slot, so they show as a gap.
                UIElement characterElement = DrawCharacter(c);
                Canvas.SetLeft(characterElement, xOffset);
                Canvas.Children.Add(characterElement);
                // Characters sit at CharacterWidth + Spacing intervals. For width 30 and spacing
                // 10, three characters start at x = 0, 40 and 80.
                xOffset += CharacterWidth + Spacing; // Move to the next character position
            }


        }

        // Method to draw a single character
        private UIElement DrawCharacter(char character)
        {
            // To store the characters
            Canvas characterCanvas = new Canvas
            {
                Width = CharacterWidth,
                Height = CharacterHeight
            };

            // The brush is read on every draw, so a new CharacterStroke shows on the next
            // DrawCharacters call.
            Brush brush = CharacterStroke;

            // Sets the stroke thickness of every segment and the dot diameter. It is fixed and
            // does not scale with the character size.
            double t = 5;

            // Index order is A to G, as described below. For example, '1' lights only B and C,
            // which gives indexes 1 and 2.
            bool[] segments = new bool[7]; // Seven segments A-G

            // Define segments for each character (7 segments A-G: top, top-right, bottom-right, bottom, bottom-left, top-left, middle)
            switch (character)
            {
                case '0':
                    segments = new bool[] { true, true, true, true, true, true, false };
                    break;
                case '1':
                    segments = new bool[] { false, true, true, false, false, false, false };
                    break;
                case '2':
                    segments = new bool[] { true, true, false, true, true, false, true };
                    break;
                case '3':
                    segments = new bool[] { true, true, true, true, false, false, true };
                    break;
                case '4':
                    segments = new bool[] { false, true, true, false, false, true, true };
                    break;
                case '5':
                    segments = new bool[] { true, false, true, true, false, true, true };
                    break;
                case '6':
                    segments = new bool[] { true, false, true, true, true, true, true };
                    break;
                case '7':
                    segments = new bool[] { true, true, true, false, false, false, false };
                    break;
                case '8':
                    segments = new bool[] { true, true, true, true, true, true, true };
                    break;
                case '9':
                    segments = new bool[] { true, true, true, true, false, true, true };
                    break;
                // Punctuation returns early and skips the segment drawing below, because it uses
                // no entries in the segment array.
                case '.':
                    // Draw the dot (bottom center of the display)
                    characterCanvas.Children.Add(
                        CreateDot(new Point(CharacterWidth / 2, CharacterHeight - (t * 2)), t, brush)
                    );

                    return characterCanvas;

                // A comma is the same dot as '.' plus a short vertical tail placed below it.
                case ',':
                    // Draw the dot (bottom center of the display)
                    characterCanvas.Children.Add(
                        CreateDot(new Point(CharacterWidth / 2, CharacterHeight - (t * 2)), t, brush)
                    );

                    characterCanvas.Children.Add(
                         CreateCommaTail(new Point(CharacterWidth / 2, CharacterHeight - t), t, brush));

                    return characterCanvas;

                // Any character other than a digit, '.' or ',' is handled here, including letters,
                // '-' and spaces.
                default:
                    return characterCanvas; // Return empty canvas for unsupported characters
            }



            // Draw segments based on the value
            if (segments[0]) // A (top)
                characterCanvas.Children.Add(
                    CreateSegment(new Point(0, 0), new Point(CharacterWidth, 0), t, brush)
                );

            // Segments are drawn along the edges of the character box. A WPF line stroke is
            // centred on its path, so half of the thickness, 2.5 with t = 5, extends outside the
            // box.
            if (segments[1]) // B (top right)
                characterCanvas.Children.Add(
                    CreateSegment(new Point(CharacterWidth, 0), new Point(CharacterWidth, CharacterHeight / 2), t, brush)
                );

            if (segments[2]) // C (bottom right)
                characterCanvas.Children.Add(
                    CreateSegment(new Point(CharacterWidth, CharacterHeight / 2), new Point(CharacterWidth, CharacterHeight), t, brush)
                );

            if (segments[3]) // D (bottom)
                characterCanvas.Children.Add(
                    CreateSegment(new Point(0, CharacterHeight), new Point(CharacterWidth, CharacterHeight), t, brush)
                );

            if (segments[4]) // E (bottom left)
                characterCanvas.Children.Add(
                    CreateSegment(new Point(0, CharacterHeight / 2), new Point(0, CharacterHeight), t, brush)
                );

            if (segments[5]) // F (top left)
                characterCanvas.Children.Add(
                    CreateSegment(new Point(0, 0), new Point(0, CharacterHeight / 2), t, brush)
                );

            // The middle segment sits exactly at half height, so it shares its end points with the
            // B/C and E/F joints.
            if (segments[6]) // G (middle)
                characterCanvas.Children.Add(
                    CreateSegment(new Point(0, CharacterHeight / 2), new Point(CharacterWidth, CharacterHeight / 2), t, brush)
                );

            return characterCanvas;
        }

        // Helper method to create a segment
        private Line CreateSegment(Point start, Point end, double thickness, Brush brush)
        {
            return new Line
            {
                X1 = start.X,
                Y1 = start.Y,
                X2 = end.X,
                Y2 = end.Y,
                StrokeThickness = thickness,
                Stroke = brush
            };
        }

        // Method to create a dot at a given position with a specified size
        private Ellipse CreateDot(Point center, double radius, Brush brush)
        {
            // The radius argument is used as the full width and height. The margin then shifts the
            // ellipse back by half of that, so it is centred on the point. With a 30×30 character
            // and t = 5, the centre (15, 20) gives a 5×5 ellipse at margin (12.5, 17.5).
            Ellipse dot = new Ellipse
            {
                Width = radius,
                Height = radius,
                Fill = brush,
                Margin = new Thickness(center.X - (radius / 2), center.Y - (radius / 2), 0, 0) // Positioning based on dot size
            };

            return dot;
        }

        /// <summary>
        /// Draws a vertical line from start down by twice the thickness. With height 30 and t = 5
        /// it runs from y 25 to y 35, so it ends below the character box.
        /// </summary>
        private Line CreateCommaTail(Point start, double thickness, Brush brush)
        {
            return new Line
            {
                X1 = start.X,
                Y1 = start.Y,
                X2 = start.X,
                Y2 = start.Y + (thickness * 2),
                StrokeThickness = thickness,
                Stroke = brush
            };
        }

    }


    #endregion

    /// <summary>
    /// A design-time and runtime gauge control. Its property setters push values into the current
    /// SevenSegmentDisplay, so they depend on a display instance always existing.
    /// </summary>
    public class TDigitalGauge : UserControl, IWKUpdateColors, INotifyPropertyChanged, IDisposable, IPortableControl
    {
        #region Properties
        SevenSegmentDisplay segments;
        Border border;
        /// <summary>
        /// The display's height is kept in sync from this field both in the constructor and in
        /// EndInit.
        /// </summary>
        public double _characterHeight = 30;
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [DefaultValue(30)]
        public double CharacterHeight
        {
            get
            {
                return _characterHeight;
            }
            set
            {
                // The equality check skips both the notification and the full redraw when the same
                // value is assigned again.
                if (_characterHeight != value)
                {
                    _characterHeight = value;
                    NotifyPropertyChanged();
                    // Before EndInit this updates the constructor's display, which is later
                    // discarded. The backing field is what carries the value into the rebuilt
                    // display.
                    segments.CharacterHeight = value;
                    segments.DrawCharacters();
                }
            }
        }
        string _designerText = "123";
        [DefaultValue("123")]
        public string DesignerText
        {
            get
            {

                return _designerText;
            }
            set
            {
                if (_designerText != value)
                {
                    _designerText = value;
                    NotifyPropertyChanged();
                    // This writes straight into the displayed value. At runtime it stays shown
                    // until the next HandleTagEvent overwrites it.
                    segments.Value = value;
                    segments.DrawCharacters();
                }
            }
        }

        double _characterWidth = 30;
        [DefaultValue(30)]
        public double CharacterWidth
        {
            get
            {
                return _characterWidth;
            }
            set
            {
                if (_characterWidth != value)
                {
                    _characterWidth = value;
                    NotifyPropertyChanged();
                    segments.CharacterWidth = value;
                    segments.DrawCharacters();
                }
            }
        }

        double _spacing = 10;
        [DefaultValue(5)]
        public double Spacing
        {
            get
            {
                return _spacing;
            }
            set
            {
                if (_spacing != value)
                {
                    _spacing = value;
                    NotifyPropertyChanged();
                    segments.Spacing = value;
                    segments.DrawCharacters();
                }
            }
        }

        Thickness _controlMargin = new Thickness(0);
        public Thickness ControlMargin
        {
            get
            {

                return _controlMargin;
            }
            set
            {
                if (_controlMargin != value)
                {
                    _controlMargin = value;
                    NotifyPropertyChanged();
                    // Goes through SevenSegmentDisplay.Margin to the canvas, so it offsets the
                    // digits inside the border.
                    segments.Margin = _controlMargin;
                    segments.DrawCharacters();
                }
            }
        }

        public double TopMargin
        {
            set
            {
            }
        }

        /// <summary>
        /// Makes EndInit idempotent. A second run would build another display and subscribe Loaded
        /// a second time.
        /// </summary>
        private bool endInitAlreadyRun;
        string _linkedValue = "";

        [DefaultValue("")]
        public string LinkedValue
        {
            get
            {

                return _linkedValue;
            }
            set
            {
                // Only stores the expression and notifies. The display changes only when
                // HandleTagEvent next runs and parses it.
                if (_linkedValue != value)
                {
                    _linkedValue = value;
                    NotifyPropertyChanged();
                }
            }
        }
        #endregion
        /// <summary>
        /// Gives the property setters a display to write to before EndInit. Without it, their
        /// segments dereferences would throw.
        /// </summary>
        public TDigitalGauge()
        {
            segments = new SevenSegmentDisplay() { CharacterHeight = _characterHeight, CharacterWidth = _characterWidth, Spacing = _spacing, Value = "123" };
        }
        public void EndInit()
        {
            if (endInitAlreadyRun)
                return;
            endInitAlreadyRun = true;

            WK.EndInit(this);

            // The display is rebuilt from the backing fields, so sizes and margin set before
            // EndInit carry over. Value goes back to "123" and the stroke takes the Arg theme colour.
            segments = new SevenSegmentDisplay() { CharacterHeight = _characterHeight, CharacterWidth = _characterWidth, Spacing = _spacing, Margin = _controlMargin, Value = "123", CharacterStroke = new SolidColorBrush(WK.GetThemeColor(eTKBrush.Arg)) };
            // Centring the canvas inside the border keeps the digits centred when the control is
            // larger than the drawn width.
            segments.Canvas.VerticalAlignment = VerticalAlignment.Center;
            segments.Canvas.HorizontalAlignment = HorizontalAlignment.Center;
            border = new Border() { Child = segments.Canvas, BorderThickness = new Thickness(1), BorderBrush = new SolidColorBrush(WK.GetThemeColor(eTKBrush.Background)) };
            // From here on the rendered content is this new display. The constructor's instance is
            // no longer shown.
            Content = border;

            Loaded += TDigitalGauge_Loaded;

        }

        private void TDigitalGauge_Loaded(object sender, RoutedEventArgs e)
        {
            // A non-null Foreground replaces the theme stroke set in EndInit. It takes effect on
            // the next redraw, such as the one below in design mode.
            Brush brush = Foreground;
            if (brush != null)
                segments.CharacterStroke = brush;


            // Outside design mode nothing is drawn here; StartRuntime's first HandleTagEvent
            // draws the value.
            if (WK.IsDesignMode)
            {
                segments.Value = DesignerText;
                segments.DrawCharacters();
            }

        }

        private bool IsStaticValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            if (value.Contains("@"))
                return false;
            if (value.Contains("{") && value.Contains("}"))
                return false;

            return true;
        }

        public void UpdateColors()
        {
        }

        /// <summary>
        /// Loads the control's embedded PNG resource through WK.GetImageFromUri.
        /// </summary>
        public static byte[] GetImage()
        {
            return WK.GetImageFromUri("pack://application:,,,/T.Portable.Controls.TDigitalGauge;component/TDigitalGauge.png");
        }

        /// <summary>
        /// Returns no configuration control for this gauge.
        /// </summary>
        public IControlConfig GetConfigControl()
        {
            return null;
        }

        public void Dispose()
        {
        }

        public void StartRuntime()
        {
            UpdateColors();

            // Parses the trimmed expression. A null result means there is nothing to subscribe to.
            ObjectReference reference = ObjectReference.ParseExpression(LinkedValue.Trim());
            // The subscription is skipped while a report is updating or when parsing failed. The
            // queued call below still runs in both cases.
            if (WK.IsUpdatingReport == false && reference != null)
                reference.RegisterEvent(HandleTagEvent);
            // Queued once, so the current value shows without waiting for a change.
            ObjectReference.AddEventToExecute(HandleTagEvent);
        }

        /// <summary>
        /// Parses LinkedValue again on each call, so it always follows the current expression
        /// rather than the one seen by StartRuntime.
        /// </summary>
        public async Task HandleTagEvent()
        {
            try
            {
                ObjectReference reference = ObjectReference.ParseExpression(LinkedValue.Trim());
                if (reference != null)
                {
                    // The linked value is converted to text, and only digits, '.' and ',' render
                    // visibly. Any other characters become blank slots.
                    segments.Value = To<string>(await reference.GetValueAsync());
                    segments.DrawCharacters();
                }
            }
            catch (Exception ex)
            {
                // Failures while reading or drawing are logged and not rethrown, so one bad update
                // does not stop later events.
                WK.ExceptionLog(ex);
            }
        }
        #region Labels, tokens and clipboard
        public void OnFinishClipboardCopy()
        {
            // Passes the expression through the toolkit's copy post-processing and stores the
            // result through the setter, which raises PropertyChanged.
            LinkedValue = WK.OnFinishClipboardCopy(LinkedValue);
        }

        public void OnFinishClipboardPaste()
        {
            LinkedValue = WK.OnFinishClipboardPaste(LinkedValue);
        }

        public void GetStrings(object replaceControl)
        {
        }

        public void ApplyStrings(object replaceControl)
        {
        }

        public void GetLabels(object symbol)
        {
            GetLabel(symbol, LinkedValue, eFieldTypeTk.Tag);
        }

        public void ResolveLabels(object symbol)
        {
            // Passed by ref on the backing field, so a resolved label changes LinkedValue without
            // raising PropertyChanged.
            ResolveLabel(symbol, ref _linkedValue, eFieldTypeTk.Tag);
        }

        public void GetTokens(object symbol)
        {
            WK.GetTokens(symbol, LinkedValue, eFieldTypeTk.Tag);
        }

        public void ApplyTokens(object symbol)
        {
            // The token result is assigned through the setter, so bindings see the change.
            LinkedValue = WK.ApplyTokens(symbol, LinkedValue, eFieldTypeTk.Tag);
        }

        #endregion
        public void OnStartClipboardCopy()
        {
            LinkedValue = WK.OnStartClipboardCopy(LinkedValue);
        }

        public void OnBeginSave()
        {

        }

        public void OnSave(int displayId, object el)
        {
            // The start and finish copy steps run back to back on LinkedValue, so the saved link
            // is the fully processed text.
            OnStartClipboardCopy();
            OnFinishClipboardCopy();

            // SaveStart is called before SaveLink, and the link is saved under the name
            // "LinkedValue".
            SaveHelper.SaveStart(displayId, el);

            SaveHelper.SaveLink(LinkedValue, "LinkedValue");
        }
    }
}
