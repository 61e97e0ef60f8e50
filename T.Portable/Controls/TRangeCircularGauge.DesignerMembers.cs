/*
 * Designer-side and persistence members for the range gauge. The localization pair acts only on a
 * static header. The label, token and clipboard methods pass the same ten link strings through
 * matching WK calls: min, max, linked value, header, rim thickness and the five range bounds.
 * OnSave runs both clipboard-copy passes before writing each link under its saved name.
 * UpdateGridContent places the header and the gauge in two grid rows. RoundDown sets tick spacing,
 * and IsStaticValue tells literal text from a link expression.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using T.Toolkit;
using T.Toolkit.Wpf;
using T.Library;

using System.Windows;

using T.Portable.Components.Gauges;

namespace T.Portable.Controls
{
    public partial class TRangeCircularGauge
    {
        #region Localization


        /// <summary>
        /// Runs only for a static header, meaning non-blank with no '@' or '{'. A dynamic header is
        /// handled only by the label and token methods below, which treat it as an
        /// HtmlStringExpression.
        /// </summary>
        public void GetStrings(object replaceControl)
        {
            if (HasStaticHeader)
                WK.GetStrings(replaceControl, _headerLink, eFieldTypeTk.HtmlString);
        }

        /// <summary>
        /// The backing field is passed by ref, so a replacement string lands in _headerLink without
        /// going through the HeaderLink setter. PropertyChanged is not raised here and gHeader.Text
        /// is not refreshed.
        /// </summary>
        public void ApplyStrings(object replaceControl)
        {
            if (HasStaticHeader)
                WK.ApplyStrings(replaceControl, ref _headerLink, eFieldTypeTk.HtmlString);
        }

        #endregion Localization

        #region Labels & Tokens

        /// <summary>
        /// Visits the same ten links, in the same order and with the same field types, as
        /// ResolveLabels, GetTokens, ApplyTokens and the clipboard methods. A new link property has
        /// to be added to all of them and to OnSave. CenterTextLink is not among the ten.
        /// </summary>
        public void GetLabels(object symbol)
        {
            WK.GetLabel(symbol, this.MinValueLink, eFieldTypeTk.JavascriptExpression);
            WK.GetLabel(symbol, this.MaxValueLink, eFieldTypeTk.JavascriptExpression);
            WK.GetLabel(symbol, this.LinkedValue, eFieldTypeTk.HtmlValueExpression);
            WK.GetLabel(symbol, this.HeaderLink, eFieldTypeTk.HtmlStringExpression);
            WK.GetLabel(symbol, this.RimThicknessLink, eFieldTypeTk.JavascriptExpression);
            WK.GetLabel(symbol, this.Range1Link, eFieldTypeTk.JavascriptExpression);
            WK.GetLabel(symbol, this.Range2Link, eFieldTypeTk.JavascriptExpression);
            WK.GetLabel(symbol, this.Range3Link, eFieldTypeTk.JavascriptExpression);
            WK.GetLabel(symbol, this.Range4Link, eFieldTypeTk.JavascriptExpression);
            WK.GetLabel(symbol, this.Range5Link, eFieldTypeTk.JavascriptExpression);
        }

        /// <summary>
        /// Unlike ApplyTokens, this writes the backing fields by ref, so the setters are skipped.
        /// No change notification is raised, and scale limits, pointer values, range bounds and rim
        /// thickness are not recomputed from the resolved strings.
        /// </summary>
        public void ResolveLabels(object symbol)
        {
            WK.ResolveLabel(symbol, ref _minValueLink, eFieldTypeTk.JavascriptExpression);
            WK.ResolveLabel(symbol, ref _maxValueLink, eFieldTypeTk.JavascriptExpression);
            WK.ResolveLabel(symbol, ref _linkedValue, eFieldTypeTk.HtmlValueExpression);
            WK.ResolveLabel(symbol, ref _headerLink, eFieldTypeTk.HtmlStringExpression);
            WK.ResolveLabel(symbol, ref _rimThicknessLink, eFieldTypeTk.JavascriptExpression);
            WK.ResolveLabel(symbol, ref _range1Link, eFieldTypeTk.JavascriptExpression);
            WK.ResolveLabel(symbol, ref _range2Link, eFieldTypeTk.JavascriptExpression);
            WK.ResolveLabel(symbol, ref _range3Link, eFieldTypeTk.JavascriptExpression);
            WK.ResolveLabel(symbol, ref _range4Link, eFieldTypeTk.JavascriptExpression);
            WK.ResolveLabel(symbol, ref _range5Link, eFieldTypeTk.JavascriptExpression);
        }

        /// <summary>
        /// The strings are passed by value and nothing is assigned back, so every link property
        /// keeps its current value.
        /// </summary>
        public void GetTokens(object symbol)
        {
            WK.GetTokens(symbol, this.MinValueLink, eFieldTypeTk.JavascriptExpression);
            WK.GetTokens(symbol, this.MaxValueLink, eFieldTypeTk.JavascriptExpression);
            WK.GetTokens(symbol, this.LinkedValue, eFieldTypeTk.HtmlValueExpression);
            WK.GetTokens(symbol, this.HeaderLink, eFieldTypeTk.HtmlStringExpression);
            WK.GetTokens(symbol, this.RimThicknessLink, eFieldTypeTk.JavascriptExpression);
            WK.GetTokens(symbol, this.Range1Link, eFieldTypeTk.JavascriptExpression);
            WK.GetTokens(symbol, this.Range2Link, eFieldTypeTk.JavascriptExpression);
            WK.GetTokens(symbol, this.Range3Link, eFieldTypeTk.JavascriptExpression);
            WK.GetTokens(symbol, this.Range4Link, eFieldTypeTk.JavascriptExpression);
            WK.GetTokens(symbol, this.Range5Link, eFieldTypeTk.JavascriptExpression);
        }

        /// <summary>
        /// Each result is assigned through the public property, so the setters run. For example, a
        /// new MaxValueLink moves the scale end and recentres the pointers, and a new HeaderLink
        /// updates gHeader.Text. A setter does nothing when the string comes back unchanged.
        /// </summary>
        public void ApplyTokens(object symbol)
        {
            this.MinValueLink = WK.ApplyTokens(symbol, this.MinValueLink, eFieldTypeTk.JavascriptExpression);
            this.MaxValueLink = WK.ApplyTokens(symbol, this.MaxValueLink, eFieldTypeTk.JavascriptExpression);
            this.LinkedValue = WK.ApplyTokens(symbol, this.LinkedValue, eFieldTypeTk.HtmlValueExpression);
            this.HeaderLink = WK.ApplyTokens(symbol, this.HeaderLink, eFieldTypeTk.HtmlStringExpression);
            this.RimThicknessLink = WK.ApplyTokens(symbol, this.RimThicknessLink, eFieldTypeTk.JavascriptExpression);
            this.Range1Link = WK.ApplyTokens(symbol, this.Range1Link, eFieldTypeTk.JavascriptExpression);
            this.Range2Link = WK.ApplyTokens(symbol, this.Range2Link, eFieldTypeTk.JavascriptExpression);
            this.Range3Link = WK.ApplyTokens(symbol, this.Range3Link, eFieldTypeTk.JavascriptExpression);
            this.Range4Link = WK.ApplyTokens(symbol, this.Range4Link, eFieldTypeTk.JavascriptExpression);
            this.Range5Link = WK.ApplyTokens(symbol, this.Range5Link, eFieldTypeTk.JavascriptExpression);
        }

        /// <summary>
        /// Rewrites each link through its setter with the value WK returns. OnSave calls this
        /// directly after OnStartClipboardCopy.
        /// </summary>
        public void OnFinishClipboardCopy()
        {
            MinValueLink = WK.OnFinishClipboardCopy(MinValueLink);
            MaxValueLink = WK.OnFinishClipboardCopy(MaxValueLink);
            LinkedValue = WK.OnFinishClipboardCopy(LinkedValue);
            HeaderLink = WK.OnFinishClipboardCopy(HeaderLink);
            RimThicknessLink = WK.OnFinishClipboardCopy(RimThicknessLink);
            Range1Link = WK.OnFinishClipboardCopy(Range1Link);
            Range2Link = WK.OnFinishClipboardCopy(Range2Link);
            Range3Link = WK.OnFinishClipboardCopy(Range3Link);
            Range4Link = WK.OnFinishClipboardCopy(Range4Link);
            Range5Link = WK.OnFinishClipboardCopy(Range5Link);
        }

        /// <summary>
        /// Each pasted link goes back through its setter, so design-time side effects follow the
        /// pasted strings: scale limits, design-mode range bounds and rim thickness.
        /// </summary>
        public void OnFinishClipboardPaste()
        {
            MinValueLink = WK.OnFinishClipboardPaste(MinValueLink);
            MaxValueLink = WK.OnFinishClipboardPaste(MaxValueLink);
            LinkedValue = WK.OnFinishClipboardPaste(LinkedValue);
            HeaderLink = WK.OnFinishClipboardPaste(HeaderLink);
            RimThicknessLink = WK.OnFinishClipboardPaste(RimThicknessLink);
            Range1Link = WK.OnFinishClipboardPaste(Range1Link);
            Range2Link = WK.OnFinishClipboardPaste(Range2Link);
            Range3Link = WK.OnFinishClipboardPaste(Range3Link);
            Range4Link = WK.OnFinishClipboardPaste(Range4Link);
            Range5Link = WK.OnFinishClipboardPaste(Range5Link);
        }

        /// <summary>
        /// First of the two copy passes. OnSave relies on it running before OnFinishClipboardCopy.
        /// </summary>
        public void OnStartClipboardCopy()
        {
            MinValueLink = WK.OnStartClipboardCopy(MinValueLink);
            MaxValueLink = WK.OnStartClipboardCopy(MaxValueLink);
            LinkedValue = WK.OnStartClipboardCopy(LinkedValue);
            HeaderLink = WK.OnStartClipboardCopy(HeaderLink);
            RimThicknessLink = WK.OnStartClipboardCopy(RimThicknessLink);
            Range1Link = WK.OnStartClipboardCopy(Range1Link);
            Range2Link = WK.OnStartClipboardCopy(Range2Link);
            Range3Link = WK.OnStartClipboardCopy(Range3Link);
            Range4Link = WK.OnStartClipboardCopy(Range4Link);
            Range5Link = WK.OnStartClipboardCopy(Range5Link);
        }


        #endregion Labels & Tokens

        #region OnSave

        /// <summary>
        /// Both copy passes run over every link before saving, so the strings written below have
        /// gone through the same start and finish steps as a clipboard copy. SaveStart must precede
        /// the SaveLink calls. Saved names differ from property names: MinValueLink is saved as
        /// RangeStart, MaxValueLink as RangeEnd and HeaderLink as Title.
        /// </summary>
        public void OnSave(int displayId, object el)
        {
            OnStartClipboardCopy();
            OnFinishClipboardCopy();

            WK.SaveHelper.SaveStart(displayId, el);

            WK.SaveHelper.SaveLink(LinkedValue, "LinkedValue");
            WK.SaveHelper.SaveLink(MinValueLink, "RangeStart");
            WK.SaveHelper.SaveLink(MaxValueLink, "RangeEnd");
            WK.SaveHelper.SaveLink(HeaderLink, "Title");
            WK.SaveHelper.SaveLink(RimThicknessLink, "RimThickness");
            WK.SaveHelper.SaveLink(Range1Link, "Range1");
            WK.SaveHelper.SaveLink(Range2Link, "Range2");
            WK.SaveHelper.SaveLink(Range3Link, "Range3");
            WK.SaveHelper.SaveLink(Range4Link, "Range4");
            WK.SaveHelper.SaveLink(Range5Link, "Range5");

            // Only a static header is registered as localizable, and only while Localize is on. A
            // dynamic header is saved solely as the Title link.
            if (HasStaticHeader && _localize)
                WK.SaveHelper.AddLocalizableString(_headerLink);
        }
        #endregion OnSave

        /// <summary>
        /// Rebuilds the two-row layout from scratch on each call. The constructor calls it once and
        /// HeaderAlignment calls it on every change. Both collections are cleared first because a
        /// WPF element can have only one parent: re-adding gauge or gHeader while they are still
        /// children would throw, and rows would otherwise accumulate.
        /// </summary>
        private void UpdateGridContent()
        {
            mainGrid.Children.Clear();
            mainGrid.RowDefinitions.Clear();

            // These defaults stay in force for any alignment not matched below. The header goes in
            // row 1 and the gauge in row 0, with row 0 sized Auto and row 1 taking the remaining
            // space.
            GridUnitType firstRowHeight = GridUnitType.Auto, secondRowHeight = GridUnitType.Star;
            int headerRow = 1, gaugeRow = 0;
            HorizontalAlignment headerHorizontalAlignment = HorizontalAlignment.Center;
            switch (HeaderAlignment)
            {
                // Top cases put the header in the Auto row sized to its text, and the gauge in the
                // Star row that takes the remaining height.
                case TK.eTkHeaderAlignment.Top:
                case TK.eTkHeaderAlignment.TopLeft:
                case TK.eTkHeaderAlignment.TopRight:
                    headerRow = 0; gaugeRow = 1;
                    firstRowHeight = GridUnitType.Auto; secondRowHeight = GridUnitType.Star;
                    headerHorizontalAlignment = HorizontalAlignment.Center;
                    if (HeaderAlignment == TK.eTkHeaderAlignment.TopLeft) headerHorizontalAlignment = HorizontalAlignment.Left;
                    if (HeaderAlignment == TK.eTkHeaderAlignment.TopRight) headerHorizontalAlignment = HorizontalAlignment.Right;
                    break;
                // Bottom cases swap the rows: the gauge goes in Star row 0 and the header in Auto
                // row 1.
                case TK.eTkHeaderAlignment.Bottom:
                case TK.eTkHeaderAlignment.BottomLeft:
                case TK.eTkHeaderAlignment.BottomRight:
                    headerRow = 1; gaugeRow = 0;
                    headerHorizontalAlignment = HorizontalAlignment.Center;
                    firstRowHeight = GridUnitType.Star; secondRowHeight = GridUnitType.Auto;
                    if (HeaderAlignment == TK.eTkHeaderAlignment.BottomLeft) headerHorizontalAlignment = HorizontalAlignment.Left;
                    if (HeaderAlignment == TK.eTkHeaderAlignment.BottomRight) headerHorizontalAlignment = HorizontalAlignment.Right;
                    break;
            }

            // Both rows use a factor of 1, and exactly one of them is Star, so that row alone
            // receives the leftover height.
            mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, firstRowHeight) });
            mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, secondRowHeight) });

            mainGrid.Children.Add(gauge);
            Grid.SetRow(gauge, gaugeRow);

            mainGrid.Children.Add(gHeader);
            Grid.SetRow(gHeader, headerRow);
            gHeader.HorizontalAlignment = headerHorizontalAlignment;

            // The same mainGrid instance is reused on every rebuild and set as the control's
            // content.
            this.Content = mainGrid;
        }

        /// <summary>
        /// Truncates toward zero rather than rounding to nearest. RoundDown(11.11119, 3) scales to
        /// 11111.19, truncates to 11111 and returns 11.111. RoundDown(-1.2345, 3) returns -1.234.
        /// digits is a power of ten, so 0 keeps whole units.
        /// </summary>
        public double RoundDown(double value, double digits)
        {
            double factor = Math.Pow(10, digits);
            return Math.Truncate(value * factor) / factor;
        }

        /// <summary>
        /// Applies the same test HasDynamicHeader uses for the header. Null or empty is not static,
        /// and any '@' or '{' marks a link expression rather than literal text.
        /// </summary>
        bool IsStaticValue(string value)
        {
              if (string.IsNullOrEmpty(value))
                return false;
            if (value.Contains("@") || value.Contains("{"))
                return false;
            return true;
        }
    }
}
