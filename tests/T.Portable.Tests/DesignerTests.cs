/*
 * Exercises what the designer calls on the library's controls. Every type that implements
 * IPortableControl is found by reflection, asked for its icon and saved. One gauge's label and
 * token round trips then go through the WK stub, which keeps names in a plain dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using T.Portable.Controls;
using T.Toolkit;
using Xunit;

namespace T.Portable.Tests
{
    /// <summary>What the designer calls on every control.</summary>
    public class DesignerTests
    {
        /// <summary>
        /// This set holds every type in the controls' assembly that implements IPortableControl, so
        /// the expected count of 11 fails whenever a control is added or removed.
        /// </summary>
        static readonly Type[] Controls = typeof(TCompass).Assembly.GetTypes().Where(t => typeof(IPortableControl).IsAssignableFrom(t)).ToArray();

        [Fact]
        public void EveryControlSavesItsLinksAndHasAnIcon()
        {
            Assert.Equal(11, Controls.Length);
            foreach (Type type in Controls)
            {
                // GetImage is looked up by name as a public static method with no arguments, and
                // its bytes must begin with the PNG signature.
                byte[] icon = (byte[])type.GetMethod("GetImage", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, icon.Take(4));

                var control = (IPortableControl)Activator.CreateInstance(type);
                var element = new XElement("Control");
                control.OnSave(1, element);
                // TFileExplorer is the only type allowed to save no attributes; every other
                // control must write at least one even with its default settings.
                if (type != typeof(TFileExplorer)) Assert.NotEmpty(element.Attributes());
            }

            var saved = new XElement("Control");
            new TRangeCircularGauge { LinkedValue = "@Line.Pressure", MinValueLink = "5", HeaderLink = "Pressure" }.OnSave(1, saved);
            Assert.Equal("@Line.Pressure", (string)saved.Attribute("LinkedValue"));
            // The saved attribute names differ from the property names: MinValueLink is stored as
            // RangeStart and HeaderLink as Title.
            Assert.Equal("5", (string)saved.Attribute("RangeStart"));
            Assert.Equal("Pressure", (string)saved.Attribute("Title"));
        }

        [Fact]
        public void LabelsAndTokensOfTheLinksGoToTheSymbolAndComeBack()
        {
            var control = new TCircularGauge { HeaderLink = "@Tank.Name" };
            var labels = new Dictionary<string, string>();
            control.GetLabels(labels);
            // The default LinkedValue carries the label "#Value:", so the symbol gets the key
            // Value mapped to the link with that label removed.
            Assert.Equal("@Client.SimulationDouble", labels["Value"]);

            labels["Value"] = "@Tank.Level";
            control.ResolveLabels(labels);
            // Resolving keeps the label and puts the new value after it.
            Assert.Equal("#Value:@Tank.Level", control.LinkedValue);

            var tokens = new Dictionary<string, string>();
            control.GetTokens(tokens);
            // Each "@" reference gives its tag name, mapped to itself until it is renamed;
            // applying the renamed map rewrites the header link.
            Assert.Equal("Tank.Name", tokens["Tank.Name"]);

            tokens["Tank.Name"] = "Tank2.Name";
            control.ApplyTokens(tokens);
            Assert.Equal("@Tank2.Name", control.HeaderLink);
        }
    }
}
