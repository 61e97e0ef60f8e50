/*
 * Checks that a linked heading moves TCompass's main needle and puts the second needle opposite it
 * on an eight-step scale.
 */
using T.Portable.Controls;
using Xunit;

namespace T.Portable.Tests
{
    public class CompassTests
    {
        [Fact]
        public void LinkedHeadingMovesBothNeedlesAndLabelsNameTheDirections()
        {
            Host.Tag("Tag.Heading", 3);
            var compass = Host.Start(new TCompass { LinkedValue = "@Tag.Heading" });
            object gauge = Host.Ej2(compass.Gauge);

            Assert.Equal(3, Host.Number(gauge, "axes[0].pointers[0].value"));
            // The opposite needle sits four steps further on, wrapping at eight: 3 gives 7, and 6
            // gives 2.
            Assert.Equal(7, Host.Number(gauge, "axes[0].pointers[1].value"));
            Assert.Equal("E,SE,S,SW,W,NW,N,NE,E", Host.Text(gauge, "rendered.labels.join()"));

            Host.Tag("Tag.Heading", 6);
            Assert.Equal(6, Host.Number(gauge, "axes[0].pointers[0].value"));
            Assert.Equal(2, Host.Number(gauge, "axes[0].pointers[1].value"));
        }
    }
}
