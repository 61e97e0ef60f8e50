/*
 * Drives the map, PDF viewer and file explorer controls the way a running display uses them.
 * Host.Start shows a control and starts its runtime, and Host.Tag writes linked tags. Host.Ej2
 * finds the EJ2 component mounted on an element, and the assertions read that component by
 * JavaScript path. On the map, layer 0 is the tile layer and layer 1 carries the shape outline,
 * markers and navigation lines.
 */
using System.Windows;
using System.Windows.Controls;
using OpenSilver;
using T.Portable.Controls;
using Xunit;

namespace T.Portable.Tests
{
    public class MapTests
    {
        static object Map(TMapsOSM control) => Host.Ej2(((Grid)control.Content).Children[0]);

        /// <summary>
        /// Reads the markers as name:color pairs in data-source order, giving "" when there are
        /// none.
        /// </summary>
        static string Markers(object map) => Host.Text(map, "layers[1].markerSettings[0].dataSource.map(function (m) { return m.name + ':' + m.color; }).join()");

        [Fact]
        public void ShownMapHasTheTileLayerCentreMarkersAndWorldOutline()
        {
            Host.Tag("Fleet.Title", "Fleet");
            object map = Map(Host.Start(new TMapsOSM { HeaderLink = "@Fleet.Title", CenterPosLatitude = "38.7", CenterPosLongitude = "-9.1", MarkerWidth = 14 }));

            Assert.Equal("Fleet", Host.Text(map, "titleSettings.text"));
            Assert.Equal("OSM", Host.Text(map, "layers[0].layerType"));
            Assert.Equal(38.7, Host.Number(map, "centerPosition.latitude"));
            Assert.Equal(-9.1, Host.Number(map, "centerPosition.longitude"));
            Assert.Equal(14, Host.Number(map, "layers[1].markerSettings[0].width"));
            Assert.Equal("World", Host.Text(map, "layers[1].shapeData.features[0].properties.name"));

            // A tag change after start updates the title without restarting the control.
            Host.Tag("Fleet.Title", "Fleet at noon");
            Assert.Equal("Fleet at noon", Host.Text(map, "titleSettings.text"));
        }

        [Fact]
        public void GeoJsonReplacesTheWorldOutlineAndOtherProvidersTakeTheOtherTemplate()
        {
            var control = new TMapsOSM { GeoJson = "{\"type\":\"FeatureCollection\",\"features\":[{\"type\":\"Feature\",\"properties\":{\"name\":\"Site\"}}]}", MapProvider = "Bing" };
            object map = Map(Host.Start(control));

            Assert.Equal("Site", Host.Text(map, "layers[1].shapeData.features[0].properties.name"));
            // A provider other than openstreetmap gives the tile layer type Google. Setting
            // openstreetmap later switches it back to OSM with an openstreetmap URL template.
            Assert.Equal("Google", Host.Text(map, "layers[0].layerType"));

            control.MapProvider = "openstreetmap";
            Assert.Equal("OSM", Host.Text(map, "layers[0].layerType"));
            Assert.Contains("openstreetmap", Host.Text(map, "layers[0].urlTemplate"));
        }

        [Fact]
        public void MarkersAreAddedByUniqueNameChangedAndRemovedByNameOrIndex()
        {
            var control = Host.Start(new TMapsOSM());
            object map = Map(control);

            control.AddMarker(38.72, -9.14, "Truck1", "red", "Circle", "T-1");
            control.AddMarker(41.15, -8.61, "Truck2", null, null, null);
            // The second Truck1 is ignored, so the first keeps red, and Truck2's null colour comes
            // out green.
            control.AddMarker(0, 0, "Truck1", "blue", "Circle", "T-9");
            control.AddMarker(37.02, -7.93, "Truck3", "green", "Circle", "T-3");
            Assert.Equal("Truck1:red,Truck2:green,Truck3:green", Markers(map));

            // Null arguments keep the current values, so Truck2 keeps latitude 41.15, gets
            // longitude 40 and turns orange. The next call targets index 2 instead of a name and
            // renames Truck3 to Truck9.
            control.ChangeMarkerSettings(null, 40, null, "orange", null, null, "Truck2");
            control.ChangeMarkerSettings(null, null, "Truck9", null, null, null, 2);
            Assert.Equal("Truck1:red,Truck2:orange,Truck9:green", Markers(map));
            Assert.Equal(41.15, Host.Number(map, "layers[1].markerSettings[0].dataSource[1].latitude"));
            Assert.Equal(40, Host.Number(map, "layers[1].markerSettings[0].dataSource[1].longitude"));

            // An unknown name removes nothing. Once Truck1 is gone, index 1 is Truck9, which
            // leaves only Truck2.
            control.RemoveMarker("Missing");
            control.RemoveMarker("Truck1");
            control.RemoveMarker(1);
            Assert.Equal("Truck2:orange", Markers(map));

            control.ClearMarkers();
            Assert.Equal("", Markers(map));
        }

        [Fact]
        public void NavigationLinesZoomAndMarkerSettingsReachTheMap()
        {
            var control = Host.Start(new TMapsOSM());
            object map = Map(control);

            // The first line has null dash and colour and a width of -1, which come out as dash
            // "1", green and width 1. The last argument sets visibility: true here and false for
            // the second line.
            control.AddNavigationLine(38.7, -9.1, null, null, -1, 0, true);
            control.AddNavigationLine(41.1, -8.6, "4", "black", 2, 0, false);
            Assert.Equal("green", Host.Text(map, "layers[1].navigationLineSettings[0].color"));
            Assert.Equal("1", Host.Text(map, "layers[1].navigationLineSettings[0].dashArray"));
            Assert.Equal(1, Host.Number(map, "layers[1].navigationLineSettings[0].width"));

            // Toggling index 0 flips only the first line, so both lines are now hidden. Toggling
            // with no index flips both, so they both become visible.
            control.ToggleNavigationLine(0);
            Assert.Equal("false,false", Host.Text(map, "layers[1].navigationLineSettings.map(function (l) { return l.visible; }).join()"));
            control.ToggleNavigationLine();
            Assert.Equal("true,true", Host.Text(map, "layers[1].navigationLineSettings.map(function (l) { return l.visible; }).join()"));

            control.ToggleZoom();
            control.EnableMarker = false;
            control.MarkerHeight = 20;
            control.EnableTooltip = false;
            // The coordinates go in as minimum latitude, minimum longitude, maximum latitude and
            // maximum longitude, and zoomBounds keeps that order.
            control.zoomToCoordinates(37, -10, 42, -6);
            Assert.Equal("false", Host.Text(map, "zoomSettings.enable"));
            Assert.Equal("false", Host.Text(map, "layers[1].markerSettings[0].visible"));
            Assert.Equal(20, Host.Number(map, "layers[1].markerSettings[0].height"));
            Assert.Equal("false", Host.Text(map, "layers[1].markerSettings[0].tooltipSettings.visible"));
            Assert.Equal("{\"minLatitude\":37,\"minLongitude\":-10,\"maxLatitude\":42,\"maxLongitude\":-6}", Interop.ExecuteJavaScript("JSON.stringify($0.zoomBounds)", map).ToString());
        }

        [Fact]
        public void ClickOnAMarkerRaisesMarkerClickedWithItsDetails()
        {
            var control = Host.Start(new TMapsOSM());
            MarkerChangedEventArgs clicked = null;
            control.MarkerClicked += (sender, e) => clicked = e;
            control.AddMarker(38.72, -9.14, "Truck1", "red", "Diamond", "T-1");

            // Calls the component's markerClick handler directly with the first marker's data
            // item, in place of a real click.
            Interop.ExecuteJavaScript("$0.markerClick({ name: 'markerClick', data: $0.layers[1].markerSettings[0].dataSource[0] })", Map(control));

            // AddMarker took latitude, longitude, name, colour, shape and tag name, and the event
            // args carry all six back.
            Assert.Equal(("Truck1", 38.72, -9.14, "Diamond", "red", "T-1"),
                         (clicked.MarkerName, clicked.MarkerLatitude, clicked.MarkerLongitude, clicked.MarkerShape, clicked.MarkerColor, clicked.MarkerTagName));
        }
    }

    public class PdfViewerAndFileExplorerTests
    {
        [Fact]
        public void LinkedUrlBecomesTheViewersDocumentAtStartAndOnEachChange()
        {
            // The stored value is wrapped in quotes, and the viewer strips them from documentPath.
            Host.Tag("Docs.Manual", "\"http://localhost/docs/manual.pdf\"");
            var control = Host.Start(new TPdfViewer { LinkedValue = "@Docs.Manual" });
            object viewer = Host.Ej2(((Grid)((Grid)control.Content).Children[0]).Children[0]);

            Assert.Equal("http://localhost/docs/manual.pdf", Host.Text(viewer, "documentPath"));
            // resourceUrl is the page's address followed by the EJ2 PDF viewer library path.
            Assert.Equal(Interop.PageAddress + "Libraries/ej2/dist/ej2-pdfviewer-lib", Host.Text(viewer, "resourceUrl"));

            Host.Tag("Docs.Manual", "http://localhost/docs/wiring.pdf");
            Assert.Equal("http://localhost/docs/wiring.pdf", Host.Text(viewer, "documentPath"));

            // A whitespace-only value is ignored, and the previous document stays.
            Host.Tag("Docs.Manual", "  ");
            Assert.Equal("http://localhost/docs/wiring.pdf", Host.Text(viewer, "documentPath"));

            // Moves the page to a file address with a query and a fragment. The finally block
            // restores the first address because every test shares the page.
            Interop.ExecuteJavaScript("window.location.href = 'http://localhost/app/display.html?page=2#top'");
            try
            {
                control = Host.Start(new TPdfViewer { LinkedValue = "@Docs.Manual" });
                viewer = Host.Ej2(((Grid)((Grid)control.Content).Children[0]).Children[0]);
                // Only the directory part of the address is kept; the file name, query and
                // fragment are dropped.
                Assert.Equal("http://localhost/app/Libraries/ej2/dist/ej2-pdfviewer-lib", Host.Text(viewer, "resourceUrl"));
            }
            finally
            {
                Interop.ExecuteJavaScript("window.location.href = $0", Interop.PageAddress);
            }
        }

        [Fact]
        public void FileExplorerGoesThroughTheHostsCalls()
        {
            var explorer = Host.Start(new TFileExplorer());
            explorer.Width = 500;
            // Runs a resize, a tag event and dispose in that order; disposing clears Content.
            explorer.HandleTagEvent();
            explorer.Dispose();
            Assert.Null(explorer.Content);
        }
    }
}
