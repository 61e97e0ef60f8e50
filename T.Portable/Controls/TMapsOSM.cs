/*
 * Hosts a map component in a WPF user control and exposes its settings as change-notifying
 * properties. Most setters store a local backing value, raise PropertyChanged and then push the
 * value to the single map instance. The constructor builds the map and an empty Grid, and
 * AddContentToControl puts the map into that grid only outside design mode. HeaderLink holds the
 * header's link text: StartRuntime parses it into headerRun, and HandleTagEvent copies that
 * reference's current value into the header TextBlock. The label, token, clipboard and save hooks
 * all work on the same HeaderLink string, while the marker, navigation-line and zoom methods pass
 * straight through to the map.
 */
#region

using System;
using System.ComponentModel;
using System.Reflection;

using System.Windows;
using System.Windows.Controls;

using T.Toolkit;
using T.Toolkit.Wpf;

using T.Portable.Components.Maps;

#endregion

namespace T.Portable.Controls
{
    [Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    public class TMapsOSM : UserControl, IPortableControl, IDisposable, INotifyPropertyChanged, IHTML5ControlDependencies
    {

        #region Declarations

        /// <summary>
        /// The one map instance, created in the constructor; the property setters, marker methods
        /// and zoom methods all forward to it, and AddContentToControl places it in the Grid.
        /// </summary>
        private SfMap mapObj;

        #endregion

        #region Constructor

        public TMapsOSM() : base()
        {
            mapObj = new SfMap();
            // Content must be a Grid before AddContentToControl runs, because that method casts
            // Content to Grid and calls Children on the result; any other content would make the
            // cast null and throw.
            this.Content = new Grid();

            // In design mode this leaves the grid empty, so the map only appears at runtime.
            AddContentToControl();
        }

        #endregion

        #region Properties

        /// <summary>
        /// These two return shared factory descriptors, unlike the three below, which build a new
        /// EditInfo on every get.
        /// </summary>
        public EditInfo NumberOrObjectField
        {
            get
            {
                return EditInfo.FactoryNumberOrObject;
            }
        }

        public EditInfo ObjectOrStringEditInfo
        {
            get
            {
                return EditInfo.FactoryObjectOrString;
            }
        }

        /// <summary>
        /// Each get returns a fresh descriptor with labels disabled; the three variants differ only
        /// in field type: value, text or integer.
        /// </summary>
        public EditInfo ObjectEditInfoValue
        {
            get
            {
                return new EditInfo(true)
                {
                    AllowLabel = false,
                    FieldType = eEditFieldType.Value,
                };
            }
        }

        public EditInfo ObjectEditInfoString
        {
            get
            {
                return new EditInfo(true)
                {
                    AllowLabel = false,
                    FieldType = eEditFieldType.Text,
                };
            }
        }

        public EditInfo ObjectEditInfoInt
        {
            get
            {
                return new EditInfo(true)
                {
                    AllowLabel = false,
                    FieldType = eEditFieldType.Integer,
                };
            }
        }

        /// <summary>
        /// A single TextBlock serves as the map header; HeaderLink, HandleTagEvent and
        /// HeaderFontSize all write to it, and its FontSize is the only storage behind
        /// HeaderFontSize.
        /// </summary>
        readonly TextBlock tHeader = new TextBlock();
        /// <summary>
        /// Raw header link text; ResolveLabels passes this field by ref, so it can be rewritten
        /// there without the setter's notification or header update.
        /// </summary>
        private string _headerLink = "";

        [DefaultValue("")]
        public string HeaderLink
        {
            get
            {
                return _headerLink;
            }

            set
            {
                // An equal value returns quietly: no notification is raised and the header is left
                // as it is.
                if (_headerLink != value)
                {
                    _headerLink = value;
                    NotifyPropertyChanged("HeaderLink");

                    // Until StartRuntime and HandleTagEvent replace it, the header shows the
                    // untokenized form of the link text rather than an evaluated value.
                    var currentText = WK.UntokenizeObjectName(value);
                    this.tHeader.Text = currentText;
                    
                    if(mapObj == null)
                    {
                        return;
                    }

                    this.tHeader.Text = currentText;
                    // Assigning Header pushes the shared TextBlock to the map again after its text
                    // has changed.
                    this.mapObj.Header = tHeader;
                }
            }
        }

        /// <summary>
        /// The attribute is only designer and serializer metadata; the starting value is whatever
        /// the TextBlock's FontSize already is.
        /// </summary>
        [DefaultValue(12)]
        public double HeaderFontSize
        {
            get
            {
                return this.tHeader.FontSize;
            }

            set
            {
                if (this.tHeader.FontSize != value)
                {
                    this.tHeader.FontSize = value;

                    NotifyPropertyChanged("HeaderFontSize");
                }
            }
        }

        /// <summary>
        /// A write-only alias; it goes through HeaderFontSize, so the change check and notification
        /// still apply.
        /// </summary>
        public double FontSizeTitle
        {
            set
            {
                this.HeaderFontSize = value;
            }
        }

        /// <summary>
        /// The default matches the name that IsOpenStreeMapProvider tests for, so a new control
        /// reports true.
        /// </summary>
        private string mapProvider = "OpenStreetMap";

        [DefaultValue("OpenStreetMap")]
        public string MapProvider
        {
            get
            {
                return this.mapProvider;
            }

            set
            {
                if (this.mapProvider == value)
                {
                    return;
                }

                this.mapProvider = value;

                NotifyPropertyChanged("MapProvider");

                if (this.mapObj == null)
                {
                    return;
                }

                this.mapObj.MapProvider = this.mapProvider;
            }
        }

        /// <summary>
        /// True for null, empty or exactly "OpenStreetMap"; string.Equals here is an ordinal,
        /// case-sensitive comparison, so "openstreetmap" gives false.
        /// </summary>
        public bool IsOpenStreeMapProvider
        {
            get
            {
                if (string.IsNullOrEmpty(mapProvider))
                {
                    return true;
                }

                if (string.Equals(mapProvider, "OpenStreetMap"))
                {
                    return true;
                }

                return false;
            }
        }

        private string geoJson = "";

        /// <summary>
        /// GeoJSON text goes to the map only when it differs from the stored value.
        /// </summary>
        public string GeoJson
        {

            get
            {
                return this.geoJson;
            }
            set
            {
                if (this.geoJson == value)
                {
                    return;
                }

                this.geoJson = value;

                NotifyPropertyChanged("GeoJson");

                if (this.mapObj == null)
                {
                    return;
                }

                this.mapObj.GeoJson = this.geoJson;
            }
        }

        private string geoJsonPath = "";


        /// <summary>
        /// Kept and announced to listeners; this class does not hand it to the map.
        /// </summary>
        public string GeoJsonPath
        {

            get
            {
                return this.geoJsonPath;
            }
            set
            {
                if (this.geoJsonPath == value)
                {
                    return;
                }

                this.geoJsonPath = value;

                NotifyPropertyChanged("GeoJsonPath");
            }
        }

        private bool enableZoom = true;

        /// <summary>
        /// There is no equality check, so every assignment notifies and forwards, even when the
        /// value is unchanged.
        /// </summary>
        public bool EnableZoom
        {

            get
            {
                return this.enableZoom;
            }
            set
            {
                this.enableZoom = value;

                NotifyPropertyChanged("EnableZoom");

                if (this.mapObj == null)
                {
                    return;
                }

                this.mapObj.EnableZoom = value;
            }
        }

        /// <summary>
        /// Map centre coordinates are held and forwarded as strings, with "0.0" as the starting
        /// text.
        /// </summary>
        private string centerPosLatitude = "0.0";

        public string CenterPosLatitude
        {

            get
            {
                return this.centerPosLatitude;
            }
            set
            {
                this.centerPosLatitude = value;

                if (this.mapObj == null)
                {
                    return;
                }

                NotifyPropertyChanged("CenterPosLatitude");

                this.mapObj.CenterPosLatitude = value;
            }
        }

        private string centerPosLongitude = "0.0";

        public string CenterPosLongitude
        {

            get
            {
                return this.centerPosLongitude;
            }
            set
            {
                this.centerPosLongitude = value;

                NotifyPropertyChanged("CenterPosLongitude");

                if (this.mapObj == null)
                {
                    return;
                }

                this.mapObj.CenterPosLongitude = value;
            }
        }

        private bool enableMarker = true;

        public bool  EnableMarker
        {
            get
            {
                return this.enableMarker;
            }
            set
            {
                if (this.enableMarker == value)
                {
                    return;
                }

                this.enableMarker = value;

                NotifyPropertyChanged("EnableMarker");

                if (this.mapObj == null)
                {
                    return;
                }

                this.mapObj.EnableMarker = this.enableMarker;
            }
        }

        /// <summary>
        /// Marker size starts at 10 by 10 and is forwarded as whole numbers.
        /// </summary>
        private int markerWidth = 10;

        public int MarkerWidth
        {
            get
            {
                return this.markerWidth;
            }
            set
            {
                if (this.markerWidth == value)
                {
                    return;
                }

                this.markerWidth = value;

                NotifyPropertyChanged("MarkerWidth");

                if (this.mapObj == null)
                {
                    return;
                }

                this.mapObj.MarkerWidth = this.markerWidth;
            }
        }

        private int markerHeight = 10;

        public int  MarkerHeight
        {
            get
            {
                return this.markerHeight;
            }
            set
            {
                if (this.markerHeight == value)
                {
                    return;
                }

                this.markerHeight = value;

                NotifyPropertyChanged("MarkerHeight");

                if (this.mapObj == null)
                {
                    return;
                }

                this.mapObj.MarkerHeight = this.markerHeight;
            }
        }

        private bool enableTooltip = true;

        public bool EnableTooltip
        {
            get
            {
                return this.enableTooltip;
            }
            set
            {
                if (this.enableTooltip == value)
                {
                    return;
                }

                this.enableTooltip = value;

                NotifyPropertyChanged("EnableTooltip");

                if (this.mapObj == null)
                {
                    return;
                }

                this.mapObj.EnableTooltip = this.enableTooltip;
            }
        }

        /// <summary>
        /// The default uses a {name} placeholder; the setter stores the value with no change check
        /// and raises no notification.
        /// </summary>
        private string tooltipFormat = "{name}";

        public string  TooltipFormat
        {
            get
            {
                return this.tooltipFormat;
            }

            set
            {
                this.tooltipFormat = value;
            }
        }

        /// <summary>
        /// Reads the map's own loaded state and returns false when there is no map.
        /// </summary>
        public bool IsMapLoaded
        {
            get
            {
                if (mapObj == null)
                {
                    return false;
                }

                return mapObj.IsMapLoaded;
            }
        }

        #region private params

        bool isZoomToCoordinates = false;
        Point minLatLongZoomToCoordinates;
        Point maxLatLongZoomToCoordinates;

        /// <summary>
        /// Subscribers receive a null sender; the marker details come only through the event
        /// arguments.
        /// </summary>
        public delegate void MarkerClickEventHandler(Object sender, MarkerChangedEventArgs e);
        public event MarkerClickEventHandler MarkerClicked;

        #endregion

        #endregion

        #region Extra functionality

        /// <summary>
        /// Set by StartRuntime from the trimmed HeaderLink; while it is null, HandleTagEvent does
        /// nothing. Dispose releases it.
        /// </summary>
        public ObjectReference headerRun;

        #endregion

        #region Private Methods

        private bool isMapLoaded = false;
        /// <summary>
        /// Makes EndInit run at most once, so UserControl_SizeChanged is never attached twice and
        /// fired twice per resize.
        /// </summary>
        private bool endInitAlreadyRun = false;

        #endregion

        public void EndInit()
        {
            if (endInitAlreadyRun)
            {
                return;
            }

            endInitAlreadyRun = true;

            WK.EndInit(this);

            this.SizeChanged += UserControl_SizeChanged;
        }

        #region Function

        /// <summary>
        /// Relays the map's click to this control's subscribers with sender replaced by null; the
        /// null check skips the call when nobody has subscribed.
        /// </summary>
        private void HTMLMapMarkerClicked(object sender, MarkerChangedEventArgs e)
        {
            if (MarkerClicked != null)
            {
                MarkerClicked(null, e);
            }
        }

        /// <summary>
        /// Resizes the map to follow the control when it is resized.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.mapObj == null)
            {
                return;
            }

            // The map element takes the new rendered size from the event, but MapWidth and
            // MapHeight take this control's Width and Height properties, which are the values set
            // on it rather than the rendered size.
            this.mapObj.Width = e.NewSize.Width;
            this.mapObj.Height = e.NewSize.Height;
            this.mapObj.MapHeight = this.Height;
            this.mapObj.MapWidth = this.Width;
        }

        /// <summary>
        /// Script resources for the HTML5 rendering, listed base libraries first, then the maps
        /// library, then this control's world map resource.
        /// </summary>
        public string[] ControlDataJS
        {
            get
            {
                return new string[] { "Libraries/ej2-base/dist/global/ej2-base.min.js", "Libraries/ej2-svg-base/dist/global/ej2-svg-base.min.js", "Libraries/ej2-data/dist/global/ej2-data.min.js", "Libraries/ej2-maps/dist/global/ej2-maps.min.js", "Resources/TMapsOSM/world_map.js" };
            }
        }

        /// <summary>
        /// Stylesheets for the HTML5 rendering: a local popup style and a web font.
        /// </summary>
        public string[] ControlDataCSS
        {
            get
            {
                return new string[] { "Libraries/ej2-popups/styles/material.css", "https://fonts.googleapis.com/css?family=Roboto:400,500" };
            }
        }

        /// <summary>
        /// Loads this control's icon image from a resource inside its own assembly.
        /// </summary>
        public static byte[] GetImage()
        {
            return WK.GetImageFromUri("pack://application:,,,/T.Portable.Controls.TMapsOSM;component/TMapsOSM.png");
        }


        /// <summary>
        /// Returns null, so no configuration control is offered.
        /// </summary>
        public IControlConfig GetConfigControl()
        {
            return null;
        }

        /// <summary>
        /// Does nothing in design mode. Otherwise it rebuilds the grid content, parses the header
        /// link into headerRun, registers HandleTagEvent on it unless a report update is in
        /// progress, and also queues HandleTagEvent with ObjectReference. Any exception is logged
        /// and swallowed, so a failure part-way leaves the control partly set up; a null
        /// HeaderLink, for example, throws at Trim.
        /// </summary>
        public void StartRuntime()
        {
            try
            {
                if (WK.IsDesignMode)
                {
                    return;
                }

                AddContentToControl();

                headerRun = ObjectReference.ParseExpression(this.HeaderLink.Trim(), null);

                if (!WK.IsUpdatingReport && headerRun != null)
                {
                    headerRun.RegisterEvent(HandleTagEvent);
                }

                ObjectReference.AddEventToExecute(HandleTagEvent);

            }
            catch (Exception ex)
            {
                WK.ExceptionLog(ex, null);
            }
        }

        /// <summary>
        /// Releases headerRun by reference and then unhooks the map's click relay.
        /// </summary>
        public void Dispose()
        {
            WK.Dispose(ref headerRun);

            this.mapObj.MarkerClicked -= HTMLMapMarkerClicked;
        }

        /// <summary>
        /// Copies the evaluated header reference into the shared TextBlock as a string and
        /// reassigns Header so the map shows it; exceptions are logged and not rethrown.
        /// </summary>
        public void HandleTagEvent()
        {
            try
            {
                if (headerRun != null)
                {
                  
                    this.tHeader.Text = TK.To<string>(headerRun.GetValue());
                    
                    if (this.mapObj == null)
                    {
                        return;
                    }

                    this.mapObj.Header = tHeader;
                }


            }
            catch (Exception ex)
            {
                WK.ExceptionLog(ex, null);
            }
        }

        /// <summary>
        /// Empty: no strings are collected from this control.
        /// </summary>
        public void GetStrings(object replaceControl)
        {
        }

        /// <summary>
        /// Empty: no strings are applied to this control.
        /// </summary>
        public void ApplyStrings(object replaceControl)
        {
        }

        /// <summary>
        /// The label, token and clipboard hooks below work only on HeaderLink, treated as a text
        /// field.
        /// </summary>
        public void GetLabels(object symbol)
        {
             WK.GetLabel(symbol, this.HeaderLink, eFieldTypeTk.Text);  
        }

        public void ResolveLabels(object symbol)
        {
            // Rewrites the backing field directly, so no notification is raised and the header
            // text is not refreshed.
            WK.ResolveLabel(symbol, ref _headerLink, eFieldTypeTk.Text);
        }

        public void GetTokens(object symbol)
        {
            WK.GetTokens(symbol, this.HeaderLink, eFieldTypeTk.Text);
        }

        public void ApplyTokens(object symbol)
        {
            // Goes through the setter, so the header text and notification are updated only when
            // the result differs.
            this.HeaderLink = WK.ApplyTokens(symbol, this.HeaderLink, eFieldTypeTk.Text);
        }

        public void OnFinishClipboardCopy()
        {
            this.HeaderLink = WK.OnFinishClipboardCopy(this.HeaderLink);
        }

        public void OnFinishClipboardPaste()
        {
            this.HeaderLink = WK.OnFinishClipboardPaste(this.HeaderLink);
        }

        public void OnStartClipboardCopy()
        {
            this.HeaderLink = WK.OnStartClipboardCopy(this.HeaderLink);
        }

        /// <summary>
        /// Runs the start and finish copy hooks on HeaderLink before saving, then opens the save
        /// for this display and element and writes HeaderLink under "Title"; SaveStart has to come
        /// before SaveLink.
        /// </summary>
        public void OnSave(int displayId, object el)
        {
            OnStartClipboardCopy();
            OnFinishClipboardCopy();

            WK.SaveHelper.SaveStart(displayId, el);
            WK.SaveHelper.SaveLink(HeaderLink, "Title");

        }

        #endregion

        #region Custom functions

        /// <summary>
        /// Called from both the constructor and StartRuntime. Clearing first removes the map before
        /// it is re-added, so the same element is never added to the grid a second time.
        /// </summary>
        private void AddContentToControl()
        {
            (this.Content as Grid).Children.Clear();

            if (WK.IsDesignMode)
            {
                return;
            }

            // Removing before adding keeps exactly one click subscription however many times this
            // method runs.
            this.mapObj.MarkerClicked -= HTMLMapMarkerClicked;
            this.mapObj.MarkerClicked += HTMLMapMarkerClicked;

            (this.Content as Grid).Children.Add(this.mapObj);
        }

        /// <summary>
        /// The marker methods below pass their arguments unchanged to the map; the overloads
        /// identify a marker either by name or by index.
        /// </summary>
        public void AddMarker(double latitude, double longitude, string name, string color, string shape, string tag)
        {
            if (mapObj == null)
            {
                return;
            }

            this.mapObj.AddMarker(latitude, longitude, name, color, shape, tag);
        }

        public void RemoveMarker(string markerName)
        {
            if (mapObj == null)
            {
                return;
            }

            this.mapObj.RemoveMarker(markerName);
        }
        public void RemoveMarker(int markerIndex)
        {
            if (mapObj == null)
            {
                return;
            }

            this.mapObj.RemoveMarker(markerIndex);
        }

        public void ClearMarkers()
        {
            if (mapObj == null)
            {
                return;
            }

            this.mapObj.ClearMarkers();
        }

        /// <summary>
        /// Latitude and longitude are nullable and are passed through as given, together with the
        /// target marker's name.
        /// </summary>
        public void ChangeMarkerSettings(double? latitude, double? longitude, string name, string color, string shape, string tag, string markerName)
        {
            if (mapObj == null)
            {
                return;
            }

            this.mapObj.ChangeMarkerSettings(latitude, longitude, name, color, shape, tag, markerName);
        }

        public void ChangeMarkerSettings(double? latitude, double? longitude, string name, string color, string shape, string tag, int markerIndex)
        {
            if (mapObj == null)
            {
                return;
            }

            this.mapObj.ChangeMarkerSettings(latitude, longitude, name, color, shape, tag, markerIndex);
        }

        public void AddNavigationLine(double latitude, double longitude, string dashArray, string color, double width, double angle, bool visible)
        {
            if (mapObj == null)
            {
                return;
            }

            this.mapObj.AddNavigationLine(latitude, longitude, dashArray, color, width, angle, visible);
        }

        public void ToggleNavigationLine(int navigationLineIndex)
        {
            if (mapObj == null)
            {
                return;
            }

            this.mapObj.ToggleNavigationLine(navigationLineIndex);
        }

        public void ToggleNavigationLine()
        {
            if (mapObj == null)
            {
                return;
            }

            this.mapObj.ToggleNavigationLine();
        }

        public void ToggleZoom()
        {
            if (mapObj == null)
            {
                return;
            }

            this.mapObj.ToggleZoom();
        }

        public void Refresh()
        {
            if (mapObj == null)
            {
                return;
            }

            this.mapObj.Refresh();
        }

        /// <summary>
        /// Lower-case alias that calls ZoomToCoordinates with the same bounds.
        /// </summary>
        public void zoomToCoordinates(double minLatitude, double minLongitude, double maxLatitude, double maxLongitude)
        {
            ZoomToCoordinates(minLatitude, minLongitude, maxLatitude, maxLongitude);
        }

        /// <summary>
        /// The bounds are the minimum and maximum latitude and longitude and go to the map
        /// unchanged.
        /// </summary>
        public void ZoomToCoordinates(double minLatitude, double minLongitude, double maxLatitude, double maxLongitude)
        {
            this.mapObj.ZoomToCoordinates(minLatitude, minLongitude, maxLatitude, maxLongitude);
        }

        #endregion

        #region Notify Property Changed

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the property name when it is omitted, though the setters here
        /// pass it explicitly; nothing is raised when there are no subscribers.
        /// </summary>
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

    /// <summary>
    /// Carries one marker's name, position, shape, colour and tag; the setters are internal, so
    /// code outside this assembly can read the values but not change them.
    /// </summary>
    public class MarkerChangedEventArgs : EventArgs
    {
        public string MarkerName { get; internal set; }
        public double MarkerLatitude { get; internal set; }
        public double MarkerLongitude { get; internal set; }
        public string MarkerShape { get; internal set; }
        public string MarkerColor { get; internal set; }
        public string MarkerTagName { get; internal set; }

        public MarkerChangedEventArgs(string markerName, double markerLatitude, double markerLongitude, string markerShape, string markerColor, string markerTagName)
        {
            this.MarkerName = markerName;
            this.MarkerLatitude = markerLatitude;
            this.MarkerLongitude = markerLongitude;
            this.MarkerShape = markerShape;
            this.MarkerColor = markerColor;
            this.MarkerTagName = markerTagName;
        }
    }
}
