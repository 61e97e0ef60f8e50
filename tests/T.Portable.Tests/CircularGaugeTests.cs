/*
 * Runs each circular gauge control the way the host would: tags are set through Host.Tag, the
 * control is started or shown, and the assertions read the gauge's settings by path from the
 * object Host.Ej2 returns, or read the control's Scale, Pointer and header TextBlock directly.
 * Assertions follow a later Host.Tag call with no wait in between, so a tag write must reach the
 * gauge synchronously. WK.IsDesignMode and the runtime theme event are static and shared by all
 * tests, so the tests that change design mode restore it in finally.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using T.Portable.Components.Gauges;
using T.Portable.Controls;
using T.Toolkit;
using T.Toolkit.Wpf;
using Xunit;

namespace T.Portable.Tests
{
    /// <summary>The six circular gauges, each run as the host runs it.</summary>
    public class CircularGaugeTests
    {
        /// <summary>
        /// The header is read as a child of the control's root Grid, at index 1 unless another
        /// index is given; the explicit cast throws if a different element sits there.
        /// </summary>
        static TextBlock Header(UserControl control, int index = 1) => (TextBlock)((Grid)control.Content).Children[index];

        [Fact]
        public void CircularGaugeFollowsItsLinkedValueLimitsHeaderAndThickness()
        {
            Host.Tag("Tank.Name", "Tank 1");
            Host.Tag("Tank.Level", 42);
            // Min 200 is above Max 0, yet the assertions below expect the axis to run from 0 to
            // 200, so the two limits are put in order rather than rejected.
            Host.Tag("Tank.Min", 200);
            Host.Tag("Tank.Max", 0);
            Host.Tag("Tank.Needle", 6);
            // RimThicknessLink is a plain constant, "7", while the other links name tags, so both
            // kinds of link must reach the gauge.
            var control = Host.Start(new TCircularGauge { HeaderLink = "@Tank.Name", LinkedValue = "@Tank.Level", MinValueLink = "@Tank.Min",
                                                          MaxValueLink = "@Tank.Max", PointerThicknessLink = "@Tank.Needle", RimThicknessLink = "7" });
            object gauge = Host.Ej2(control.Gauge);

            Assert.Equal("Tank 1", Header(control).Text);
            Assert.Equal(0, Host.Number(gauge, "axes[0].minimum"));
            Assert.Equal(200, Host.Number(gauge, "axes[0].maximum"));
            Assert.Equal(20, Host.Number(gauge, "axes[0].majorTicks.interval"));
            Assert.Equal(7, Host.Number(gauge, "axes[0].lineStyle.width"));
            // One reading drives two pointers, and both take the value and the linked pointer
            // thickness of 6.
            Assert.Equal(42, Host.Number(gauge, "axes[0].pointers[0].value"));
            Assert.Equal(42, Host.Number(gauge, "axes[0].pointers[1].value"));
            Assert.Equal(6, Host.Number(gauge, "axes[0].pointers[0].pointerWidth"));
            Assert.Equal(6, Host.Number(gauge, "axes[0].pointers[1].pointerWidth"));

            // 250 is above the maximum of 200, so both pointers are expected to stop at 200 while
            // the axis limits stay the same.
            Host.Tag("Tank.Level", 250);
            Assert.Equal(200, Host.Number(gauge, "axes[0].pointers[0].value"));
            Assert.Equal(200, Host.Number(gauge, "axes[0].pointers[1].value"));

            // Both limits at 0 would give an empty range; the test expects the maximum to become 1
            // instead.
            Host.Tag("Tank.Min", 0);
            Host.Tag("Tank.Max", 0);
            Assert.Equal(1, Host.Number(gauge, "axes[0].maximum"));
        }

        [Fact]
        public void CircularGaugeDefaultLinkIsReadAndTickQuantityAndMinorTicksAreBounded()
        {
            Host.Tag("Ticks.Major", 20);
            Host.Tag("Ticks.Minor", 30);
            // No LinkedValue is set, so a pointer value of 33 can only come from this tag, the one
            // the control's default link names.
            Host.Tag("Client.SimulationDouble", 33);
            var control = Host.Start(new TCircularGauge { MajorTicksQuantityLink = "@Ticks.Major", MinorTicksPerIntervalLink = "@Ticks.Minor" });

            Assert.Equal(33, control.Pointer.Value);

            // Asking for 20 major ticks gives an interval of 100/9, and asking for 30 minor ticks
            // gives 10, so both requests are expected to be held down. The third argument makes
            // Assert.Equal compare to two decimal places.
            Assert.Equal(100 / 9d, control.Scale.Interval, 2);
            Assert.Equal(10, control.Scale.MinorTicksPerInterval);

            // At the low end, 1 major tick is raised instead: the interval becomes the whole
            // scale, 100, and the gauge shows 2 labels.
            Host.Tag("Ticks.Major", 1);
            Assert.Equal(100, control.Scale.Interval);
            Assert.Equal(2, control.Gauge.LabelsQuantity);
        }

        [Fact]
        public void LiteralValuesMoveThePointersAtDesignTime()
        {
            // The design-mode flag is static, so finally resets it even when an assertion throws,
            // and the other tests are not left in design mode.
            WK.IsDesignMode = true;
            try
            {
                var control = Host.Show(new TCircularGauge());
                // The links are set after Show rather than in the initializer, so the gauge has to
                // react to later property changes.
                control.LinkedValue = "35";
                control.MaxValueLink = "50";
                object gauge = Host.Ej2(control.Gauge);

                // The assertions expect 25, half of the maximum of 50, not the literal 35. They
                // expect the same 25 after the link names a tag that the test never writes.
                Assert.Equal(25, Host.Number(gauge, "axes[0].pointers[0].value"));
                Assert.Equal(25, Host.Number(gauge, "axes[0].pointers[1].value"));
                Assert.Equal(50, Host.Number(gauge, "axes[0].maximum"));

                control.LinkedValue = "@Tag.Level";
                Assert.Equal(25, Host.Number(gauge, "axes[0].pointers[0].value"));
            }
            finally
            {
                WK.IsDesignMode = false;
            }
        }

        [Fact]
        public void HeaderAlignmentPlacesTheHeaderAndThemeChangesRecolourIt()
        {
            // HAlignLeft is expected to put the header in row 0, left-aligned, above the gauge in
            // row 1. Switching to VAlignRight moves the header into row 1 and aligns it right.
            var control = Host.Start(new TCircularGauge { HeaderLink = "Tank", HeaderFontSize = 20, HeaderAlignment = TK.eTkHeaderAlignment.HAlignLeft });
            TextBlock header = Header(control);

            Assert.Equal(0, Grid.GetRow(header));
            Assert.Equal(1, Grid.GetRow(control.Gauge));
            Assert.Equal(HorizontalAlignment.Left, header.HorizontalAlignment);
            Assert.Equal(20, header.FontSize);

            control.HeaderAlignment = TK.eTkHeaderAlignment.VAlignRight;
            Assert.Equal(1, Grid.GetRow(header));
            Assert.Equal(HorizontalAlignment.Right, header.HorizontalAlignment);

            // The header is first set to white so that a recolour can be seen. After the theme
            // change it should hold 200,200,200, which is the colour the WK stub's palette returns
            // for any name it does not list.
            header.Foreground = new SolidColorBrush(Colors.White);
            WK.ChangeRuntimeTheme();
            Assert.Equal(Color.FromArgb(255, 200, 200, 200), ((SolidColorBrush)header.Foreground).Color);
        }

        [Fact]
        public void StaticHeaderIsOfferedForTranslationAndTakesItBack()
        {
            // The control is never started here: strings are gathered from the links and applied
            // back to them, with Localize switched on.
            var control = new TCircularGauge { HeaderLink = "Tank", Localize = true };
            var strings = new Dictionary<string, string>();
            control.GetStrings(strings);
            // The dictionary maps each offered text to its replacement, so the value written under
            // the key "Tank" is what ApplyStrings puts back into HeaderLink.
            strings["Tank"] = "Tanque";
            control.ApplyStrings(strings);
            Assert.Equal("Tanque", control.HeaderLink);

            // A tag reference is not text to translate, so once the header names a tag, nothing is
            // offered.
            control.HeaderLink = "@Tank.Name";
            strings.Clear();
            control.GetStrings(strings);
            Assert.Empty(strings);
        }

        [Fact]
        public void RangeGaugeBandsFollowTheirLinksAndTheValueIsClampedWithoutASecondNeedle()
        {
            Host.Tag("Line.Pressure", 130);
            Host.Tag("Line.Low", 30);
            Host.Tag("Line.Rim", 12);
            // Only Range1 is shown and the needle pointer is hidden, so the assertions compare the
            // first band with the second and check only pointers[0].
            var control = Host.Start(new TRangeCircularGauge { LinkedValue = "@Line.Pressure", Range1Link = "@Line.Low", RimThicknessLink = "@Line.Rim",
                                                               ShowRange1 = true, ShowNeedlePointer = false });
            object gauge = Host.Ej2(control.Gauge);

            // ranges[1] and ranges[2] are the first two bands. The shown band is opaque and the
            // hidden one has opacity 0, and they meet at the Range1 value of 30, which ends the
            // first band and starts the second.
            Assert.Equal(1, Host.Number(gauge, "axes[0].ranges[1].opacity"));
            Assert.Equal(0, Host.Number(gauge, "axes[0].ranges[2].opacity"));
            Assert.Equal(30, Host.Number(gauge, "axes[0].ranges[1].end"));
            Assert.Equal(30, Host.Number(gauge, "axes[0].ranges[2].start"));
            // ranges[3] takes the rim: its start width follows the Line.Rim tag (12), and its
            // colour is the fixed value below.
            Assert.Equal(12, Host.Number(gauge, "axes[0].ranges[3].startWidth"));
            Assert.Equal("rgba(229, 206, 32, 1)", Host.Text(gauge, "axes[0].ranges[3].color"));
            // No maximum is linked and 130 is above the top of the scale, so the pointer is
            // expected to stop at 100.
            Assert.Equal(100, Host.Number(gauge, "axes[0].pointers[0].value"));

            // Rewriting the tag moves the boundary, so the second band now starts at 45.
            Host.Tag("Line.Low", 45);
            Assert.Equal(45, Host.Number(gauge, "axes[0].ranges[2].start"));
        }

        [Fact]
        public void RangeGaugeNeedleCopiesTheClampedValue()
        {
            Host.Tag("Line.Flow", -20);
            var control = new TRangeCircularGauge { LinkedValue = "@Line.Flow" };
            // The needle pointer type is chosen before the control starts.
            control.PointerType = PointerType.NeedlePointer;
            object gauge = Host.Ej2(Host.Start(control).Gauge);

            // -20 is below the minimum, so the bar and the needle are both expected at 0; the
            // needle copies the value after it has been clamped to the scale.
            Assert.Equal(0, Host.Number(gauge, "axes[0].pointers[0].value"));
            Assert.Equal(0, Host.Number(gauge, "axes[0].pointers[1].value"));
        }

        [Fact]
        public void SemiCircleGaugeFollowsItsValueAndItsEndAngleSetsTheSweep()
        {
            Host.Tag("Motor.Speed", 3500);
            Host.Tag("Motor.Max", 3000);
            var control = new TSemiCircleCircularGauge { StartAngle = 180, LinkedValue = "@Motor.Speed", MaxValueLink = "@Motor.Max" };
            // The end angle is given as the string "0"; with StartAngle 180 the expected sweep is
            // 180 degrees.
            control.AxesEndAngle = "0";
            object gauge = Host.Ej2(Host.Start(control).Gauge);

            Assert.Equal(180, control.Scale.SweepAngle);
            // A speed of 3500 is above the linked maximum of 3000, so the pointer is expected at
            // 3000, and the axis maximum follows the tag too.
            Assert.Equal(3000, Host.Number(gauge, "axes[0].pointers[0].value"));
            Assert.Equal(3000, Host.Number(gauge, "axes[0].maximum"));
        }

        [Fact]
        public void ArcPointerGaugeMovesBarAndNeedleAndShowsTheValueInTheCentre()
        {
            Host.Tag("Pump.Flow", 120);
            Host.Tag("Pump.Bar", 14);
            var control = Host.Start(new TArcPointerCircularGauge { LinkedValue = "@Pump.Flow", PointerThicknessLink = "@Pump.Bar" });
            object gauge = Host.Ej2(control.Gauge);

            // The centre text shows the raw reading, 120, while both pointers stop at the top of
            // the scale, 100. The bar's width follows the Pump.Bar tag.
            Assert.Equal("120", Header(control).Text);
            Assert.Equal(100, Host.Number(gauge, "axes[0].pointers[0].value"));
            Assert.Equal(100, Host.Number(gauge, "axes[0].pointers[1].value"));
            Assert.Equal(14, Host.Number(gauge, "axes[0].pointers[0].pointerWidth"));
        }

        [Fact]
        public void CenterValueGaugeFillsItsArcAndShowsTheNumber()
        {
            Host.Tag("Crane.Load", 35.25);
            var control = new TCenterValueCircularGauge { LinkedValue = "@Crane.Load" };
            // An end angle of "45" is expected to give a sweep of 270 degrees.
            control.AxesEndAngle = "45";
            object gauge = Host.Ej2(Host.Start(control).Gauge);

            Assert.Equal(270, control.Scale.SweepAngle);
            Assert.Equal("35.25", Header(control).Text);
            // The centre text shows 35.25. ranges[6] ends at that value to fill the arc, and
            // pointers[0] sits on it with a colour whose alpha is 0.
            Assert.Equal(35.25, Host.Number(gauge, "axes[0].ranges[6].end"));
            Assert.Equal(35.25, Host.Number(gauge, "axes[0].pointers[0].value"));
            Assert.Equal("rgba(255, 255, 255, 0)", Host.Text(gauge, "axes[0].pointers[0].color"));
        }

        [Fact]
        public void CompassClampsALiteralHeadingAndPutsTheOppositeNeedleHalfTheScaleAway()
        {
            WK.IsDesignMode = true;
            try
            {
                // The compass scale has eight steps, so a literal 11 is held down to 8. The
                // opposite needle sits four steps away and wraps round: 8 gives 4, and 1 gives 5.
                var compass = Host.Show(new TCompass { LinkedValue = "11" });
                object gauge = Host.Ej2(compass.Gauge);
                Assert.Equal(8, Host.Number(gauge, "axes[0].pointers[0].value"));
                Assert.Equal(4, Host.Number(gauge, "axes[0].pointers[1].value"));

                compass.LinkedValue = "1";
                Assert.Equal(5, Host.Number(gauge, "axes[0].pointers[1].value"));
            }
            finally
            {
                WK.IsDesignMode = false;
            }
        }

        [Fact]
        public void DisposedGaugesNoLongerFollowTheTheme()
        {
            // One gauge of each of the six types. If a gauge had no TextBlock children, Assert.All
            // below would pass for it without checking anything.
            var gauges = new UserControl[] { new TCircularGauge(), new TRangeCircularGauge(), new TSemiCircleCircularGauge(), new TArcPointerCircularGauge(), new TCenterValueCircularGauge(), new TCompass() };
            var white = new SolidColorBrush(Colors.White);
            foreach (var gauge in gauges)
            {
                ((IPortableControl)gauge).EndInit();
                ((IPortableControl)gauge).StartRuntime();
                ((System.IDisposable)gauge).Dispose();
                // After Dispose each text is given one shared white brush. Assert.Same below
                // passes only if the theme change put no new brush on any of them, which fails for
                // a disposed gauge that still handles the static RuntimeThemeChanged event.
                foreach (TextBlock text in ((Grid)gauge.Content).Children.OfType<TextBlock>()) text.Foreground = white;
            }

            // A single theme change, made after all six gauges are disposed, checks every one of
            // them.
            WK.ChangeRuntimeTheme();

            foreach (var gauge in gauges)
                Assert.All(((Grid)gauge.Content).Children.OfType<TextBlock>(), text => Assert.Same(white, text.Foreground));
        }
    }
}
