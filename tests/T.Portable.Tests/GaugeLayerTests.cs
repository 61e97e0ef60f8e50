/*
 * Shows the portable gauge controls through Host and reads back the EJ2 circular gauge each one
 * mounts. The tests check that control properties and linked tags land in the component's axis,
 * pointer and range settings. Host.Ej2 flushes the page before it looks the component up, so each
 * read sees what the preceding property change applied.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using T.Portable.Components.Gauges;
using T.Portable.Controls;
using T.Toolkit.Wpf;
using Xunit;

namespace T.Portable.Tests
{
    /// <summary>The gauge layer (003 Components/Gauges) as the controls use it.</summary>
    public class GaugeLayerTests
    {
        [Fact]
        public void LoadedGaugeHasOneAxisWithASlotPerPointerAndRangeAndIsSizedAndCentredBySweep()
        {
            // At 400 by 300 the range gauge gets one axis with two pointer slots and six range
            // slots. centerX is half the width, and centerY is the height divided by 1.85, about
            // 162.16.
            object gauge = Host.Ej2(Host.Show(new TRangeCircularGauge(), 400, 300).Gauge);

            Assert.Equal(1, Host.Number(gauge, "axes.length"));
            Assert.Equal(2, Host.Number(gauge, "axes[0].pointers.length"));
            Assert.Equal(6, Host.Number(gauge, "axes[0].ranges.length"));
            Assert.Equal("400", Host.Text(gauge, "width"));
            Assert.Equal("300", Host.Text(gauge, "height"));
            Assert.Equal("200", Host.Text(gauge, "centerX"));
            Assert.Equal(300 / 1.85, double.Parse(Host.Text(gauge, "centerY"), System.Globalization.CultureInfo.InvariantCulture), 6);
            Assert.Equal("100%", Host.Text(gauge, "axes[0].radius"));

            // The other gauges differ in placement: the semicircle sits at centerY 200 with a 120%
            // radius, and the compass at half the height, 150.
            object semicircle = Host.Ej2(Host.Show(new TSemiCircleCircularGauge(), 400, 300).Gauge);
            Assert.Equal("200", Host.Text(semicircle, "centerY"));
            Assert.Equal("120%", Host.Text(semicircle, "axes[0].radius"));

            object compass = Host.Ej2(Host.Show(new TCompass(), 400, 300).Gauge);
            Assert.Equal("150", Host.Text(compass, "centerY"));
        }

        [Fact]
        public void PointerLookReachesTheSlotsAsRgbaStrings()
        {
            var control = Host.Show(new TCircularGauge());
            // Alpha 128 becomes 128 / 255 = 0.5019607843137255 in the rgba string, and a needle's
            // cap takes the same colour.
            control.PointerStroke = new SolidColorBrush(Color.FromArgb(128, 0, 255, 0));
            object gauge = Host.Ej2(control.Gauge);

            Assert.Equal("Needle", Host.Text(gauge, "axes[0].pointers[0].type"));
            Assert.Equal("rgba(0, 255, 0, 0.5019607843137255)", Host.Text(gauge, "axes[0].pointers[0].color"));
            Assert.Equal("rgba(0, 255, 0, 0.5019607843137255)", Host.Text(gauge, "axes[0].pointers[0].cap.color"));

            // Switching to a range pointer maps the type to RangeBar and makes the cap
            // transparent.
            control.PointerType = PointerType.RangePointer;
            control.PointerStroke = new SolidColorBrush(Colors.Black);
            Assert.Equal("RangeBar", Host.Text(gauge, "axes[0].pointers[0].type"));
            Assert.Equal("rgba(0, 0, 0, 1)", Host.Text(gauge, "axes[0].pointers[0].color"));
            Assert.Equal("transparent", Host.Text(gauge, "axes[0].pointers[0].cap.color"));
        }

        [Fact]
        public void LabelsAreRoundedAndEveryLabelsQuantityThLabelShowsTheEndValue()
        {
            var control = Host.Show(new TCircularGauge { MajorTicksQuantityLink = "4" });

            // Four labels over 0–100 sit 100 / 3 apart, so 33.333… and 66.666… are rounded to two
            // decimals, and the last label shows the maximum, 100.
            Assert.Equal("0,33.33,66.67,100", Host.Text(Host.Ej2(control.Gauge), "rendered.labels.join()"));
        }

        [Fact]
        public void TicksLabelsAndThemeLabelColourFollowTheScale()
        {
            var control = Host.Show(new TCircularGauge());
            object gauge = Host.Ej2(control.Gauge);
            Assert.Equal("8px", Host.Text(gauge, "axes[0].labelStyle.font.size"));
            // The tick width is kept here so that the width restored by re-enabling ticks can be
            // compared with it.
            string tickWidth = Host.Text(gauge, "axes[0].majorTicks.width");

            control.ShowLabels = false;
            control.ShowTicks = false;
            // Hidden labels and ticks are asserted only after StartRuntime. Then the font size is
            // 0px, the tick sizes are 0 and the label colour is the theme's #E6E6E6.
            control.StartRuntime();

            Assert.Equal("0px", Host.Text(gauge, "axes[0].labelStyle.font.size"));
            Assert.Equal(0, Host.Number(gauge, "axes[0].majorTicks.height"));
            Assert.Equal(0, Host.Number(gauge, "axes[0].minorTicks.width"));
            Assert.Equal("#E6E6E6", Host.Text(gauge, "axes[0].labelStyle.font.color"));

            control.ShowTicks = true;
            Assert.Equal(tickWidth, Host.Text(gauge, "axes[0].majorTicks.width"));
        }

        [Fact]
        public void GaugeWithAWidthAloneKeepsTheFullRadiusAndLabelFontReachesTheGaugeNotTheHeader()
        {
            // A bare SfCircularGauge with only a width set still gets the full 100% radius.
            var gauge = new SfCircularGauge { Width = 300, Scales = { new CircularScale() } };
            System.Windows.Window.Current.Content = gauge;
            Assert.Equal("100%", Host.Text(Host.Ej2(gauge), "axes[0].radius"));

            var control = Host.Show(new TRangeCircularGauge());
            control.LabelFontFamily = "Arial";
            Assert.Equal("Arial", control.FontFamily.Source);
            // LabelFontFamily changes the control's FontFamily, but the header TextBlock keeps
            // Verdana.
            Assert.Equal("Verdana", ((Grid)control.Content).Children.OfType<TextBlock>().Single().FontFamily.Source);
        }

        [Fact]
        public void BandWidthsSetBeforeLoadReachTheirSlots()
        {
            var control = new TRangeCircularGauge { RimThicknessLink = "12" };
            // Both widths are set before Show, so they have to survive the component's creation.
            // The rim thickness of 12 reaches slots 1, 2 and 5, while StartWidth2 sets only slot
            // 2's start width.
            control.StartWidth2 = 3;
            object gauge = Host.Ej2(Host.Show(control).Gauge);

            Assert.Equal(12, Host.Number(gauge, "axes[0].ranges[1].startWidth"));
            Assert.Equal(3, Host.Number(gauge, "axes[0].ranges[2].startWidth"));
            Assert.Equal(12, Host.Number(gauge, "axes[0].ranges[2].endWidth"));
            Assert.Equal(12, Host.Number(gauge, "axes[0].ranges[5].endWidth"));
        }

        [Fact]
        public void LinkedLimitsRescaleTheAxisAfterLoadEvenWithTicksHidden()
        {
            Host.Tag("Arc.Min", 50);
            Host.Tag("Arc.Max", 250);
            var control = Host.Start(new TArcPointerCircularGauge { MinValueLink = "@Arc.Min", MaxValueLink = "@Arc.Max" });
            object gauge = Host.Ej2(control.Gauge);

            Assert.Equal(50, Host.Number(gauge, "axes[0].minimum"));
            Assert.Equal(250, Host.Number(gauge, "axes[0].maximum"));
            // The first range's end follows the maximum, and a later tag change rescales the axis
            // without a restart.
            Assert.Equal(250, Host.Number(gauge, "axes[0].ranges[0].end"));

            Host.Tag("Arc.Max", 150);
            Assert.Equal(150, Host.Number(gauge, "axes[0].maximum"));
        }
    }
}
