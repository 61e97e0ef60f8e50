/*
 * Wraps a JavaScript maps component (ej.maps.Maps) in an OpenSilver Canvas so C# code can show a
 * tiled map with a title, a shape sub-layer, markers and navigation lines. Most property setters
 * store their value in a field and push it into the live JavaScript object only once mapObj
 * exists. Before that, OnLoaded reads those fields when it builds the map. OnLoaded creates the
 * component, wires the marker click and tooltip callbacks back into C#, attaches it to this
 * canvas's DOM div and loads shape data. Marker and navigation-line methods edit arrays under
 * layers[1] in place and then call refresh so the component redraws.
 */
using OpenSilver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using T.Library;
using T.Portable.Controls;

namespace T.Portable.Components.Maps
{
    /// <summary>
    /// Layer 0 of the component is the tile layer, and layer 1 is the sub-layer that holds shapes,
    /// the single markerSettings entry and navigation lines; every layers[0] and layers[1] path
    /// below relies on that layout.
    /// </summary>
    internal class SfMap : Canvas, IDisposable
    {
        /// <summary>
        /// Handle to the JavaScript map instance, null until OnLoaded creates it. Most setters and
        /// each public method check it, so setters called earlier only store their value and public
        /// methods return without effect.
        /// </summary>
        private object mapObj;
        /// <summary>
        /// Plain-text copy of the header, used as the title text when OnLoaded builds the map.
        /// </summary>
        private string headerText = "";
        private object header;
        /// <summary>
        /// Kept as strings and converted with JavaScript Number() on the map side, so "51.5"
        /// becomes 51.5 and a non-numeric string gives NaN there.
        /// </summary>
        private string centerPosLatitude = "0.0";
        private string centerPosLongitude = "0.0";
        private bool enableZoom = true;
        /// <summary>
        /// Initial zoom level, passed as $10 to the constructor options in OnLoaded.
        /// </summary>
        private double zoomFactor = 3.0;
        /// <summary>
        /// Empty means OnLoaded uses the world_map global as shape data; otherwise the text is
        /// parsed with JSON.parse.
        /// </summary>
        private string geoJson = "";

        /// <summary>
        /// Derived from MapProvider: "OSM" for OpenStreetMap and "Google" for anything else;
        /// urlTemplate keys off it.
        /// </summary>
        private string layerType = "OSM";
        private string mapProvider = "OpenStreetMap";

        private bool enableMarker = true;
        private int markerWidth = 10;
        private int markerHeight = 10;

        private bool enableTooltip = true;

        /// <summary>
        /// OnLoaded sets it to true only.
        /// </summary>
        private bool isMapLoaded = false;



        #region Events

        public delegate void MarkerClickEventHandler(object sender, MarkerChangedEventArgs e);

        /// <summary>
        /// Raised from OnMarkerClicked with the clicked marker's data fields; the sender argument
        /// is null.
        /// </summary>
        public event MarkerClickEventHandler MarkerClicked;

        #endregion //Events



        #region Properties

        /// <summary>
        /// Accepts a string or a TextBlock; null and any other type are ignored and leave the
        /// current header unchanged.
        /// </summary>
        public object Header
        {
            get
            {
                return header;
            }

            set
            {
                if (value == null)
                {
                    return;
                }

                if (value is string)
                {
                    // A string is wrapped in a new TextBlock, so the getter returns a TextBlock
                    // for string input too.
                    headerText = TConvert.ToString(value);
                    header = new TextBlock { Text = headerText };

                    if (mapObj != null)
                    {
                        // After loading, the title is pushed to the live component as well; before
                        // that, OnLoaded uses headerText.
                        Interop.ExecuteJavaScript("$0.titleSettings.text = $1", mapObj, headerText);
                    }
                }
                else if (value is TextBlock)
                {
                    header = value;
                    TextBlock textBlockHeader = (TextBlock)value;
                    // Null Text becomes an empty string, so OnLoaded never passes null as the
                    // title.
                    headerText = textBlockHeader.Text ?? ""; 

                    if (mapObj != null)
                    {
                        Interop.ExecuteJavaScript("$0.titleSettings.text = $1", mapObj, textBlockHeader.Text);
                    }
                }
            }
        }


        public string CenterPosLatitude
        {
            get
            {
                return centerPosLatitude;
            }
            set
            {
                centerPosLatitude = value;

                if (mapObj == null)
                {
                    return;
                }

                // Only the latitude changes on the live map; the longitude set earlier stays as it
                // is.
                Interop.ExecuteJavaScript("$0.centerPosition.latitude = Number($1)", mapObj, centerPosLatitude);
            }
        }


        public string CenterPosLongitude
        {
            get
            {
                return centerPosLongitude;
            }
            set
            {
                centerPosLongitude = value;

                if (mapObj == null)
                {
                    return;
                }

                Interop.ExecuteJavaScript("$0.centerPosition.longitude = Number($1)", mapObj, centerPosLongitude);
            }
        }


        public bool EnableZoom
        {
            get
            {
                return enableZoom;
            }
            set
            {
                enableZoom = value;

                if (mapObj == null)
                {
                    return;
                }

                // ToggleZoom flips this property and then calls refresh.
                Interop.ExecuteJavaScript("$0.zoomSettings.enable = $1", mapObj, enableZoom);
            }
        }


        public double ZoomFactor
        {
            get
            {
                return zoomFactor;
            }

            set
            {
                zoomFactor = value;

                if (mapObj == null)
                {
                    return;
                }

                // Before loading, the value is kept for OnLoaded, which creates the map with it.
                Interop.ExecuteJavaScript("$0.zoomSettings.zoomFactor = $1", mapObj, zoomFactor);
            }
        }


        public bool IsMapLoaded
	    {
		    get
		    {
			    return isMapLoaded;
		    }
		    set
		    {
			    isMapLoaded = value;
		    }
	    }

        /// <summary>
        /// Write-only, and the value is not stored, so a height set before the map exists is
        /// dropped; the value goes through TConvert.ToString before being sent.
        /// </summary>
        public double MapHeight
        {
            set
            {
                if (mapObj == null)
                {
                    return;
                }

                Interop.ExecuteJavaScript("$0.height = $1", mapObj, TConvert.ToString(value));
            }
        }


        public double MapWidth
        {
            set
            {
                if (mapObj == null)
                {
                    return;
                }

                Interop.ExecuteJavaScript("$0.width = $1", mapObj, TConvert.ToString(value));
            }
        }


        /// <summary>
        /// Lets OnLoaded choose between the world_map global and the caller's GeoJson.
        /// </summary>
        private bool shouldLoadDefaultGeoJson
        {
            get
            {
                return string.IsNullOrEmpty(GeoJson);
            }
        }

        /// <summary>
        /// Read only by OnLoaded, so a value set after loading takes effect only if the Loaded
        /// handler runs again.
        /// </summary>
        public string GeoJson
        {
            get
            {
                return geoJson;
            }
            set
            {
                geoJson = value;
            }
        }



        /// <summary>
        /// Tile URL for the current layerType. Any layerType other than "OSM" selects the second
        /// template.
        /// </summary>
        private string urlTemplate
        {
            get
            {
                if (string.Equals(layerType, "OSM"))
                {
                    return "https://tile.openstreetmap.org/level/tileX/tileY.png";
                }
                else
                {
                    return "http://mt1.google.com/vt/lyrs=m@129&hl=en&x=tileX&y=tileY&z=level";
                }
            }
        }


        /// <summary>
        /// The comparison is case-insensitive, so "openstreetmap" also selects OSM; any other text,
        /// null included, selects the "Google" layer type.
        /// </summary>
        public string MapProvider
        {
            get
            {
                return mapProvider;
            }

            set
            {
                mapProvider = value;

                if (string.Equals(mapProvider, "OpenStreetMap", StringComparison.OrdinalIgnoreCase))
                {
                    layerType = "OSM";
                }
                else
                {
                    layerType = "Google";
                }

                if (mapObj == null)
                {
                    return;
                }

                // Layer type and URL are both set on layers[0], the tile layer, so the two stay
                // matched.
                Interop.ExecuteJavaScript("$0.layers[0].layerType = $1", mapObj, layerType);
                Interop.ExecuteJavaScript("$0.layers[0].urlTemplate = $1", mapObj, urlTemplate);
            }
        }


        public bool EnableMarker
        {
            get
            {
                return enableMarker;
            }

            set
            {
                enableMarker = value;

                if (mapObj == null)
                {
                    return;
                }

                // Targets the single markerSettings entry on layers[1], which holds every marker,
                // so all markers show or hide together.
                Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].visible = $1", mapObj, enableMarker);
            }
        }


        public int MarkerWidth
        {
            get
            {
                return markerWidth;
            }
            set
            {
                markerWidth = value;

                if (mapObj == null)
                {
                    return;
                }

                Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].width = $1", mapObj, markerWidth);
            }
        }


        public int MarkerHeight
        {
            get
            {
                return markerHeight;
            }

            set
            {
                markerHeight = value;

                if (mapObj == null)
                {
                    return;
                }

                Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].height = $1", mapObj, markerHeight);
            }
        }


        public bool EnableTooltip
        {
            get
            {
                return enableTooltip;
            }

            set
            {
                enableTooltip = value;

                if (mapObj == null)
                {
                    return;
                }

                // Like the other marker settings, this applies to all markers at once.
                Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].tooltipSettings.visible = $1", mapObj, enableTooltip);
            }
        }

        #endregion



        #region Constructors

        public SfMap()
        {
            // The JavaScript map is built in OnLoaded, not here, because OnLoaded needs this
            // canvas's DOM div from Interop.GetDiv.
            this.Loaded += OnLoaded;
        }

        #endregion //Constructors



        #region Event Handlers

        /// <summary>
        /// If this handler runs more than once, the map built before is destroyed and another
        /// takes its place in mapObj.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Destroying the previous instance first keeps two components from living in the
                // same div when Loaded fires again.
                if (mapObj != null)
                {
                    Interop.ExecuteJavaScript("$0.destroy()", mapObj);
                }
                object canvasDom = Interop.GetDiv(this);
                // The id is read so appendTo can select the div with "#" + id. In the options
                // object that follows, $0 through $10 map to the trailing arguments in order, so
                // $10 is zoomFactor and $7 and $8 are marker height and then width.
                string canvasId = TConvert.ToString(Interop.ExecuteJavaScript("$0.id", canvasDom));

                //Create a ej.map object to embed the map into the page. 
                mapObj = Interop.ExecuteJavaScript(@"new ej.maps.Maps({
                    titleSettings:  { text: $0 },
                    legendSettings: { visible: true },
                    zoomSettings: { 
                        enable: $1,  
                        enablePanning: true, 
                        mouseWheelZoom: true,
                        pinchZooming: true,
                        zoomOnClick: false,
                        doubleClickZoom: true,
                        zoomFactor: $10,
                        toolbarSettings: { buttonSettings: { toolbarItems: ['Zoom', 'ZoomIn', 'ZoomOut', 'Pan', 'Reset'], } }
                    },

                    centerPosition: {
                        latitude: Number($2),
                        longitude: Number($3),
                    },

                    layers: [{
                        layerType: $4,
                        urlTemplate: $5,
                    },             
                    {
                        type: 'SubLayer',

                        shapeSettings: {
                            opacity: 0.6,
                            fill: 'lightGrey',
                        },

                        navigationLineSettings: [],   

                        markerSettings: [{
                            visible: $6,
                            height: $7,
                            width: $8,
                            shapeValuePath: 'shape',
                            colorValuePath: 'color',

                            tooltipSettings: {
                                visible: $9,
                                valuePath: 'name',

                            },

                            dataSource: [],

                            dataLabelSettings: {
                                visible: true,
                                labelPath: 'name',
                                smartLabelMode: 'Trim'
                            },
                        }],
                    }],
                })", headerText, EnableZoom, CenterPosLatitude, CenterPosLongitude, layerType, urlTemplate, EnableMarker, MarkerHeight, MarkerWidth, EnableTooltip, zoomFactor);

                // Each callback wraps a C# method, so the component calls OnMarkerClicked and
                // OnTooltipRender with its event args object.
                Interop.ExecuteJavaScript("$0.markerClick = $1", mapObj, Interop.CreateJavascriptCallback(new Action<object>(OnMarkerClicked)));
                Interop.ExecuteJavaScript("$0.tooltipRender = $1", mapObj, Interop.CreateJavascriptCallback(new Action<object>(OnTooltipRender)));
                // The callbacks are set before appendTo renders the map into the div.
                Interop.ExecuteJavaScript("$0.appendTo($1)", mapObj, "#" + canvasId);

                // IsMapLoaded becomes true before shape data is assigned, so it does not mean
                // shapes are loaded; if the shape assignment throws, it stays true.
                IsMapLoaded = true;

                if (this.shouldLoadDefaultGeoJson)
                {
                    // world_map is a JavaScript global expected on the page; if it is not defined,
                    // the reference throws and the catch below logs it.
                    Interop.ExecuteJavaScript("$0.layers[1].shapeData = world_map", mapObj);
                }
                else
                {
                    // Invalid GeoJSON text makes JSON.parse throw, which the catch logs, leaving
                    // the map without shape data and pointerEvents unchanged.
                    Interop.ExecuteJavaScript("$0.layers[1].shapeData = JSON.parse($1)", mapObj, this.GeoJson);
                }

                // Lets the canvas div receive pointer input, so panning, zooming and marker clicks
                // can reach the component.
                Interop.ExecuteJavaScript("$0.style.pointerEvents = 'auto'", canvasDom);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed; mapObj may already hold the new instance, so
                // later setters and methods still talk to it.
                TException.Log(ex);
                Console.WriteLine("OnLoaded || Exception: " + ex.Message);
                return;
            }

            return;
        }

        #endregion //Event Handlers


        #region IDisposable Interface

        public void Dispose()
        {
        }

        #endregion //IDisposable Interface




        #region Event Management

        /// <summary>
        /// Reads the clicked marker's data object, whose fields match the ones AddMarker sets, and
        /// raises MarkerClicked with them.
        /// </summary>
        private void OnMarkerClicked(object args)
        {
            try
            {
                string eventName = TConvert.ToString(Interop.ExecuteJavaScript("$0.name", args));
                // Only events named "markerClick" go on; any other name returns without raising
                // the event.
                if (!string.Equals(eventName, "markerClick"))
                {
                    return;
                }

                string markerName = TConvert.ToString(Interop.ExecuteJavaScript("$0.data.name", args));
                string markerShape = TConvert.ToString(Interop.ExecuteJavaScript("$0.data.shape", args));
                string markerColor = TConvert.ToString(Interop.ExecuteJavaScript("$0.data.color", args));
                string markerLatitude = TConvert.ToString(Interop.ExecuteJavaScript("$0.data.latitude", args));
                string markerLongitude = TConvert.ToString(Interop.ExecuteJavaScript("$0.data.longitude", args));
                // Each field goes through TConvert.ToString first; latitude and longitude are then
                // converted back to double for MarkerChangedEventArgs.
                string tagName = TConvert.ToString(Interop.ExecuteJavaScript("$0.data.tag", args));

                // Trigger marker clicked event
                MarkerClicked?.Invoke(null, new MarkerChangedEventArgs(markerName, TConvert.ToDouble(markerLatitude), TConvert.ToDouble(markerLongitude), markerShape, markerColor, tagName));
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("OnMarkerClicked || Exception: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Moves each tooltip to the mouse offset of the triggering event by overwriting
        /// options.location. For example, a hover at offset (120, 45) places the tooltip at x =
        /// 120, y = 45.
        /// </summary>
        private void OnTooltipRender(object args)
        {
            try
            {
                double offsetX = TConvert.ToDouble(Interop.ExecuteJavaScript("$0.eventArgs.offsetX", args));
                double offsetY = TConvert.ToDouble(Interop.ExecuteJavaScript("$0.eventArgs.offsetY", args));

                Interop.ExecuteJavaScript("$0.options.location.x = $1", args, offsetX);
                Interop.ExecuteJavaScript("$0.options.location.y = $1", args, offsetY);
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("OnTooltipRender || Exception: " + ex.Message);
                return;
            }
        }

        #endregion //Event Management



        #region public methods

        /// <summary>
        /// Null arguments get defaults: empty name and tag, "green" and "Circle". The name is the
        /// marker's key, and the lookup uses ===, so a second marker with the same name is skipped.
        /// Because null becomes "", only one unnamed marker can be added.
        /// </summary>
        public void AddMarker(double latitude, double longitude, string name, string color, string shape, string tag)
        {
            try
            {
                if (mapObj == null)
                {
                    return;
                }

                name = name ?? "";
                color = color ?? "green";
                shape = shape ?? "Circle";
                tag = tag ?? "";

                // Check if marker already exists
                bool markerExists = TConvert.ToBool(Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].dataSource.filter(function (e) { return e.name === $1; }).length > 0", mapObj, name));
                if (markerExists)
                {
                    // Skip this one and don't add it twice
                    return;
                }

                // Create marker object
                object newPin = Interop.ExecuteJavaScript("new Object()");
                // The field names match the paths in markerSettings: shape and color through
                // shapeValuePath and colorValuePath, and name for tooltips and data labels.
                Interop.ExecuteJavaScript("$0.latitude = $1", newPin, latitude);
                Interop.ExecuteJavaScript("$0.longitude = $1", newPin, longitude);
                Interop.ExecuteJavaScript("$0.name = $1", newPin, name);
                Interop.ExecuteJavaScript("$0.color = $1", newPin, color);
                Interop.ExecuteJavaScript("$0.shape = $1", newPin, shape);
                Interop.ExecuteJavaScript("$0.tag = $1", newPin, tag);

                // Update data source            
                Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].dataSource.push($1)", mapObj, newPin);
                // refresh makes the component redraw with the changed data source.
                Interop.ExecuteJavaScript("$0.refresh()", mapObj);
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("AddMarker || Exception: " + ex.Message);
                return;
            }
        }


        /// <summary>
        /// findIndex returns the first match or -1, so a missing name does nothing and only the
        /// first marker with that name is removed.
        /// </summary>
        public void RemoveMarker(string markerName)
        {
            try
            {
                if (mapObj == null)
                {
                    return;
                }

                // Find index of marker
                int index = TConvert.ToInt(Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].dataSource.findIndex(x => x.name === $1)", mapObj, markerName));
                if (index >= 0)
                {
                    RemoveMarker(index);
                }
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("RemoveMarker || Exception: " + ex.Message);
                return;
            }
        }


        /// <summary>
        /// JavaScript splice removes nothing for an index past the end, and a negative index counts
        /// from the end, so -1 removes the last marker.
        /// </summary>
        public void RemoveMarker(int markerIndex)
        {
            try
            {
                if (mapObj == null)
                {
                    return;
                }

                // Remove the marker from data source by index
                Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].dataSource.splice($1, 1)", mapObj, markerIndex);
                Interop.ExecuteJavaScript("$0.refresh()", mapObj);
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("RemoveMarker || Exception: " + ex.Message);
                return;
            }
        }


        /// <summary>
        /// Only the marker array is reset; navigation lines and shape data are untouched.
        /// </summary>
        public void ClearMarkers()
        {
            try
            {
                if (mapObj == null)
                {
                    return;
                }

                // Remove all markers from data source
                Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].dataSource = []", mapObj);
                Interop.ExecuteJavaScript("$0.refresh()", mapObj);
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("ClearMarkers || Exception: " + ex.Message);
                return;
            }
        }


        /// <summary>
        /// markerName locates the marker, and name is the new name to write, so a marker can be
        /// renamed here. A null or empty text field, or a null coordinate, leaves that field as it
        /// is.
        /// </summary>
        public void ChangeMarkerSettings(double? latitude, double? longitude, string name, string color, string shape, string tag, string markerName)
        {
            try
            {
                if (mapObj == null)
                {
                    return;
                }

                // Find index of marker
                int index = TConvert.ToInt(Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].dataSource.findIndex(x => x.name === $1)", mapObj, markerName));
                if (index >= 0)
                {
                    ChangeMarkerSettings(latitude, longitude, name, color, shape, tag, index);
                }
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("ChangeMarkerSettings || Exception: " + ex.Message);
                return;
            }
        }


        /// <summary>
        /// Each argument is applied only when given: coordinates when HasValue, and text when
        /// non-empty, so a field cannot be set to an empty string here. An index outside the array
        /// makes dataSource[$1] undefined, the first assignment that runs throws, and the catch
        /// logs it.
        /// </summary>
        public void ChangeMarkerSettings(double? latitude, double? longitude, string name, string color, string shape, string tag, int markerIndex)
        {
            try
            {
                if (mapObj == null)
                {
                    return;
                }

                if (latitude.HasValue)
                {
                    Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].dataSource[$1].latitude = $2", mapObj, markerIndex, latitude.GetValueOrDefault());
                }

                if (longitude.HasValue)
                {
                    Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].dataSource[$1].longitude = $2", mapObj, markerIndex, longitude.GetValueOrDefault());
                }

                if (!string.IsNullOrEmpty(name))
                {
                    Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].dataSource[$1].name = $2", mapObj, markerIndex, name);
                }

                if (!string.IsNullOrEmpty(color))
                {
                    Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].dataSource[$1].color = $2", mapObj, markerIndex, color);
                }

                if (!string.IsNullOrEmpty(shape))
                {
                    Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].dataSource[$1].shape = $2", mapObj, markerIndex, shape);
                }

                if (!string.IsNullOrEmpty(tag))
                {
                    Interop.ExecuteJavaScript("$0.layers[1].markerSettings[0].dataSource[$1].tag = $2", mapObj, markerIndex, tag);
                }

                Interop.ExecuteJavaScript("$0.refresh()", mapObj);
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("ChangeMarkerSettings || Exception: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Each call pushes one entry onto layers[1].navigationLineSettings, and its position there
        /// is the index ToggleNavigationLine(int) takes, starting at 0.
        /// </summary>
        public void AddNavigationLine(double latitude, double longitude, string dashArray, string color, double width, double angle, bool visible)
        {
            try
            {
                if (mapObj == null)
                {
                    return;
                }

                // Check if parameters are valid
                if (string.IsNullOrEmpty(color))
                {
                    color = "green";
                }
                if (string.IsNullOrEmpty(dashArray))
                {
                    dashArray = "1";
                }
                // Only negative widths are replaced, so a width of 0 stays 0 while -2 becomes 1.
                if (width < 0)
                {
                    width = 1;
                }

                // Create navigation line object
                object newNavigationLine = Interop.ExecuteJavaScript("new Object()");
                Interop.ExecuteJavaScript("$0.latitude = $1", newNavigationLine, latitude);
                Interop.ExecuteJavaScript("$0.longitude = $1", newNavigationLine, longitude);
                Interop.ExecuteJavaScript("$0.angle = $1", newNavigationLine, angle);
                Interop.ExecuteJavaScript("$0.visible = $1", newNavigationLine, visible);
                Interop.ExecuteJavaScript("$0.width = $1", newNavigationLine, width);
                Interop.ExecuteJavaScript("$0.dashArray = $1", newNavigationLine, dashArray);
                Interop.ExecuteJavaScript("$0.color = $1", newNavigationLine, color);

                // Add navigation line to layer
                Interop.ExecuteJavaScript("$0.layers[1].navigationLineSettings.push($1)", mapObj, newNavigationLine);
                Interop.ExecuteJavaScript("$0.refresh()", mapObj);
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("AddNavigationLine || Exception: " + ex.Message);
                return;
            }
        }


        /// <summary>
        /// Flips the visible flag under properties on the entry at that index, then redraws.
        /// </summary>
        public void ToggleNavigationLine(int navigationLineIndex)
        {
            try
            {
                if (mapObj == null)
                {
                    return;
                }

                // Toggle specified navigation line (set visible or invisible)
                Interop.ExecuteJavaScript("$0.layers[1].navigationLineSettings[$1].properties.visible = !$0.layers[1].navigationLineSettings[$1].properties.visible", mapObj, navigationLineIndex);
                Interop.ExecuteJavaScript("$0.refresh()", mapObj);
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("ToggleNavigationLine || Exception: " + ex.Message);
                return;
            }
        }


        /// <summary>
        /// Each line is flipped on its own, so lines in different states stay opposite: one visible
        /// and one hidden become hidden and visible.
        /// </summary>
        public void ToggleNavigationLine()
        {
            try
            {
                if (mapObj == null)
                {
                    return;
                }

                // Toggle all navigation lines (set visible or invisible)
                int navigationLineLength = TConvert.ToInt(Interop.ExecuteJavaScript("$0.layers[1].navigationLineSettings.length", mapObj));
                // The length is read once before the loop.
                for (int i = 0; i < navigationLineLength; ++i)
                {
                    Interop.ExecuteJavaScript("$0.layers[1].navigationLineSettings[$1].properties.visible = !$0.layers[1].navigationLineSettings[$1].properties.visible", mapObj, i);
                }
                Interop.ExecuteJavaScript("$0.refresh()", mapObj);
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("ToggleNavigationLine || Exception: " + ex.Message);
                return;
            }
        }


        /// <summary>
        /// Goes through the EnableZoom setter, which updates zoomSettings.enable, and then
        /// refreshes so the change is drawn.
        /// </summary>
        public void ToggleZoom()
        {
            try
            {
                if (mapObj == null)
                {
                    return;
                }

                // Toggle zoom
                EnableZoom = !EnableZoom;
                Interop.ExecuteJavaScript("$0.refresh()", mapObj);
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("ToggleZoom || Exception: " + ex.Message);
                return;
            }
        }


        public void Refresh()
        {
            try
            {
                if (mapObj == null)
                {
                    return;
                }

                Interop.ExecuteJavaScript("$0.refresh()", mapObj);
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("Refresh || Exception: " + ex.Message);
                return;
            }
        }


        /// <summary>
        /// The four bounds are passed straight through in the order given; this method does no
        /// checks of its own and calls no refresh.
        /// </summary>
        public void ZoomToCoordinates(double minLatitude, double minLongitude, double maxLatitude, double maxLongitude)
        {
            try
            {
                if (mapObj == null)
                {
                    return;
                }

                Interop.ExecuteJavaScript("$0.zoomToCoordinates($1, $2, $3, $4)", mapObj, minLatitude, minLongitude, maxLatitude, maxLongitude);
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("ZoomToCoordinates || Exception: " + ex.Message);
                return;
            }
        }

        #endregion
    }
}
