/*
 * Checks that the seven-segment gauge draws one child canvas per character, with one shape per lit
 * segment, inside a canvas held by a border. The text comes from a linked tag once the runtime
 * starts or, in design mode, from the designer text.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using T.Portable.Controls;
using T.Toolkit.Wpf;
using Xunit;

namespace T.Portable.Tests
{
    public class DigitalGaugeTests
    {
        static Canvas Display(TDigitalGauge gauge) => (Canvas)((Border)gauge.Content).Child;

        /// <summary>
        /// Counts the shapes in each character canvas, so "42" reads as { 4, 5 }: a 4 lights four
        /// segments and a 2 lights five.
        /// </summary>
        static int[] SegmentsPerCharacter(TDigitalGauge gauge) => Display(gauge).Children.Cast<Canvas>().Select(c => c.Children.Count).ToArray();

        [Fact]
        public void LinkedValueShowsAtStartAndFollowsEachChange()
        {
            Host.Tag("Batch.Count", 42);
            var gauge = new TDigitalGauge { LinkedValue = "@Batch.Count", ControlMargin = new Thickness(4), CharacterHeight = 20, CharacterWidth = 12 };
            Host.Start(gauge);

            Canvas display = Display(gauge);
            Assert.Equal(new Thickness(4), display.Margin);
            Assert.Equal(20, display.Height);
            Assert.Equal(new[] { 4, 5 }, SegmentsPerCharacter(gauge));
            // The second character starts at 22, ten beyond the 12-unit character width.
            Assert.Equal(22, Canvas.GetLeft(display.Children[1]));

            Host.Tag("Batch.Count", 7.5);
            // A tag change redraws without a restart: "7.5" gives 3, 1 and 5, the decimal point
            // being a single shape.
            Assert.Equal(new[] { 3, 1, 5 }, SegmentsPerCharacter(gauge));
        }

        [Fact]
        public void DesignerTextShowsOnLoadAndOnEachChange()
        {
            // Design mode is static toolkit state, so the finally block resets it for the tests
            // that follow.
            WK.IsDesignMode = true;
            try
            {
                var gauge = Host.Show(new TDigitalGauge { DesignerText = "8" });
                Assert.Equal(new[] { 7 }, SegmentsPerCharacter(gauge));

                gauge.DesignerText = "1,x";
                // The comma holds two shapes, a dot and a tail, and an unknown character such as x
                // gets an empty canvas.
                Assert.Equal(new[] { 2, 2, 0 }, SegmentsPerCharacter(gauge));
                Canvas comma = (Canvas)Display(gauge).Children[1];
                Assert.IsType<Ellipse>(comma.Children[0]);
                var tail = (Line)comma.Children[1];
                Assert.Equal(new[] { 25d, 35d }, new[] { tail.Y1, tail.Y2 });
            }
            finally
            {
                WK.IsDesignMode = false;
            }
        }
    }
}
