/*
 * Runtime side of the gauge. StartRuntime applies theme colours, parses each link property into an
 * ObjectReference field and registers HandleTagEvent on each reference it obtains, unless a report
 * update is in progress. HandleTagEvent reads the current values and pushes them into the header,
 * scale, pointers and ranges, normalising the scale limits and clamping the pointer on every call.
 * Dispose removes the theme handler that EndInit attaches and releases the references StartRuntime
 * filled in.
 */
using System;
using System.Threading.Tasks;

using T.Library;
using T.Toolkit;
using T.Toolkit.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace T.Portable.Controls
{
    public partial class TRangeCircularGauge
    {
        public void StartRuntime()
        {
            this.UpdateColors();

            try
            {
                // The header is parsed as a string reference from the untokenized text with
                // surrounding double quotes stripped; the numeric links go through ParseExpression
                // instead. A null result means no live source, and the header keeps its current
                // text.
                headerRun = ObjectReference.ParseString(WK.UntokenizeObjectName(this.HeaderLink).Trim('"'));

                // The handler is attached only when no report update is running. The reference is
                // stored either way, so HandleTagEvent still reads it.
                if (!WK.IsUpdatingReport && headerRun != null)
                {
                    headerRun.RegisterEvent(HandleTagEvent);
                }

                linkedValueRun = ObjectReference.ParseExpression(this.LinkedValue.Trim());

                if (!WK.IsUpdatingReport && linkedValueRun != null)
                {
                    linkedValueRun.RegisterEvent(HandleTagEvent);
                }

                minValueRun = ObjectReference.ParseExpression(this.MinValueLink.Trim());

                if (!WK.IsUpdatingReport && minValueRun != null)
                {
                    minValueRun.RegisterEvent(HandleTagEvent);
                }

                maxValueRun = ObjectReference.ParseExpression(this.MaxValueLink.Trim());

                if (!WK.IsUpdatingReport && maxValueRun != null)
                {
                    maxValueRun.RegisterEvent(HandleTagEvent);
                }

                // The rim and range links are passed as stored, without the Trim applied to min,
                // max and linked value.
                rimThicknessRun = ObjectReference.ParseExpression(this.RimThicknessLink);

                if (!WK.IsUpdatingReport && rimThicknessRun != null)
                {
                    rimThicknessRun.RegisterEvent(HandleTagEvent);
                }

                range1Run = ObjectReference.ParseExpression(this.Range1Link);

                if (!WK.IsUpdatingReport && range1Run != null)
                {
                    range1Run.RegisterEvent(HandleTagEvent);
                }

                range2Run = ObjectReference.ParseExpression(this.Range2Link);

                if (!WK.IsUpdatingReport && range2Run != null)
                {
                    range2Run.RegisterEvent(HandleTagEvent);
                }

                range3Run = ObjectReference.ParseExpression(this.Range3Link);

                if (!WK.IsUpdatingReport && range3Run != null)
                {
                    range3Run.RegisterEvent(HandleTagEvent);
                }

                range4Run = ObjectReference.ParseExpression(this.Range4Link);

                if (!WK.IsUpdatingReport && range4Run != null)
                {
                    range4Run.RegisterEvent(HandleTagEvent);
                }

                range5Run = ObjectReference.ParseExpression(this.Range5Link);

                if (!WK.IsUpdatingReport && range5Run != null)
                {
                    range5Run.RegisterEvent(HandleTagEvent);
                }

                // Once all references are parsed, HandleTagEvent is handed to
                // ObjectReference.AddEventToExecute a single time, whichever references exist.
                ObjectReference.AddEventToExecute(this.HandleTagEvent);
            }
            catch (Exception ex)
            {
                // An exception ends the setup at that point and is logged. References parsed
                // before it stay registered, and later fields keep whatever they held.
                WK.ExceptionLog(ex);
            }
        }

        /// <summary>
        /// Releases every reference that StartRuntime created, and the theme handler.
        /// </summary>
        public void Dispose()
        {
            WK.RuntimeThemeChanged -= WK_RuntimeThemeChanged;
            WK.Dispose(ref headerRun);
            WK.Dispose(ref minValueRun);
            WK.Dispose(ref maxValueRun);
            WK.Dispose(ref linkedValueRun);
            WK.Dispose(ref rimThicknessRun);
            WK.Dispose(ref range1Run);
            WK.Dispose(ref range2Run);
            WK.Dispose(ref range3Run);
            WK.Dispose(ref range4Run);
            WK.Dispose(ref range5Run);
        }

        #region Event Execution

        /// <summary>
        /// Filled by StartRuntime. A null field means that link had no runtime source, and
        /// HandleTagEvent skips it.
        /// </summary>
        public ObjectReference headerRun;

        public ObjectReference centerTextRun;

        public ObjectReference linkedValueRun;

        public ObjectReference minValueRun;

        public ObjectReference maxValueRun;

        public ObjectReference rimThicknessRun;

        //range1
        public ObjectReference range1Run;

        //range2
        public ObjectReference range2Run;

        //range3
        public ObjectReference range3Run;

        //range4
        public ObjectReference range4Run;

        //range5
        public ObjectReference range5Run;
        /// <summary>
        /// Execute Tag events
        /// </summary>
        /// <returns></returns>
        public async Task HandleTagEvent()
        {
            
            try
            {
                if (headerRun != null)
                    this.gHeader.Text = TK.To<string>(await headerRun.GetValueAsync());

                // Both limits are read before the checks below, so the swap and the equal-limit
                // fix work on current values.
                if (minValueRun != null)
                {
                    gScale.StartValue = TK.To<double>(await minValueRun.GetValueAsync());
                }

                if (maxValueRun != null)
                {
                    gScale.EndValue = TK.To<double>(await maxValueRun.GetValueAsync());
                }

                // Reversed limits are swapped; for example, min 100 and max 0 become a 0..100
                // scale.
                if (gScale.StartValue > gScale.EndValue)
                {
                    var start = gScale.StartValue;
                    gScale.StartValue = gScale.EndValue;
                    gScale.EndValue = start;
                }

                // Equal limits would give a zero span and a zero tick spacing, so the end is
                // pushed up one unit: 50 and 50 become 50..51.
                if (gScale.StartValue == gScale.EndValue)
                    gScale.EndValue = gScale.StartValue + 1;

                // ScaleInterval is a tick count and is bounded here. A value of 15 or more becomes
                // 11, a value of 2 or less becomes 2, and values between pass through unchanged.
                majorTicksQuantity = this.ScaleInterval;

                majorTicksQuantity = majorTicksQuantity >= 15 ? 11 : majorTicksQuantity;

                if (majorTicksQuantity <= 2)
                {
                    majorTicksQuantity = 2;
                }

                Gauge.LabelsQuantity = TConvert.ToInt(majorTicksQuantity);

                // Spacing between major ticks is the span divided by (count - 1). On 0..100 with
                // 10 ticks that is 100/9 = 11.111..., stored as 11.111 by RoundDown; with 11 ticks
                // it is exactly 10.
                var interval = (gScale.EndValue - gScale.StartValue) / (majorTicksQuantity - 1);

                gScale.Interval = RoundDown(interval, 3);

                // The rim thickness is also copied to every range stroke, so the bands keep the
                // rim's width.
                if (rimThicknessRun != null)
                {
                    gScale.RimStrokeThickness = TK.To<double>(await rimThicknessRun.GetValueAsync());

                    gRange1.StrokeThickness = gScale.RimStrokeThickness;
                    gRange2.StrokeThickness = gScale.RimStrokeThickness;
                    gRange3.StrokeThickness = gScale.RimStrokeThickness;
                    gRange4.StrokeThickness = gScale.RimStrokeThickness;
                    gRange5.StrokeThickness = gScale.RimStrokeThickness;
                }

                if (linkedValueRun != null)
                {
                    gScale.Pointers[0].Value = TK.To<double>(await linkedValueRun.GetValueAsync());
                }

                // The pointer is clamped after the limits are settled: 120 on a 0..100 scale shows
                // as 100, and -5 shows as 0.
                if (gScale.Pointers[0].Value < gScale.StartValue)
                {
                    gScale.Pointers[0].Value = gScale.StartValue;
                }

                if (gScale.Pointers[0].Value > gScale.EndValue)
                {
                    gScale.Pointers[0].Value = gScale.EndValue;
                }

                // The second needle, when it is on the scale, copies the clamped value.
                if (gScale.Pointers.Count > 1)
                {
                    gScale.Pointers[1].Value = gScale.Pointers[0].Value;
                }

                // Each range end becomes the next range's start, so the five bands stay
                // contiguous, and range 1 always starts at the scale start. A null reference
                // leaves that boundary at its earlier value; without range2Run, gRange2 keeps its
                // previous end.
                if (range1Run != null)
                {
                    gRange1.StartValue = gScale.StartValue;
                    double end = TK.To<double>(await range1Run.GetValueAsync());
                    gRange1.EndValue = end;
                    gRange2.StartValue = end;
                }

                if (range2Run != null)
                {
                    double end = TK.To<double>(await range2Run.GetValueAsync());
                    gRange2.EndValue = end;
                    gRange3.StartValue = end;
                }

                if (range3Run != null)
                {
                    double end = TK.To<double>(await range3Run.GetValueAsync());
                    gRange3.EndValue = end;
                    gRange4.StartValue = end;
                }

                if (range4Run != null)
                {
                    double end = TK.To<double>(await range4Run.GetValueAsync());
                    gRange4.EndValue = end;
                    gRange5.StartValue = end;
                }

                if (range5Run != null)
                {
                    double end = TK.To<double>(await range5Run.GetValueAsync());
                    gRange5.EndValue = end;
                }
            }
            catch (Exception ex)
            {
                // A failure in any GetValueAsync call or conversion is logged. Values set before
                // the failure keep their new state, and the rest keep the old one.
                T.Toolkit.Wpf.WK.ExceptionLog(ex);
            }
        }
        #endregion Event Execution
    }
}
