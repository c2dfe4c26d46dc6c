using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using LinqToDB;
using LinqToDB.Data;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Helpers;
using P2ADataLinq.Navigraph;
using WelmeDor.Map;
using WelmeDor.Panels.Keyboards;
using WelmeDor.Utilities;

using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.ViewModel {
    public partial class DataMntVM : VMBase {

        /// <summary>
        /// The window this model drives. It is assigned from outside before Init runs; Init, the
        /// airport setter and most handlers reach into its map and controls with no null check, and
        /// only SetMapProvider tolerates it being null.
        /// </summary>
        public DataMntPanel dataMntPanel;
        /// <summary>
        /// Created on first use by either ImportTaxiPathsBtnClicked or ImportGates and then reused
        /// by both, so its button and radio handlers are attached once and the two commands share
        /// one panel, told apart only by ImportTarget.
        /// </summary>
        TaxiwayGateImportPanel taxiwayGateImportPanel;

        /// <summary>
        /// One overlay per kind of map content so each can be cleared on its own: clearing
        /// overlayTaxiPath wipes paths, taxi points and the hover tip without touching gates,
        /// runway labels, the drawn taxi route or ARTCC boundaries.
        /// </summary>
        MapOverlay overlayTaxiPath;
        MapOverlay overlayTaxiRoute;
        MapOverlay overlayUserAcft;
        MapOverlay overlayGates;
        MapOverlay overlayRwys;
        MapOverlay overlayCtlrBoundaries;
        /// <summary>
        /// The aircraft marker; its position is the start point of every taxi-route search and is
        /// changed by the Move Acft To Here menu command or when an airport is picked from the
        /// keyboard.
        /// </summary>
        GMap.NET.WindowsPresentation.GMapMarker acftMkr;
        /// <summary>
        /// Captured from the map center in Init and used only as the aircraft marker's first
        /// position.
        /// </summary>
        GMap.NET.PointLatLng curAcftPos;
        /// <summary>
        /// Set by the Set Active Runway menu command to the runway nearest the right-click spot;
        /// while it is null, ShowRouteToRunway falls back to taxiToPos.
        /// </summary>
        private Runway activeRunway;
        /// <summary>
        /// Set by the Set Taxi To Position menu command; both route commands treat an IsEmpty value
        /// as no target and then show a message instead of searching.
        /// </summary>
        private GMap.NET.PointLatLng taxiToPos;

        /// <summary>
        /// Builds every command object and nothing else. The SelectedMapSource assignment stores
        /// the default in settings, and the SetMapProvider it triggers returns at once because
        /// dataMntPanel is still null, so Init applies the provider later.
        /// </summary>
        public DataMntVM() {
            // Only an empty stored source gets the default; a source saved in an earlier session
            // is left as it is.
            if (string.IsNullOrEmpty(SelectedMapSource)) {
                SelectedMapSource = "Google Satellite";
            }
            ICAOBtnClickedCommand = new VMCommand(ICAOBtnClicked, CanClickICAOBtn);
            SaveBtnClickedCommand = new VMCommand(SaveBtnClicked, CanClickSaveBtn);
            CloseBtnClickedCommand = new VMCommand(CloseBtnClicked, CanClickCloseBtn);
            ShowTaxiPathsBtnClickedCommand = new VMCommand(ShowTaxiPathBtnClicked, CanShowTaxiPathBtn);
            ShowRouteToRwyBtnClickedCommand = new VMCommand(ShowRouteToRwyBtnClicked, CanShowRouteToRwyBtn);
            ShowRouteToGateBtnClickedCommand = new VMCommand(ShowRouteToGateBtnClicked, CanShowRouteToGateBtn);
            ImportTaxiPathsBtnClickedCommand = new VMCommand(ImportTaxiPathsBtnClicked, CanImportTaxiPaths);
            SaveTaxiPathsBtnClickedCommand = new VMCommand(SaveTaxiPathsBtnClicked, CanSaveTaxiPaths);
            LoadTaxiPathsBtnClickedCommand = new VMCommand(LoadTaxiPathsBtnClicked, CanLoadTaxiPaths);
            ShowHideGatesBtnClickedCommand = new VMCommand(ShowHideGates_Clicked, CanClick_ShowHideGates);
            ShowHideRunwaysCommand = new VMCommand(ShowHideRunways, CanShowHideRunways);
            SaveRunwayChangesCommand = new VMCommand(SaveRunwayChanges, CanSaveRunwayChanges);
            SaveGateEditsCommand = new VMCommand(SaveGateEdits, CanSaveGateEdits);
            ImportGatesBtnClickedCommand = new VMCommand(ImportGates, CanImportGates);
            SaveGatesBtnClickedCommand = new VMCommand(SaveGates, CanSaveGates);
            LoadGatesBtnClickedCommand = new VMCommand(LoadGates, CanLoadGates);
            ShowTaxiPtsBtnClickedCommand = new VMCommand(ShowTaxiPtsBtnClicked, CanShowTaxiPtsBtn);
            AddAirline_ClickedCommand = new VMCommand(AddAirline, CanAddAirline);
            RemoveAirline_ClickedCommand = new VMCommand(RemoveAirline, CanRemoveAirline);
            SaveAirline_ClickedCommand = new VMCommand(SaveAirline, CanSaveAirline);
            RefreshGateFavoriteAirlinesCommand = new VMCommand(RefreshGateFavoriteAirlines, CanRefreshGateFavoriteAirlines);
            StartDBConversion_ClickedCommand = new VMCommand(StartDBConversion, CanStartDBConversion);
            SetDefaultDBFilePaths_ClickedCommand = new VMCommand(SetDefaultDBFilePaths, CanSetDefaultDBFilePaths);
            CancelDBConversion_ClickedCommand = new VMCommand(CancelDBConversion, CanCancelDBConversion);
            // The ATC and ARTCC commands are created in their own init methods; none of them needs
            // the panel at construction time.
            InitARTCCCtlrs();
            InitATCCtlrs();
        }

        /// <summary>
        /// Call once, after dataMntPanel is set. It applies the stored map provider, creates the
        /// overlays on the panel's map, sets panning and zoom behaviour, wires marker and mouse
        /// handlers, places the aircraft marker at the map center, then loads the airline lists,
        /// the context menus and the data-maintenance settings. A second call would attach every
        /// handler again and create fresh overlays.
        /// </summary>
        public void Init() {
            // Now that the panel exists this call takes effect; the one made from the constructor
            // returned early.
            SetMapProvider();
            // The overlays must exist before the handlers below are attached, since those handlers
            // add to and clear these overlays directly.
            overlayTaxiPath = new MapOverlay(dataMntPanel.map, "overlayTaxiPath");
            overlayGates = new MapOverlay(dataMntPanel.map, "overlayGates");
            overlayRwys = new MapOverlay(dataMntPanel.map, "overlayRwys");
            overlayTaxiRoute = new MapOverlay(dataMntPanel.map, "overlayTaxiRoute");
            overlayUserAcft = new MapOverlay(dataMntPanel.map, "overlayUserAcft");
            overlayCtlrBoundaries = new MapOverlay(dataMntPanel.map, "overlayCtlrBoundaries");
            curAcftPos = dataMntPanel.map.Position;

            dataMntPanel.map.CanDragMap = true;
            // Left drag pans by default. onMap_MouseDown moves panning to the right button while a
            // marker is grabbed so the left drag moves the marker, and onMap_MouseUp gives panning
            // back to the left button.
            dataMntPanel.map.DragButton = MouseButton.Left;
            dataMntPanel.map.MouseWheelZoomEnabled = true;
            // Wheel zoom centers on the mouse position, so the point under the cursor stays in
            // view while zooming.
            dataMntPanel.map.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.MousePositionAndCenter;
            dataMntPanel.map.MultiTouchEnabled = true;
            dataMntPanel.map.ShowCenter = true;
            dataMntPanel.map.ShowTileGridLines = false;

            // Marker-level events feed enteredMarker, context-menu choice and taxi-point or gate
            // selection; map-level mouse events feed mapMousePos and marker dragging.
            dataMntPanel.map.OnMarker_MouseClicked += onMapMarker_MouseClicked;
            dataMntPanel.map.OnMarker_MouseEntered += onMapMarker_MouseEntered;
            dataMntPanel.map.OnMarker_MouseLeave += onMapMarker_MouseLeave;
            dataMntPanel.map.OnMarker_MouseUp += onMapMarker_MouseUp;
            dataMntPanel.map.OnMarker_MouseDown += onMapMarker_MouseDown;
            dataMntPanel.map.OnMapZoomChanged += onMap_ZoomChanged;
            dataMntPanel.map.OnMap_MouseClick += onMap_MouseClick;
            dataMntPanel.map.MouseMove += onMap_MouseMove;
            dataMntPanel.map.MouseUp += onMap_MouseUp;
            dataMntPanel.map.MouseDown += onMap_MouseDown;
            dataMntPanel.Topmost = true;
            // The aircraft marker starts at the current map center and lives on its own overlay so
            // clearing paths, gates or routes never removes it.
            acftMkr = new GMap.NET.WindowsPresentation.GMapMarker(curAcftPos);
            AcftMarker acftIcon = new AcftMarker(dataMntPanel.map, acftMkr, "AcftBizJetRed.png");
            acftMkr.Shape = acftIcon;
            overlayUserAcft.AddMarker(acftMkr);
            // Airlines are loaded before the menus; both use controls on the panel, which is why
            // they run here rather than in the constructor.
            LoadAirlines();
            // Builds the four context menus and sets the map's default menu; the command fields
            // must exist before any MenuItem is created, which LoadContextMenus orders itself.
            LoadContextMenus();
            AppSettings.LoadDataMntSettings();
        }

        #region map
        /// <summary>
        /// These display names must match the case labels in SetMapProvider; a name with no
        /// matching case leaves the current provider unchanged.
        /// </summary>
        private List<string> _mapSources = new List<string>() { "Bing Satellite", "Google Satellite", "Open Street Map" };
        public List<string> MapSourceList {
            get { return _mapSources; }
            set {
                if (Equals(MapSourceList, value)) return;
                _mapSources = value;
                RaisePropertyChanged("MapSourceList");
            }
        }
        private List<Taxiway> _Taxiways = new List<Taxiway>();
        /// <summary>
        /// Cache of named taxiways used by the rename logic and by the CurrentTaxiway lookup. Its
        /// setter also raises CurrentTaxiway, because that getter resolves the current taxiway by
        /// searching this list.
        /// </summary>
        internal List<Taxiway> Taxiways {
            get { return _Taxiways; }
            set {
                if (Equals(Taxiways, value)) return;
                _Taxiways = value;
                RaisePropertyChanged("CurrentTaxiway");
                RaisePropertyChanged("Taxiways");
            }
        }

        /// <summary>
        /// Resolves, and caches in _CurrentTaxiway, the taxiway of the selected path by name. It
        /// returns the cache when it still matches; otherwise it searches Taxiways for the selected
        /// path's name and, when none is found, builds a new Taxiway with that name at the path's
        /// airport without adding it to Taxiways. Example: the cache holds taxiway A and path B is
        /// selected, so the names differ and the getter looks up B.
        /// </summary>
        internal Taxiway CurrentTaxiway {
            get {
                // && binds tighter than ||, so the test reads: (nothing cached AND a path with a
                // non-empty name is selected) OR (a taxiway is cached whose name differs from the
                // selected path's name). Any other case returns the cache untouched.
                if (_CurrentTaxiway == null && currentTaxiPath != null && !string.IsNullOrEmpty(currentTaxiPathName) || _CurrentTaxiway != null && _CurrentTaxiway.Name != currentTaxiPathName) {
                    // A cached taxiway with no named path selected is dropped, so an unnamed or
                    // absent selection resolves to null.
                    if (string.IsNullOrEmpty(currentTaxiPathName)) {
                        _CurrentTaxiway = null;
                    } else {
                        _CurrentTaxiway = Taxiways.Where(t => t.Name == currentTaxiPathName).FirstOrDefault();
                        if (_CurrentTaxiway == null) {
                            _CurrentTaxiway = new Taxiway(currentTaxiPathName, currentTaxiPath.Airport);
                        }
                    }
                }
                return _CurrentTaxiway;
            }
        }

        private TaxiPath _currentTaxiPath;
        /// <summary>
        /// The path selected on the map, set by a left click on a route or by SelectTaxiPath and
        /// cleared when that path is hidden or deselected. The setter raises the name and
        /// CurrentTaxiway notifications too, since both are derived from this value.
        /// </summary>
        public TaxiPath currentTaxiPath {
            get { return _currentTaxiPath; }
            set {
                if (Equals(_currentTaxiPath, value)) return;
                _currentTaxiPath = value;
                RaisePropertyChanged("CurrentTaxiway");
                RaisePropertyChanged("currentTaxiPathName");
                RaisePropertyChanged("currentTaxiPath");
            }
        }
        /// <summary>
        /// Name shown for the selected path; reads an empty string when no path is selected, so
        /// bound text boxes never see null.
        /// </summary>
        public string currentTaxiPathName {
            get {
                if (currentTaxiPath != null) {
                    return currentTaxiPath.Name;
                } else {
                    return "";
                }
            }
            // Renaming works in one of two modes chosen by RenameFullTaxiway: full mode renames a
            // whole chain or taxiway at once, single mode moves only the selected path to the
            // taxiway with the new name. An unchanged name returns at once without notifications.
            set {
                if (string.Equals(currentTaxiPathName, value)) return;
                if (RenameFullTaxiway) {
                    // An empty new name in full mode changes nothing but still raises the
                    // notifications below.
                    if (!string.IsNullOrEmpty(value)) {
                        List<TaxiPath> paths = new List<TaxiPath>();
                        Taxiway tWay = Taxiways.Where(t => t.Name == value).FirstOrDefault();
                        // The selected path has no name yet: the chain of unnamed paths connected
                        // to it is walked and every path in it takes the new name.
                        if (string.IsNullOrEmpty(currentTaxiPath.Name)) {
                            // Every candidate here shares the empty name, so DistinctBy on Name
                            // keeps at most one path; at each step the walk follows a single
                            // unnamed neighbour and never branches.
                            paths = currentTaxiPath.AdjacentPaths.Where(p => string.IsNullOrEmpty(p.Name)).DistinctBy(x => x.Name).ToList();
                            if (tWay == null) {
                                tWay = new Taxiway(value, airport);
                            }
                            // The walk starts from the first unnamed neighbour, or from the
                            // selected path itself when no neighbour is unnamed.
                            TaxiPath curPath = paths.Count > 0 ? paths[0] : currentTaxiPath;
                            // Each step names the path before collecting its neighbours, so that
                            // path no longer passes the empty-name filter and is not visited
                            // again; the loop ends when the current path has no unnamed neighbour
                            // left.
                            while (curPath != null) {
                                curPath.Name = value;
                                tWay.Paths.Add(curPath);
                                paths = curPath.AdjacentPaths.Where(p => string.IsNullOrEmpty(p.Name)).DistinctBy(x => x.Name).ToList();
                                if (paths.Count > 0) {
                                    curPath = paths[0];
                                } else
                                    curPath = null;
                            }
                            // The collected paths are matched by Id against airport.TaxiPaths and
                            // those airport instances are renamed and stored as the taxiway's
                            // paths, so the taxiway ends up holding the objects the airport owns
                            // and saves.
                            List<TaxiPath> ways = airport.TaxiPaths.Where(p => tWay.Paths.Any(x => x.Id == p.Id)).ToList();
                            ways.ForEach(x => {
                                x.Name = value;
                            });
                            tWay.Paths = ways;
                        } else {
                            paths = airport.TaxiPaths.Where(p => p.Name == CurrentTaxiway.Name).ToList();
                            if (paths.Count > 0) {
                                paths.ForEach(x => {
                                    x.Name = value;
                                });
                            }
                            // When no taxiway resolves, only the selected path is renamed and a
                            // fresh taxiway with the new name becomes the cache.
                            if (CurrentTaxiway == null) {
                                currentTaxiPath.Name = value;
                                _CurrentTaxiway = new Taxiway(value, airport);
                            }
                        }
                    }
                } else {
                    Taxiway _as = Taxiways.Where(t => t.Name == value).FirstOrDefault();
                    if (_CurrentTaxiway != null) {
                        _CurrentTaxiway.Paths.Remove(currentTaxiPath);
                        currentTaxiPath.Name = value;
                        // An existing taxiway with the new name receives the path; otherwise a new
                        // taxiway becomes the cache and is appended to Taxiways so later lookups
                        // by that name find it.
                        if (_as != null)
                            _as.Paths.Add(currentTaxiPath);
                        else {
                            _CurrentTaxiway = new Taxiway(value, airport);
                            Taxiways.Add(_CurrentTaxiway);
                        }
                    }
                }
                // Raised after either mode so bound fields re-read both the name and the resolved
                // taxiway.
                RaisePropertyChanged("CurrentTaxiway");
                RaisePropertyChanged("currentTaxiPathName");
            }
        }

        private Taxiway _CurrentTaxiway;
        /// <summary>
        /// Stored in AppSettings rather than a field, so the chosen rename mode carries over to
        /// later sessions.
        /// </summary>
        public bool RenameFullTaxiway {
            get { return AppSettings.RenameFullTaxiWay; }
            set {
                if (RenameFullTaxiway == value) return;
                AppSettings.RenameFullTaxiWay = value;
                RaisePropertyChanged("RenameFullTaxiway");
            }
        }

        private TaxiPoint _currentTaxiPoint;
        /// <summary>
        /// The taxi point selected by clicking its marker. The path-building and delete commands
        /// read it as their starting or end point and usually clear it once used.
        /// </summary>
        public TaxiPoint currentTaxiPoint {
            get { return _currentTaxiPoint; }
            set {
                if (Equals(_currentTaxiPoint, value)) return;
                _currentTaxiPoint = value;
                RaisePropertyChanged("currentTaxiPoint");
            }
        }
        /// <summary>
        /// Each read enumerates the enum again and returns a fresh list, which the panel binds as
        /// combo-box choices; the same holds for the two lists below.
        /// </summary>
        public List<P2AEnums.TaxiPointType> TaxiPointTypes {
            get { return Enum.GetValues(typeof(P2AEnums.TaxiPointType)).Cast<P2AEnums.TaxiPointType>().ToList(); }
        }
        public List<P2AEnums.TaxiPathType> TaxiPathTypes {
            get { return Enum.GetValues(typeof(P2AEnums.TaxiPathType)).Cast<P2AEnums.TaxiPathType>().ToList(); }
        }
        public List<P2AEnums.surfaceType> SurfaceTypes {
            get { return Enum.GetValues(typeof(P2AEnums.surfaceType)).Cast<P2AEnums.surfaceType>().ToList(); }
        }
        /// <summary>
        /// Backed by AppSettings so the choice persists; the setter applies the new provider
        /// immediately through SetMapProvider.
        /// </summary>
        public string SelectedMapSource {
            get { return AppSettings.DataMntMapSource; }
            set {
                if (string.Equals(SelectedMapSource, value)) return;
                AppSettings.DataMntMapSource = value;
                SetMapProvider();
                RaisePropertyChanged("SelectedMapSource");
            }
        }
        /// <summary>
        /// Maps a display name to a GMap.NET provider. It does nothing while the panel is unset,
        /// which is the case when the constructor assigns a default, or for a name with no case.
        /// </summary>
        private void SetMapProvider() {
            if (dataMntPanel == null) return;
            switch (SelectedMapSource) {
                case "Google Satellite":
                    dataMntPanel.map.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleSatelliteMap;
                    break;
                case "Bing Satellite":
                    dataMntPanel.map.MapProvider = GMap.NET.MapProviders.GMapProviders.BingSatelliteMap;
                    break;
                case "Open Street Map":
                    dataMntPanel.map.MapProvider = GMap.NET.MapProviders.GMapProviders.OpenStreetMap;
                    break;
            }
        }
        #endregion

        #region ICAO Section
        private string _ICAO;
        /// <summary>
        /// Text of the ICAO box. It is set by the keyboard's Accept and by the airport setter, and
        /// the import, taxiway load and ATC commands key on it rather than on airport, so the two
        /// can differ after a failed lookup.
        /// </summary>
        public string IcaoCode {
            get { return _ICAO; }
            set {
                if (string.Equals(_ICAO, value)) return;
                _ICAO = value;
                RaisePropertyChanged("IcaoCode");
            }
        }
        private Airport _airport;
        /// <summary>
        /// The airport being maintained; most commands require it and return or show a message when
        /// it is null.
        /// </summary>
        public Airport airport {
            get {
                return _airport;
            }
            set {
                // A reference comparison: assigning the same instance raises nothing and leaves
                // the map where it is, while a null assignment is stored and raised without
                // recentering or reloading controllers.
                if (value != _airport) {
                    _airport = value;
                    RaisePropertyChanged("airport");
                    if (value != null) {
                        // IcaoCode is set first because DisplayATCCtlrs, called below, reads
                        // IcaoCode rather than the airport to load controllers.
                        IcaoCode = value.IcaoCode;
                        dataMntPanel.map.Position = value.Position.GMapPos;
                        // Zoom 14 is the airport view used throughout; DisplayARTCCCtlrs returns
                        // to the same zoom when ARTCC display is cleared.
                        dataMntPanel.map.Zoom = 14;
                        // Runways is computed from airport and has no setter, so this notification
                        // is the only thing that refreshes its bindings.
                        RaisePropertyChanged("Runways");
                        DisplayATCCtlrs();
                    }
                }
            }
        }

        /// <summary>
        /// The waypoint keyboard is created on the first ICAO click and reused; wptKeyboardFlyIn
        /// animates it in and out of the panel.
        /// </summary>
        WptKeyboard wptKeyboard;
        ControlFlyIn wptKeyboardFlyIn;

        private VMCommand _ICAOBtnClicked;
        public VMCommand ICAOBtnClickedCommand {
            get { return _ICAOBtnClicked; }
            set {
                if (Equals(_ICAOBtnClicked, value)) return;
                _ICAOBtnClicked = value;
                RaisePropertyChanged("ICAOBtnClickedCommand");
            }
        }
        /// <summary>
        /// Toggles the waypoint keyboard used to pick an airport. First use builds it with height
        /// 0, wires Back and Accept and adds it to the panel grid; later clicks only fly it in or
        /// out.
        /// </summary>
        private void ICAOBtnClicked() {
            GeoPoint keyboardCenter = null;
            if (wptKeyboard == null) {
                wptKeyboard = new WptKeyboard();
                wptKeyboardFlyIn = new ControlFlyIn();
                wptKeyboard.Height = 0;
                wptKeyboard.Width = 450;
                wptKeyboard.Margin = new Thickness(20, 80, 0, 80);
                wptKeyboardFlyIn = new ControlFlyIn();
                wptKeyboard.HorizontalAlignment = HorizontalAlignment.Left;
                wptKeyboard.VerticalAlignment = VerticalAlignment.Top;
                wptKeyboard.btnBack.Click += onWptKeyboardBackBtnClicked;
                wptKeyboard.btnAccept.Click += onWptKeyboardAcceptBtnClicked;
                dataMntPanel.gridMain.Children.Add(wptKeyboard);
            }
            // Height 0 is read as hidden: the keyboard is built at height 0, so a zero height
            // flies it in and any other height flies it out.
            if (wptKeyboard.Height == 0) {
                // The keyboard is centered, in order of preference, on the last waypoint of the
                // GPS flight plan, on a non-empty user aircraft position, or on the current map
                // center.
                if (DataMgr.GPSFltPlan.route.Count() > 0) {
                    keyboardCenter = DataMgr.GPSFltPlan.route.Last().Position;
                } else if (DataMgr.userAcft != null && !DataMgr.userAcft.Position.IsEmpty) {
                    keyboardCenter = DataMgr.userAcft.Position;
                } else {
                    keyboardCenter = new GeoPoint(dataMntPanel.map.Position.Lat, dataMntPanel.map.Position.Lng);
                }
                // Clearing the previous choice means Accept sees only a waypoint picked during
                // this opening.
                wptKeyboard.selectedWpt = null;
                wptKeyboard.Position = keyboardCenter;
                wptKeyboard.txtValue.Clear();
                wptKeyboard.txtValue.Focus();
                wptKeyboardFlyIn.FlyIn(dataMntPanel, wptKeyboard, P2AEnums.FlyInFromLocation.Bottom, 370, 150, false, false);
            } else {
                wptKeyboardFlyIn.FlyOut();
            }
        }
        private bool CanClickICAOBtn() {
            return true;
        }

        private void onWptKeyboardBackBtnClicked(object sender, RoutedEventArgs e) {
            wptKeyboardFlyIn.FlyOut();
        }
        /// <summary>
        /// Only an airport waypoint changes the airport; any other pick, or none, clears the ICAO
        /// text and leaves airport unchanged.
        /// </summary>
        private void onWptKeyboardAcceptBtnClicked(object sender, RoutedEventArgs e) {
            Wpt wpt = wptKeyboard.selectedWpt;
            if (wpt != null && wpt.Type == P2AEnums.WptType.Airport) {
                // Setting airport recenters the map at zoom 14 before the next step, so the
                // aircraft marker moved to the map position lands on the new airport. When the
                // lookup returns null the marker stays where it was.
                airport = DataMgr.GetBaseAirport(wpt.Identifier);
                if (airport != null) {
                    acftMkr.Position = dataMntPanel.map.Position;
                }
                IcaoCode = wpt.Identifier;
            } else {
                IcaoCode = "";
            }
            wptKeyboardFlyIn.FlyOut();
        }
        #endregion
        #region Control Buttons
        private VMCommand _saveBtnClicked;
        public VMCommand SaveBtnClickedCommand {
            get { return _saveBtnClicked; }
            set {
                if (Equals(_saveBtnClicked, value)) return;
                _saveBtnClicked = value;
                RaisePropertyChanged("SaveBtnClickedCommand");
            }
        }
        /// <summary>
        /// Saves the current airport's taxi paths and then its gates; gate failures are reported by
        /// SaveGateEdits in a message box, while the taxi path save has no handler here.
        /// </summary>
        private void SaveBtnClicked() {
            DataMgr.SaveTaxiPaths(airport);
            SaveGateEdits();
        }
        private bool CanClickSaveBtn() {
            return true;
        }

        private VMCommand _closeBtnClicked;
        public VMCommand CloseBtnClickedCommand {
            get { return _closeBtnClicked; }
            set {
                if (Equals(_closeBtnClicked, value)) return;
                _closeBtnClicked = value;
                RaisePropertyChanged("CloseBtnClickedCommand");
            }
        }
        private void CloseBtnClicked() {
            dataMntPanel.Close();
        }
        private bool CanClickCloseBtn() {
            return true;
        }

        /// <summary>
        /// Shared by both route commands: a route drawn by one is cleared by the next click of
        /// either.
        /// </summary>
        private bool TaxiRteVisible;

        private VMCommand _ShowRouteToRwyBtnClicked;
        public VMCommand ShowRouteToRwyBtnClickedCommand {
            get { return _ShowRouteToRwyBtnClicked; }
            set {
                if (Equals(_ShowRouteToRwyBtnClicked, value)) return;
                _ShowRouteToRwyBtnClicked = value;
                RaisePropertyChanged("ShowRouteToRwyBtnClickedCommand");
            }
        }
        private VMCommand _ShowRouteToGateBtnClicked;
        public VMCommand ShowRouteToGateBtnClickedCommand {
            get { return _ShowRouteToGateBtnClicked; }
            set {
                if (Equals(_ShowRouteToGateBtnClicked, value)) return;
                _ShowRouteToGateBtnClicked = value;
                RaisePropertyChanged("ShowRouteToGateBtnClickedCommand");
            }
        }
        private void ShowRouteToRwyBtnClicked() {
            ShowRouteToRunway();
        }
        private bool CanShowRouteToRwyBtn() {
            return true;
        }
        private void ShowRouteToGateBtnClicked() {
            ShowRouteToGate();
        }
        private bool CanShowRouteToGateBtn() {
            return true;
        }
        /// <summary>
        /// Toggles the taxi route to the active runway. A click while a route is shown clears the
        /// route overlay and stops; otherwise it searches from the aircraft marker and draws the
        /// result.
        /// </summary>
        private void ShowRouteToRunway() {
            if (TaxiRteVisible) {
                overlayTaxiRoute.ClearOverlay();
                TaxiRteVisible = false;
                return;
            }

            // The flag is set before the search, so a click that finds nothing still makes the
            // next click a clear.
            TaxiRteVisible = true;
            // The active runway is preferred as destination, and the aircraft marker must have a
            // position.
            if (activeRunway != null && !acftMkr.Position.IsEmpty) {
                // The search is first made with the last argument false; the true variant is tried
                // only when that finds no path at all.
                List<TaxiPath> paths = airport.FindTaxiRoute(activeRunway, new GeoPoint(acftMkr.Position), false);
                if (paths == null || paths.Count < 1) {
                    paths = airport.FindTaxiRoute(activeRunway, new GeoPoint(acftMkr.Position), true);
                }
                if (paths != null) {
                    DisplayTaxiRoute(paths, "Rwy", activeRunway);
                }
            } else {
                // Without an active runway the taxi-to position is used; here the second search is
                // tried when the first returns fewer than two paths.
                if (!taxiToPos.IsEmpty) {
                    List<TaxiPath> paths = airport.FindTaxiRoute(new GeoPoint(taxiToPos), new GeoPoint(acftMkr.Position), false);
                    if (paths == null || paths.Count < 2) {
                        paths = airport.FindTaxiRoute(new GeoPoint(taxiToPos), new GeoPoint(acftMkr.Position), true);
                    }
                    if (paths != null) {
                        DisplayTaxiRoute(paths, "Position", null);
                    }
                } else {
                    MessageBox.Show("Please set an Active Runway and the aircraft position.");
                }
            }
        }

        /// <summary>
        /// Same toggle and fallback pattern as ShowRouteToRunway, with the last gate marker clicked
        /// (currentGate) as destination and the taxi-to position as fallback.
        /// </summary>
        private void ShowRouteToGate() {
            if (TaxiRteVisible) {
                overlayTaxiRoute.ClearOverlay();
                TaxiRteVisible = false;
                return;
            }

            TaxiRteVisible = true;
            if (currentGate != null && !acftMkr.Position.IsEmpty) {
                // Fewer than two paths also triggers the retry here: a one-path result is searched
                // again with true.
                List<TaxiPath> paths = airport.FindTaxiRoute(currentGate.Position, new GeoPoint(acftMkr.Position), false);
                if (paths == null || paths.Count < 2) {
                    paths = airport.FindTaxiRoute(currentGate.Position, new GeoPoint(acftMkr.Position), true);
                }
                if (paths != null) {
                    DisplayTaxiRoute(paths, "Gate", currentGate);
                }
            } else {
                if (!taxiToPos.IsEmpty) {
                    List<TaxiPath> paths = airport.FindTaxiRoute(new GeoPoint(taxiToPos), new GeoPoint(acftMkr.Position), false);
                    if (paths == null || paths.Count < 2) {
                        paths = airport.FindTaxiRoute(new GeoPoint(taxiToPos), new GeoPoint(acftMkr.Position), true);
                    }
                    if (paths != null) {
                        DisplayTaxiRoute(paths, "Position", null);
                    }
                } else {
                    MessageBox.Show("Please set a Gate destination and the aircraft position.");
                }
            }
        }
        /// <summary>
        /// Draws the found route on the taxi-route overlay (a gate destination is marked by the map).
        /// destKind ("Rwy", "Gate", "Position") and dest name what the route leads to.
        /// </summary>
        private void DisplayTaxiRoute(List<TaxiPath> paths, string destKind, object dest) {
            overlayTaxiRoute.ClearOverlay();
            dataMntPanel.map.DisplayTaxiRoute(paths, overlayTaxiRoute, null, dest as Gate);
            // Logs the destination kind, the destination and the path names joined by spaces;
            // paths named A, B and C give "... : A B C".
            Log.Debug("Taxi route to " + destKind + " " + dest + ": " + string.Join(" ", paths.Select(p => p.Name)));
        }
        #endregion
        #region Taxi Paths
        /// <summary>
        /// "Taxiways" or "Gates" while the import panel is shown, "" once it is hidden. The import
        /// button sends anything other than "Taxiways" to the gate importers.
        /// </summary>
        private string ImportTarget;
        /// <summary>
        /// Written by worker threads before each import stage and read by onProgressChanged to
        /// place the stage's progress inside the bar.
        /// </summary>
        private string ImportSubject = "";
        /// <summary>
        /// Success flags set by the single-airport DoWork handlers of the XP importers and read by
        /// their completion handlers to choose the status text.
        /// </summary>
        private bool XPTaxiwayImportSuccess;
        private bool XPGateImportSuccess;
        /// <summary>
        /// Paths and points drawn in selection colours; PaintTaxiPoints checks HighlightedPoints,
        /// so a selected point keeps its gold pin when points are repainted.
        /// </summary>
        private List<TaxiPath> HighlightedPaths = new List<TaxiPath>();
        private List<TaxiPoint> HighlightedPoints = new List<TaxiPoint>();

        private string _ShowHideTaxiPathBtnText = "Show Paths";
        public string ShowHideTaxiPathBtnText {
            get { return _ShowHideTaxiPathBtnText; }
            set {
                if (string.Equals(_ShowHideTaxiPathBtnText, value)) return;
                _ShowHideTaxiPathBtnText = value;
                RaisePropertyChanged("ShowHideTaxiPathBtnText");
            }
        }

        private VMCommand _ShowTaxiPathsBtnClicked;
        public VMCommand ShowTaxiPathsBtnClickedCommand {
            get { return _ShowTaxiPathsBtnClicked; }
            set {
                if (Equals(_ShowTaxiPathsBtnClicked, value)) return;
                _ShowTaxiPathsBtnClicked = value;
                RaisePropertyChanged("ShowTaxiPathsBtnClickedCommand");
            }
        }
        /// <summary>
        /// The button text doubles as the show/hide state. ShowAllTaxiPaths ends by setting it to
        /// "Hide", so any text other than "Show Paths" counts as shown and the next click hides.
        /// </summary>
        private void ShowTaxiPathBtnClicked() {
            if (ShowHideTaxiPathBtnText == "Show Paths") {
                ShowHideTaxiPathBtnText = "Hide Paths";
                ShowAllTaxiPaths();
            } else {
                HideAllTaxiPaths();
                ShowHideTaxiPathBtnText = "Show Paths";
            }
        }
        private bool CanShowTaxiPathBtn() {
            return true;
        }

        /// <summary>
        /// Removes each path's route through HideTaxiPath. The overlay argument is only checked for
        /// null; removal always works on overlayTaxiPath. An empty list does nothing.
        /// </summary>
        private void HideTaxiPaths(List<TaxiPath> paths, MapOverlay overlay, bool ignoreTaxiPoints = false) {
            if (!paths.Any() || overlay == null) return;

            foreach (TaxiPath path in paths) {
                HideTaxiPath(path, ignoreTaxiPoints);
            }
        }
        /// <summary>
        /// Draws each path red for a runway and green otherwise through ShowTaxiPath. With
        /// ignoreTaxiPoints true only the lines are redrawn, which the drag and delete handlers use
        /// when the point markers are already on the map.
        /// </summary>
        private void ShowTaxiPaths(List<TaxiPath> paths, MapOverlay overlay, bool ignoreTaxiPoints = false) {
            if (!paths.Any() || overlay == null) return;

            foreach (TaxiPath path in paths) {
                if (path.Type == P2AEnums.TaxiPathType.Runway) {
                    ShowTaxiPath(path, Brushes.Red);
                } else {
                    ShowTaxiPath(path, Brushes.Green);
                }
                // This painting sits inside the loop, so it runs once per path over the whole
                // list; PaintTaxiPoints removes duplicate points within one call but not across
                // calls.
                if (!ignoreTaxiPoints) {
                    List<TaxiPath> rwyPaths = paths.Where(t => t.Type == P2AEnums.TaxiPathType.Runway).ToList();
                    if (rwyPaths.Count > 0 && !ignoreTaxiPoints) {
                        List<TaxiPoint> rwyTaxiPts = rwyPaths.Select(p => p.TaxiPoints).ToList().SelectMany(x => x).ToList();
                        PaintTaxiPoints(rwyTaxiPts, P2AEnums.TaxiPathType.Runway, overlayTaxiPath);
                    }

                    // Only taxiway paths with exactly two points contribute points, the same paths
                    // PaintTaxiPath is able to draw.
                    List<TaxiPath> taxPaths = paths.Where(t => t.Type == P2AEnums.TaxiPathType.Taxiway && t.TaxiPoints.Count == 2).ToList();
                    if (taxPaths.Count > 0 && !ignoreTaxiPoints) {
                        List<TaxiPoint> taxiPts = taxPaths.Select(p => p.TaxiPoints).ToList().SelectMany(x => x).ToList();
                        PaintTaxiPoints(taxiPts, P2AEnums.TaxiPathType.Taxiway, overlayTaxiPath);
                    }
                }
            }
        }
        /// <summary>
        /// Redraws every drawable path and point of the airport from scratch, runways first, after
        /// clearing the path overlay. Returns without drawing when no airport or no path list is
        /// loaded.
        /// </summary>
        private void ShowAllTaxiPaths() {
            if (airport == null) return;
            if (airport.TaxiPaths == null) return;
            overlayTaxiPath.ClearOverlay();

            System.Windows.Media.Brush brush;

            // Runway paths are drawn red and their points painted with Runway as the path type,
            // which picks red pins for normal and hold-short points.
            List<TaxiPath> tPaths = airport.TaxiPaths.Where(t => t.Type == P2AEnums.TaxiPathType.Runway).ToList();
            List<List<TaxiPoint>> rwyTaxiPtsTemp = tPaths.Select(p => p.TaxiPoints).ToList();
            List<TaxiPoint> rwyTaxiPts = new();
            foreach (List<TaxiPoint> ts in rwyTaxiPtsTemp) {
                rwyTaxiPts.AddRange(ts);
            }

            brush = Brushes.Red;
            foreach (TaxiPath path in tPaths) {
                PaintTaxiPath(path, brush, false, overlayTaxiPath);
            }
            PaintTaxiPoints(rwyTaxiPts, P2AEnums.TaxiPathType.Runway, overlayTaxiPath);


            // Only taxiway-type paths with exactly two points are drawn; other types, and paths
            // with any other point count, stay off the map. Points are deduplicated by Id, so
            // paths A-B and B-C paint A, B and C once each.
            List<TaxiPath> taxPaths = airport.TaxiPaths.Where(t => t.Type == P2AEnums.TaxiPathType.Taxiway && t.TaxiPoints.Count == 2).ToList();
            List<TaxiPoint> taxiPts = taxPaths.Select(p => p.TaxiPoints).ToList().SelectMany(x => x).DistinctBy(x => x.Id).ToList();
            brush = Brushes.Green;
            foreach (TaxiPath path in taxPaths) {
                PaintTaxiPath(path, brush, false, overlayTaxiPath);
            }

            PaintTaxiPoints(taxiPts, P2AEnums.TaxiPathType.Taxiway, overlayTaxiPath);

            // "Hide" rather than "Hide Paths"; onMap_ZoomChanged tests for this exact text.
            ShowHideTaxiPathBtnText = "Hide";
        }

        /// <summary>
        /// Chooses a pin image per point and draws it on the overlay. Priority is: highlighted
        /// gives gold, parking gives green, then the point type, where pathType decides the colour
        /// of hold-short and normal points. Example: a Normal point painted in a Runway call gets a
        /// red pin, the same point in a Taxiway call a green one.
        /// </summary>
        private void PaintTaxiPoints(List<TaxiPoint> tPoints, P2AEnums.TaxiPathType pathType, MapOverlay overlay) {
            try {
                // Points shared by several paths appear several times in the incoming list;
                // deduplicating by Id draws each marker once per call.
                tPoints = tPoints.DistinctBy(p => p.Id).ToList();

                foreach (TaxiPoint tPoint in tPoints) {
                    string img = string.Empty;
                    if (HighlightedPoints.Contains(tPoint)) {
                        img = "GoldPin64.png";
                    } else if (tPoint.Type == P2AEnums.TaxiPointType.Parking) {
                        img = "GrnPin64.png";
                    } else {
                        switch (tPoint.Type) {
                            case P2AEnums.TaxiPointType.ILSHoldShort:
                            case P2AEnums.TaxiPointType.HoldShortLine:
                                if (pathType == P2AEnums.TaxiPathType.Runway) {
                                    img = "RedPin64.png";
                                } else if (pathType == P2AEnums.TaxiPathType.Taxiway) {
                                    img = "GrnPin64.png";
                                } else {
                                    // A hold-short point painted for a path type other than Runway
                                    // or Taxiway gets a light blue pin.
                                    img = "LtBluePin64.png";
                                }
                                break;
                            case P2AEnums.TaxiPointType.ILSHoldShortCritical:
                                img = "OrangePin64.png";
                                break;
                            case P2AEnums.TaxiPointType.HoldShortCritical:
                                img = "OrangePin64.png";
                                break;
                            case P2AEnums.TaxiPointType.Normal:
                                if (pathType == P2AEnums.TaxiPathType.Runway) {
                                    img = "RedPin64.png";
                                } else {
                                    img = "GrnPin64.png";
                                }
                                break;
                            case P2AEnums.TaxiPointType.MarkingHoldShortLine:
                                img = "OrangePin64.png";
                                break;
                            case P2AEnums.TaxiPointType.MarkingILSHoldShortLine:
                                img = "ChartrusePin64.png";
                                break;
                            // Any type not listed above falls back to a red pin.
                            default:
                                img = "RedPin64.png";
                                break;
                        }
                    }
                    dataMntPanel.map.DisplayTaxiPoint(tPoint, img, overlay);
                }
            } catch (Exception) {
            }
        }
        /// <summary>
        /// Draws one line for a path with exactly two points, width 3, and returns for any other
        /// path. The route's Tag holds the path so GetTaxiPathRoute and the mouse handlers can map
        /// the shape back to it.
        /// </summary>
        private void PaintTaxiPath(TaxiPath path, System.Windows.Media.Brush lineBrush, bool InstantRefresh, MapOverlay overlay) {
            if (path == null || path.TaxiPoints == null || path.TaxiPoints.Count != 2) return;
            try {
                List<GMap.NET.PointLatLng> linePts = new();
                foreach (TaxiPoint tp in path.TaxiPoints) {
                    linePts.Add(tp.Position.GMapPos);
                }
                MapRoute route = new(linePts, 3, lineBrush, 1.0, true);
                route.Tag = path;
                // These handlers give the hover label, the swap to the path context menu and
                // left-click selection.
                route.Shape.MouseEnter += onMapRoute_MouseEntered;
                route.Shape.MouseLeave += onMapRoute_MouseLeave;
                route.Shape.MouseDown += onMapRoute_MouseDown;
                overlay.AddRoute(route);
            } catch (Exception) {
            }
        }
        /// <summary>
        /// Clears the overlay and the map's record of displayed taxi points together so the two
        /// stay in step.
        /// </summary>
        private void HideAllTaxiPaths() {
            overlayTaxiPath.ClearOverlay();
            dataMntPanel.map.DisplayedTaxiPoints.Clear();
        }

        private VMCommand _ImportTaxiPathsBtnClicked;
        public VMCommand ImportTaxiPathsBtnClickedCommand {
            get { return _ImportTaxiPathsBtnClicked; }
            set {
                if (Equals(_ImportTaxiPathsBtnClicked, value)) return;
                _ImportTaxiPathsBtnClicked = value;
                RaisePropertyChanged("ImportTaxiPathsBtnClickedCommand");
            }
        }
        /// <summary>
        /// Create or hide the small control panel that has taxiway import options
        /// - FSX, P3D, MSFS and X-Plane import operations
        /// - Full import and airport at a time import
        /// </summary>
        private void ImportTaxiPathsBtnClicked() {
            // The import panel and its handlers are built once and shared with ImportGates.
            if (taxiwayGateImportPanel == null) {
                taxiwayGateImportPanel = new TaxiwayGateImportPanel(this);
                taxiwayGateImportPanel.DataContext = this;
                taxiwayGateImportPanel.btnCancelImport.Click += onTaxiwayImportPanelCancelBtnClicked;
                taxiwayGateImportPanel.btnBack.Click += onTaxiwayImportPanelBackBtnClicked;
                taxiwayGateImportPanel.btnImport.Click += onTaxiwayImportPanelImportBtnClicked;
                taxiwayGateImportPanel.rbFSXImport.Checked += onTaxiwayImportPanelSourceRadioButtonClicked;
                taxiwayGateImportPanel.rbMSFSImport.Checked += onTaxiwayImportPanelSourceRadioButtonClicked;
                taxiwayGateImportPanel.rbP3DImport.Checked += onTaxiwayImportPanelSourceRadioButtonClicked;
                taxiwayGateImportPanel.rbXPlaneImport.Checked += onTaxiwayImportPanelSourceRadioButtonClicked;
            }
            // Three states: another page in the frame installs the panel, sets the taxiway target
            // and restores the saved source; the panel installed but hidden shows it again; the
            // panel shown hides it and clears the target. The map grid is hidden whenever the
            // panel is visible.
            if (dataMntPanel.mainFrame.Content != taxiwayGateImportPanel) {
                dataMntPanel.mapGrid.Visibility = Visibility.Hidden;
                ImportTarget = "Taxiways";
                dataMntPanel.mainFrame.Content = taxiwayGateImportPanel;
                taxiwayGateImportPanel.ImportSourceName = AppSettings.TaxiwayGateImportSource;
            } else {
                if (dataMntPanel.mainFrame.Visibility != Visibility.Visible) {
                    ImportTarget = "Taxiways";
                    dataMntPanel.mapGrid.Visibility = Visibility.Hidden;
                    dataMntPanel.mainFrame.Visibility = Visibility.Visible;
                } else {
                    ImportTarget = "";
                    dataMntPanel.mainFrame.Visibility = Visibility.Hidden;
                    dataMntPanel.mapGrid.Visibility = Visibility.Visible;
                }
            }
        }
        private bool CanImportTaxiPaths() {
            return true;
        }
        /// <summary>
        /// Copies the panel's folder and source into this model and AppSettings on the UI thread,
        /// then writes the folder settings out.
        /// </summary>
        private void onTaxiwayImportPanelSourceRadioButtonClicked(object sender, EventArgs e) {
            Application.Current.Dispatcher.Invoke(new Action(() => {
                ImportFolderName = taxiwayGateImportPanel.ImportFolderName;
                AppSettings.TaxiwayGateImportSource = taxiwayGateImportPanel.ImportSourceName;
            }));
            AppSettings.SaveFolderSettings();
        }
        private void onTaxiwayImportPanelBackBtnClicked(object sender, EventArgs e) {
            taxiwayGateImportPanel.progBarImports.Value = 0;
            dataMntPanel.mainFrame.Visibility = Visibility.Hidden;
            dataMntPanel.mapGrid.Visibility = Visibility.Visible;
        }

        private void onTaxiwayImportPanelCancelBtnClicked(object sender, EventArgs e) {
            taxiwayGateImportPanel.progBarImports.Value = 0;
        }

        /// <summary>
        /// Runs the import chosen on the panel. The first three sources each read their own folder
        /// text box and share the Make-Rwys importers; the last uses the XP importers. ImportTarget
        /// picks taxiways or gates, and a source name matching no case does nothing.
        /// </summary>
        private void onTaxiwayImportPanelImportBtnClicked(object sender, EventArgs e) {
            string src = taxiwayGateImportPanel.ImportSourceName;
            switch (src) {
                case "FSX": {
                        // Dispatcher.Invoke runs synchronously, so ImportFolderName is set before
                        // the importer below reads it.
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            ImportFolderName = taxiwayGateImportPanel.txtFSXTaxiImportFolder.Text;
                        }));
                        if (ImportTarget == "Taxiways") {
                            ImportMakeRwysTaxiways();
                        } else {
                            ImportMakeRwysGates();
                        }
                    }
                    break;
                case "P3D": {
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            ImportFolderName = taxiwayGateImportPanel.txtP3DTaxiImportFolder.Text;
                        }));
                        if (ImportTarget == "Taxiways") {
                            ImportMakeRwysTaxiways();
                        } else {
                            ImportMakeRwysGates();
                        }
                    }
                    break;
                case "MSFS": {
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            ImportFolderName = taxiwayGateImportPanel.txtMSFSTaxiImportFolder.Text;
                        }));
                        if (ImportTarget == "Taxiways") {
                            ImportMakeRwysTaxiways();
                        } else {
                            ImportMakeRwysGates();
                        }
                    }
                    break;
                case "X-Plane": {
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            ImportFolderName = taxiwayGateImportPanel.txtXPlaneTaxiImportFolder.Text;
                        }));
                        if (ImportTarget == "Taxiways") {
                            ImportXPTaxiways();
                        } else {
                            ImportXPGates();
                        }
                    }
                    break;
            }
        }

        private string _ImportFolderName;
        /// <summary>
        /// Folder handed to the importers; it is set on the UI thread before a worker starts, and
        /// the XP DoWork handlers read it again from the panel.
        /// </summary>
        public string ImportFolderName {
            get { return _ImportFolderName; }
            set {
                if (string.Equals(_ImportFolderName, value)) return;
                _ImportFolderName = value;
                RaisePropertyChanged("ImportFolderName");
            }
        }

        private string _AirportsDone = "Airports Done: 0";
        /// <summary>
        /// Status text under the progress bar, updated by the progress handler and the completion
        /// handlers.
        /// </summary>
        public string AirportsDoneStr {
            get { return _AirportsDone; }
            set {
                if (string.Equals(_AirportsDone, value)) return;
                _AirportsDone = value;
                RaisePropertyChanged("AirportsDoneStr");
            }
        }
        // Progress event fired by workers for importing taxis, gates or runways
        private void onProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Will display percentage of airports imported if importing all airports
            // Will display % done in the import if importing at an airport level
            if (!AppSettings.ImportAllAirports || taxiwayGateImportPanel.ImportSourceName == "X-Plane") {
                // Single-airport imports and every XP import map the reported percent into a band
                // per stage; XP values pass straight through.
                int ProgPct = 0;
                AirportsDoneStr = "Percent Done: " + e.ProgressPercentage.ToString();
                // X-Plane can import from a single airport or all airports
                // so it is treated independantly from the other sources
                if (taxiwayGateImportPanel.ImportSourceName == "X-Plane") {
                    ProgPct = e.ProgressPercentage;
                } else if (ImportSubject == "Taxiways") {
                    // The taxiway stage fills 0 to 80: a report of 50 shows 40, and 100 shows 80.
                    ProgPct = (int)(0.80 * e.ProgressPercentage);
                } else {
                    // Any other stage fills 80 to 100: a report of 50 shows 80 + 10 = 90, so a
                    // gates-only single import starts at 80.
                    ProgPct = 80 + (int)(0.20 * e.ProgressPercentage);
                }
                // Caps the bar at 100 whatever the stage arithmetic gives.
                ProgPct = Math.Min(100, ProgPct);
                taxiwayGateImportPanel.progBarImports.Dispatcher.Invoke(() => taxiwayGateImportPanel.progBarImports.Value = ProgPct);
            } else if (AppSettings.ImportAllAirports) {
                // All-airport imports from the non-XP sources.
                double ProgPct = 0.0;
                int totalAirports = DataMgr.BaseAirports.Count;
                // The reported value is divided by the number of base airports, so here it is read
                // as a count of airports done: 250 of 1000 gives 0.25.
                double pctDone = (double)e.ProgressPercentage / totalAirports;
                if (ImportSubject == "Taxiways") {
                    // The taxiway stage fills 0 to 80: 0.25 shows 20.
                    ProgPct = 0.80 * pctDone * 100;
                } else {
                    // Other stages fill 60 to 100: 0.25 shows 70, and a stage reporting 0 shows
                    // 60.
                    ProgPct = (0.60 + 0.40 * pctDone) * 100;
                }
                ProgPct = Math.Min(100, ProgPct);
                // The status text shows the rounded percent, for example 69.6 as 70.
                AirportsDoneStr = "Percent Done: " + Math.Round(ProgPct, 0).ToString();
                taxiwayGateImportPanel.progBarImports.Dispatcher.Invoke(() => taxiwayGateImportPanel.progBarImports.Value = ProgPct);
            }
        }
        /// <summary>
        /// Static pass-throughs to AppSettings so the import panel can bind the two options.
        /// </summary>
        public static bool OverwriteModifiedAirports {
            get { return AppSettings.OverwriteModifiedAirports; }
            set { AppSettings.OverwriteModifiedAirports = value; }
        }
        public static bool ImportAllAirports {
            get { return AppSettings.ImportAllAirports; }
            set { AppSettings.ImportAllAirports = value; }
        }
        /// <summary>
        /// Imports XP taxiways either for every airport or for the airport in the ICAO box, on a
        /// background worker whose progress feeds onProgressChanged.
        /// </summary>
        private void ImportXPTaxiways() {
            BackgroundWorker worker = new() {
                WorkerReportsProgress = true
            };
            worker.ProgressChanged += onProgressChanged;

            if (taxiwayGateImportPanel.chkImportForAllAirports.IsChecked.Value) {
                AppSettings.ImportAllAirports = true;
                // Before the worker starts, either every taxiway is cleared or, when modified
                // airports are protected, only unmodified ones, so edited airports keep theirs.
                if (AppSettings.OverwriteModifiedAirports) {
                    TaxiwayDataMgr.ClearAllTaxiways();
                } else {
                    TaxiwayDataMgr.ClearUnmodifiedTaxiways();
                }
                // A report of 1 before the worker starts moves the bar off zero at once.
                worker.ReportProgress(1);
                worker.DoWork += worker_ImportAllXPlaneTaxiwaysDoWork;
                worker.RunWorkerCompleted += worker_ImportAllXPlaneTaxiwaysWorkDone;
                worker.RunWorkerAsync();
            } else {
                if (!string.IsNullOrEmpty(IcaoCode)) {
                    AppSettings.ImportAllAirports = false;
                    // A failed backup asks the user; No stops before anything is cleared or
                    // imported.
                    if (!TaxiwayDataMgr.BackupTaxiways(IcaoCode)) {
                        MessageBoxResult result = MessageBox.Show("Unable to backup taxiways for " + IcaoCode + ".  Do you wish to continue?", "Backup Error",
                            MessageBoxButton.YesNo, MessageBoxImage.Error);
                        if (result == MessageBoxResult.No) {
                            return;
                        }
                    }
                    worker.DoWork += worker_ImportAptXPlaneTaxiwaysDoWork;
                    worker.RunWorkerCompleted += worker_ImportAptXPlaneTaxiwaysWorkDone;
                    worker.RunWorkerAsync();
                } else {
                    // A single-airport import needs an ICAO code; the user is told to enter one or
                    // tick the all-airports option.
                    System.Windows.MessageBox.Show("You need to enter an Airport in the ICAO box to import from a single airport.  Or you can check the All Airports option to import all airports.", "Missing Airport ICAO", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }
        /// <summary>
        /// Runs on the worker thread: the subject is set for progress scaling and the folder is
        /// read from the text box through the dispatcher, since WPF controls belong to the UI
        /// thread.
        /// </summary>
        private void worker_ImportAllXPlaneTaxiwaysDoWork(object sender, DoWorkEventArgs e) {
            var worker = sender as BackgroundWorker;
            ImportSubject = "Taxiways";
            Application.Current.Dispatcher.Invoke(new Action(() => {
                ImportFolderName = taxiwayGateImportPanel.txtXPlaneTaxiImportFolder.Text;
            }));
            // The overwrite flag is passed on so the importer can skip modified airports.
            TaxiwayDataMgr.ImportAllXPlaneTaxiways(ImportFolderName, worker, AppSettings.OverwriteModifiedAirports);
        }
        /// <summary>
        /// Reloads the airport list, re-selects the airport in the ICAO box so the map and
        /// controllers refresh, and fills the bar.
        /// </summary>
        private void worker_ImportAllXPlaneTaxiwaysWorkDone(object sender, RunWorkerCompletedEventArgs e) {
            DataMgr.LoadAirports();
            if (!string.IsNullOrEmpty(IcaoCode)) {
                airport = DataMgr.GetBaseAirport(IcaoCode);
            }
            taxiwayGateImportPanel.progBarImports.Dispatcher.Invoke(new Action(() => {
                taxiwayGateImportPanel.progBarImports.Value = 100;
            }));
            AirportsDoneStr = "Taxiway Import Successful";
        }
        private void worker_ImportAptXPlaneTaxiwaysDoWork(object sender, DoWorkEventArgs e) {
            var worker = sender as BackgroundWorker;
            ImportSubject = "Taxiways";
            Application.Current.Dispatcher.Invoke(new Action(() => {
                ImportFolderName = taxiwayGateImportPanel.txtXPlaneTaxiImportFolder.Text;
            }));
            // The importer's result is kept for the completion handler's status text.
            XPTaxiwayImportSuccess = TaxiwayDataMgr.ImportAptXPlaneTaxiways(ImportFolderName, worker, IcaoCode);
        }
        private void worker_ImportAptXPlaneTaxiwaysWorkDone(object sender, RunWorkerCompletedEventArgs e) {
            DataMgr.LoadAirports();
            // Re-selecting through the setter recenters the map only when DataMgr returns a
            // different instance than the one held.
            airport = DataMgr.GetBaseAirport(IcaoCode);
            taxiwayGateImportPanel.progBarImports.Dispatcher.Invoke(new Action(() => {
                taxiwayGateImportPanel.progBarImports.Value = 100;
            }));
            if (XPTaxiwayImportSuccess) {
                AirportsDoneStr = "Taxiway Import Successful for " + IcaoCode;
            } else {
                AirportsDoneStr = "No Taxiways Imported for " + IcaoCode;
            }
        }
        /// <summary>
        /// Imports XP gates. The all-airports branch clears every gate whatever
        /// OverwriteModifiedAirports says, and still passes that flag to the importer; the
        /// single-airport branch backs up the airport's gates first.
        /// </summary>
        private void ImportXPGates() {
            BackgroundWorker worker = new() {
                WorkerReportsProgress = true
            };
            worker.ProgressChanged += onProgressChanged;

            if (taxiwayGateImportPanel.chkImportForAllAirports.IsChecked.Value) {
                AppSettings.ImportAllAirports = true;
                GateDataMgr.ClearAllGates();
                worker.ReportProgress(1);
                worker.DoWork += worker_ImportAllXPlaneGatesDoWork;
                worker.RunWorkerCompleted += worker_ImportAllXPlaneGatesWorkDone;
                worker.RunWorkerAsync();
            } else {
                if (!string.IsNullOrEmpty(IcaoCode)) {
                    AppSettings.ImportAllAirports = false;
                    if (!GateDataMgr.BackupGates(IcaoCode)) {
                        MessageBoxResult result = MessageBox.Show("Unable to backup Gates for " + IcaoCode + ".  Do you wish to continue?", "Backup Error",
                            MessageBoxButton.YesNo, MessageBoxImage.Error);
                        if (result == MessageBoxResult.No) {
                            return;
                        }
                    }
                    worker.DoWork += worker_ImportAptXPlaneGatesDoWork;
                    worker.RunWorkerCompleted += worker_ImportAptXPlaneGatesWorkDone;
                    worker.RunWorkerAsync();
                } else {
                    System.Windows.MessageBox.Show("You need to enter an Airport in the ICAO box to import from a single airport.  Or you can check the All Airports option to import all airports.", "Missing Airport ICAO", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }
        /// <summary>
        /// The gate importer reads the same folder text box as the taxiway importer for this
        /// source.
        /// </summary>
        private void worker_ImportAllXPlaneGatesDoWork(object sender, DoWorkEventArgs e) {
            var worker = sender as BackgroundWorker;
            ImportSubject = "Gates";
            Application.Current.Dispatcher.Invoke(new Action(() => {
                ImportFolderName = taxiwayGateImportPanel.txtXPlaneTaxiImportFolder.Text;
            }));
            GateDataMgr.ImportAllXPlaneGates(ImportFolderName, worker, AppSettings.OverwriteModifiedAirports);
        }
        private void worker_ImportAllXPlaneGatesWorkDone(object sender, RunWorkerCompletedEventArgs e) {
            DataMgr.LoadAirports();
            if (!string.IsNullOrEmpty(IcaoCode)) {
                airport = DataMgr.GetBaseAirport(IcaoCode);
            }
            taxiwayGateImportPanel.progBarImports.Dispatcher.Invoke(new Action(() => {
                taxiwayGateImportPanel.progBarImports.Value = 100;
            }));
            AirportsDoneStr = "Gate Import Successful";
        }
        private void worker_ImportAptXPlaneGatesDoWork(object sender, DoWorkEventArgs e) {
            var worker = sender as BackgroundWorker;
            ImportSubject = "Gates";
            Application.Current.Dispatcher.Invoke(new Action(() => {
                ImportFolderName = taxiwayGateImportPanel.txtXPlaneTaxiImportFolder.Text;
                // The bar is reset on the UI thread before the single-airport gate import starts.
                taxiwayGateImportPanel.progBarImports.Value = 0;
            }));
            XPGateImportSuccess = GateDataMgr.ImportAptXPlaneGates(ImportFolderName, worker, IcaoCode);
        }
        private void worker_ImportAptXPlaneGatesWorkDone(object sender, RunWorkerCompletedEventArgs e) {
            DataMgr.LoadAirports();
            airport = DataMgr.GetBaseAirport(IcaoCode);
            taxiwayGateImportPanel.progBarImports.Dispatcher.Invoke(new Action(() => {
                taxiwayGateImportPanel.progBarImports.Value = 100;
            }));
            if (XPGateImportSuccess) {
                AirportsDoneStr = "Gate Import Successful for " + IcaoCode;
            } else {
                AirportsDoneStr = "No Gates Imported for " + IcaoCode;
            }
        }

        /// <summary>
        /// Imports runways and taxiways from the first three sources, for every airport or for the
        /// one in the ICAO box, on a background worker.
        /// </summary>
        private void ImportMakeRwysTaxiways() {
            // The bar is reset before any clearing so the previous run's 100 is not left showing.
            taxiwayGateImportPanel.progBarImports.Dispatcher.Invoke(new Action(() => {
                taxiwayGateImportPanel.progBarImports.Value = 0;
            }));
            BackgroundWorker worker = new() {
                WorkerReportsProgress = true
            };
            worker.ProgressChanged += onProgressChanged;

            if (taxiwayGateImportPanel.chkImportForAllAirports.IsChecked.Value) {
                AppSettings.ImportAllAirports = true;
                // Clears all taxiways or only unmodified ones before the worker starts; no initial
                // progress is reported in this branch.
                if (AppSettings.OverwriteModifiedAirports) {
                    TaxiwayDataMgr.ClearAllTaxiways();
                } else {
                    TaxiwayDataMgr.ClearUnmodifiedTaxiways();
                }
                worker.DoWork += worker_ImportAllMakeRwysTaxiwaysDoWork;
                worker.RunWorkerCompleted += worker_ImportAllMakeRwysTaxiwaysWorkDone;
                worker.RunWorkerAsync();
            } else {
                if (!string.IsNullOrEmpty(IcaoCode)) {
                    AppSettings.ImportAllAirports = false;
                    if (!TaxiwayDataMgr.BackupTaxiways(IcaoCode)) {
                        MessageBoxResult result = MessageBox.Show("Unable to backup taxiways for " + IcaoCode + ".  Do you wish to continue?", "Backup Error",
                            MessageBoxButton.YesNo, MessageBoxImage.Error);
                        if (result == MessageBoxResult.No) {
                            return;
                        }
                    }
                    // After the backup and before the worker starts, this airport's runways and
                    // taxiways are cleared so the import writes into an empty set.
                    TaxiwayDataMgr.ClearAptRunways(IcaoCode);
                    TaxiwayDataMgr.ClearAptTaxiways(IcaoCode);
                    worker.DoWork += worker_ImportAptMakeRwysTaxiwaysDoWork;
                    worker.RunWorkerCompleted += worker_ImportAptMakeRwysTaxiwaysWorkDone;
                    worker.RunWorkerAsync();
                } else {
                    System.Windows.MessageBox.Show("You need to enter an Airport in the ICAO box to import from a single airport.  Or you can check the All Airports option to import all airports.", "Missing Airport ICAO", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }
        /// <summary>
        /// Imports gates from the first three sources. The all-airports branch clears every gate,
        /// or only unmodified ones through TaxiwayDataMgr; the single-airport branch backs up the
        /// airport's gates and clears nothing here.
        /// </summary>
        private void ImportMakeRwysGates() {
            taxiwayGateImportPanel.progBarImports.Dispatcher.Invoke(new Action(() => {
                taxiwayGateImportPanel.progBarImports.Value = 0;
            }));
            BackgroundWorker worker = new() {
                WorkerReportsProgress = true
            };
            worker.ProgressChanged += onProgressChanged;


            if (taxiwayGateImportPanel.chkImportForAllAirports.IsChecked.Value) {
                AppSettings.ImportAllAirports = true;
                if (AppSettings.OverwriteModifiedAirports) {
                    GateDataMgr.ClearAllGates();
                } else {
                    TaxiwayDataMgr.ClearUnmodifiedGates();
                }
                worker.DoWork += worker_ImportAllMakeRwysGatesDoWork;
                worker.RunWorkerCompleted += worker_ImportAllMakeRwysGatesWorkDone;
                worker.RunWorkerAsync();
            } else {
                if (!string.IsNullOrEmpty(IcaoCode)) {
                    AppSettings.ImportAllAirports = false;
                    if (!GateDataMgr.BackupGates(IcaoCode)) {
                        MessageBoxResult result = MessageBox.Show("Unable to backup taxiways for " + IcaoCode + ".  Do you wish to continue?", "Backup Error",
                            MessageBoxButton.YesNo, MessageBoxImage.Error);
                        if (result == MessageBoxResult.No) {
                            return;
                        }
                    }
                    worker.DoWork += worker_ImportAptMakeRwysGatesDoWork;
                    worker.RunWorkerCompleted += worker_ImportAptMakeRwysGatesWorkDone;
                    worker.RunWorkerAsync();
                } else {
                    System.Windows.MessageBox.Show("You need to enter an Airport in the ICAO box to import from a single airport.  Or you can check the All Airports option to import all airports.", "Missing Airport ICAO", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }
        /// <summary>
        /// Two stages run in one worker; ImportSubject is switched between them so the bar treats
        /// the taxiway stage and the runway stage as separate bands.
        /// </summary>
        private void worker_ImportAllMakeRwysTaxiwaysDoWork(object sender, DoWorkEventArgs e) {
            var worker = sender as BackgroundWorker;
            ImportSubject = "Taxiways";
            TaxiwayDataMgr.ImportAllMakeRwysTaxiways(ImportFolderName, worker, AppSettings.OverwriteModifiedAirports);
            ImportSubject = "Runways";
            TaxiwayDataMgr.ImportAllMakeRwysRunways(ImportFolderName, worker, AppSettings.OverwriteModifiedAirports);
            // Reported with the subject Runways, so in single-airport mode this maps to 80 + 20 =
            // 100.
            worker.ReportProgress(100);
        }
        private void worker_ImportAllMakeRwysTaxiwaysWorkDone(object sender, RunWorkerCompletedEventArgs e) {
            DataMgr.LoadAirports();
            if (!string.IsNullOrEmpty(IcaoCode)) {
                airport = DataMgr.GetBaseAirport(IcaoCode);
            }
            taxiwayGateImportPanel.progBarImports.Dispatcher.Invoke(new Action(() => {
                taxiwayGateImportPanel.progBarImports.Value = 100;
            }));
            AirportsDoneStr = "Taxiway Import Successful";
        }
        /// <summary>
        /// Same two stages as the all-airports worker, limited to the airport in the ICAO box.
        /// </summary>
        private void worker_ImportAptMakeRwysTaxiwaysDoWork(object sender, DoWorkEventArgs e) {
            var worker = sender as BackgroundWorker;
            ImportSubject = "Taxiways";
            TaxiwayDataMgr.ImportAptMakeRwysTaxiways(ImportFolderName, worker, IcaoCode);
            ImportSubject = "Runways";
            TaxiwayDataMgr.ImportAptMakeRwysRunways(ImportFolderName, worker, IcaoCode);
            worker.ReportProgress(100);
        }
        /// <summary>
        /// Reloads and re-selects the airport only; the bar's last value comes from the final
        /// report of 100.
        /// </summary>
        private void worker_ImportAptMakeRwysTaxiwaysWorkDone(object sender, RunWorkerCompletedEventArgs e) {
            DataMgr.LoadAirports();
            airport = DataMgr.GetBaseAirport(IcaoCode);
        }
        private void worker_ImportAllMakeRwysGatesDoWork(object sender, DoWorkEventArgs e) {
            var worker = sender as BackgroundWorker;
            ImportSubject = "Gates";
            GateDataMgr.ImportAllMakeRwysGates(ImportFolderName, worker, AppSettings.OverwriteModifiedAirports);
            // With the subject Gates, single-airport progress runs from 80 to 100.
            worker.ReportProgress(100);
        }
        private void worker_ImportAllMakeRwysGatesWorkDone(object sender, RunWorkerCompletedEventArgs e) {
            DataMgr.LoadAirports();
            if (!string.IsNullOrEmpty(IcaoCode)) {
                airport = DataMgr.GetBaseAirport(IcaoCode);
            }
            taxiwayGateImportPanel.progBarImports.Dispatcher.Invoke(new Action(() => {
                taxiwayGateImportPanel.progBarImports.Value = 100;
            }));
            AirportsDoneStr = "Gate Import Successful";
        }
        private void worker_ImportAptMakeRwysGatesDoWork(object sender, DoWorkEventArgs e) {
            var worker = sender as BackgroundWorker;
            ImportSubject = "Gates";
            GateDataMgr.ImportAptMakeRwysGates(ImportFolderName, worker, IcaoCode);
            worker.ReportProgress(100);
        }
        private void worker_ImportAptMakeRwysGatesWorkDone(object sender, RunWorkerCompletedEventArgs e) {
            DataMgr.LoadAirports();
            airport = DataMgr.GetBaseAirport(IcaoCode);
            taxiwayGateImportPanel.progBarImports.Dispatcher.Invoke(new Action(() => {
                taxiwayGateImportPanel.progBarImports.Value = 100;
            }));
            AirportsDoneStr = "Gates Import Successful";
        }

        private VMCommand _SaveTaxiPathsBtnClicked;
        public VMCommand SaveTaxiPathsBtnClickedCommand {
            get { return _SaveTaxiPathsBtnClicked; }
            set {
                if (Equals(_SaveTaxiPathsBtnClicked, value)) return;
                _SaveTaxiPathsBtnClicked = value;
                RaisePropertyChanged("SaveTaxiPathsBtnClickedCommand");
            }
        }
        /// <summary>
        /// Writes the current airport's taxiways to a file the user picks, named ICAO_Taxiways.txl
        /// by default and starting in the last used folder. Requires a loaded airport.
        /// </summary>
        private void SaveTaxiPathsBtnClicked() {

            if (airport == null) {
                System.Windows.MessageBox.Show("You must enter an Airport Code in the ICAO text box in the upper left of this window.", "Airport Not Specified",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            Microsoft.Win32.SaveFileDialog sDlg = new();
            if (!string.IsNullOrEmpty(AppSettings.TaxiwayGateSaveFolder)) {
                sDlg.InitialDirectory = AppSettings.TaxiwayGateSaveFolder;
            }
            string fName = airport.IcaoCode + "_Taxiways.txl";
            sDlg.AddExtension = true;
            sDlg.FileName = fName;
            sDlg.DefaultExt = "txl";
            sDlg.Filter = "P2A SavedTaxiways(.txl)|*.txl";
            sDlg.ValidateNames = true;
            bool? result = sDlg.ShowDialog();
            // ShowDialog returns true only when the user confirms; a cancelled dialog saves
            // nothing.
            if (result.Value) {
                string fileName = sDlg.FileName;
                // The folder is remembered for the next save or load, shared with the gate files.
                AppSettings.TaxiwayGateSaveFolder = Path.GetDirectoryName(fileName);
                if (TaxiwayDataMgr.SaveAptTaxiways(airport, fileName)) {
                    MessageBox.Show("Taxiways saved successfully for " + airport.IcaoCode, "Save Success", MessageBoxButton.OK, MessageBoxImage.Information);
                } else {
                    MessageBox.Show("Taxiway save failed for " + airport.IcaoCode, "Save Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private bool CanSaveTaxiPaths() {
            return true;
        }

        private VMCommand _LoadTaxiPathsBtnClicked;
        public VMCommand LoadTaxiPathsBtnClickedCommand {
            get { return _LoadTaxiPathsBtnClicked; }
            set {
                if (Equals(_LoadTaxiPathsBtnClicked, value)) return;
                _LoadTaxiPathsBtnClicked = value;
                RaisePropertyChanged("LoadTaxiPathsBtnClickedCommand");
            }
        }
        /// <summary>
        /// Loads taxiways from a file for the airport in the ICAO box. An ICAO code alone is
        /// enough, so taxiways can be loaded for an airport not yet selected.
        /// </summary>
        private void LoadTaxiPathsBtnClicked() {
            if (airport == null && string.IsNullOrEmpty(IcaoCode)) {
                System.Windows.MessageBox.Show("You must enter an Airport Code in the ICAO text box in the upper left of this window.", "Airport Not Specified",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            Microsoft.Win32.OpenFileDialog sDlg = new();
            if (!string.IsNullOrEmpty(AppSettings.TaxiwayGateSaveFolder)) {
                sDlg.InitialDirectory = AppSettings.TaxiwayGateSaveFolder;
            }
            string fName = "";
            if (airport != null) {
                fName = airport.IcaoCode + "_Taxiways.txl";
            } else {
                fName = IcaoCode + "_Taxiways.txl";
            }
            sDlg.AddExtension = true;
            sDlg.FileName = fName;
            sDlg.DefaultExt = "txl";
            sDlg.Filter = "P2A SavedTaxiways(.txl)|*.txl";
            sDlg.ValidateNames = true;
            bool? result = sDlg.ShowDialog();
            if (result.Value) {
                string fileName = sDlg.FileName;
                AppSettings.TaxiwayGateSaveFolder = Path.GetDirectoryName(fileName);
                // Loading is keyed by IcaoCode even when an airport is selected.
                if (TaxiwayDataMgr.LoadAptTaxiways(IcaoCode, fileName)) {
                    MessageBox.Show("Taxiways loaded successfully for " + IcaoCode, "Load Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    // The old drawing is removed before the airport object is replaced, since the
                    // routes reference the old paths.
                    HideAllTaxiPaths();
                    airport = DataMgr.GetBaseAirport(IcaoCode);
                    // An airport missing from the loaded list triggers a full reload and one more
                    // lookup; if it is still missing nothing is drawn.
                    if (airport == null) {
                        DataMgr.LoadAirports();
                        airport = DataMgr.GetBaseAirport(IcaoCode);
                    }
                    if (airport == null) return;
                    ShowAllTaxiPaths();
                } else {
                    MessageBox.Show("Taxiway load failed for " + IcaoCode, "Load Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private bool CanLoadTaxiPaths() {
            return true;
        }
        /// <summary>
        /// Removes the path from the highlight list and restores its red or green stroke at width
        /// 4; a path with no route on the overlay is only removed from the list.
        /// </summary>
        private void UnHighlightTaxiPath(TaxiPath path) {
            if (path == null) return;
            HighlightedPaths.Remove(path);
            MapRoute mapRoute = overlayTaxiPath.GetTaxiPathRoute(path);
            if (mapRoute != null) {
                if (path.Type == P2AEnums.TaxiPathType.Runway) {
                    ((System.Windows.Shapes.Path)mapRoute.Shape).Stroke = new System.Windows.Media.SolidColorBrush(Colors.Red);
                } else {
                    ((System.Windows.Shapes.Path)mapRoute.Shape).Stroke = new System.Windows.Media.SolidColorBrush(Colors.Green);
                }
                ((System.Windows.Shapes.Path)mapRoute.Shape).Width = 4;
            }
        }
        /// <summary>
        /// Records the path as highlighted and strokes its route orange at width 4 when the route
        /// is on the overlay.
        /// </summary>
        private void HighlightTaxiPath(TaxiPath path) {
            HighlightedPaths.Add(path);
            MapRoute mapRoute = overlayTaxiPath.GetTaxiPathRoute(path);
            if (mapRoute != null) {
                ((System.Windows.Shapes.Path)mapRoute.Shape).Stroke = new System.Windows.Media.SolidColorBrush(Colors.Orange);
                ((System.Windows.Shapes.Path)mapRoute.Shape).Width = 4;
            }
        }
        #endregion
        #region TaxiPoints
        private VMCommand _ShowTaxiPtsBtnClicked;
        public VMCommand ShowTaxiPtsBtnClickedCommand {
            get { return _ShowTaxiPtsBtnClicked; }
            set {
                if (Equals(_ShowTaxiPtsBtnClicked, value)) return;
                _ShowTaxiPtsBtnClicked = value;
                RaisePropertyChanged("ShowTaxiPtsBtnClickedCommand");
            }
        }
        private void ShowTaxiPtsBtnClicked() {
            ShowAllTaxiPts();
        }
        private bool CanShowTaxiPtsBtn() {
            return true;
        }
        private void ShowAllTaxiPts() {
            if (airport == null) return;
        }
        #endregion

        #region Gates
        /// <summary>
        /// Airlines assigned to the selected gate; SelectedGate replaces the list with a new one
        /// each time.
        /// </summary>
        private List<Airline> _Airlines = new();
        public List<Airline> GateAirlines {
            get { return _Airlines; }
            set {
                if (Equals(GateAirlines, value)) return;
                _Airlines = value;
                RaisePropertyChanged("GateAirlines");
            }
        }
        private Gate _currentGate = null;
        /// <summary>
        /// The last gate marker clicked; ShowRouteToGate uses it as destination.
        /// </summary>
        public Gate currentGate {
            get { return _currentGate; }
            set {
                if (Equals(_currentGate, value)) return;
                _currentGate = value;
                RaisePropertyChanged("currentGate");
            }
        }
        private Gate _SelectedGate;
        /// <summary>
        /// Selecting a gate rebuilds the assigned-airline list and the check list's selection from
        /// the gate's airline codes.
        /// </summary>
        public Gate SelectedGate {
            get => _SelectedGate;
            set {
                if (Equals(_SelectedGate, value)) return;
                _SelectedGate = value;
                // A new list and an empty selection first, so a gate with no airlines shows none
                // checked.
                GateAirlines = new List<Airline>();
                dataMntPanel.chklbGateAirlines.SelectedItems.Clear();
                if (value != null && value.AirlineCodes.Count > 0) {
                    GateAirlines.AddRange(value.AssignedAirlinesList);
                    foreach (Airline al in GateAirlines) {
                        // Assigned airlines that are not favourites yet are flagged and added to
                        // FavoriteAirlines, which the check list shows, so every airline selected
                        // below is present in it.
                        if (!FavoriteAirlines.Contains(al)) {
                            al.Favorite = true;
                            FavoriteAirlines.Add(al);
                            dataMntPanel.chklbGateAirlines.ItemsSource = FavoriteAirlines;
                        }
                        dataMntPanel.chklbGateAirlines.SelectedItems.Add(al);
                    }
                }
                RaisePropertyChanged("SelectedGate");
            }
        }
        public List<P2AEnums.ParkingAreaType> GateTypes {
            get { return Enum.GetValues(typeof(P2AEnums.ParkingAreaType)).Cast<P2AEnums.ParkingAreaType>().ToList(); }
        }

        private VMCommand _ShowHideGatesBtnClicked;
        public VMCommand ShowHideGatesBtnClickedCommand {
            get { return _ShowHideGatesBtnClicked; }
            set {
                if (Equals(_ShowHideGatesBtnClicked, value)) return;
                _ShowHideGatesBtnClicked = value;
                RaisePropertyChanged("ShowHideGatesBtnClickedCommand");
            }
        }
        private VMCommand _SaveGateEditsCommand;
        public VMCommand SaveGateEditsCommand {
            get { return _SaveGateEditsCommand; }
            set {
                if (Equals(_SaveGateEditsCommand, value)) return;
                _SaveGateEditsCommand = value;
                RaisePropertyChanged("SaveGateEditsCommand");
            }
        }
        private VMCommand _ImportGatesBtnClicked;
        public VMCommand ImportGatesBtnClickedCommand {
            get { return _ImportGatesBtnClicked; }
            set {
                if (Equals(_ImportGatesBtnClicked, value)) return;
                _ImportGatesBtnClicked = value;
                RaisePropertyChanged("ImportGatesBtnClickedCommand");
            }
        }
        private VMCommand _SaveGatesBtnClicked;
        public VMCommand SaveGatesBtnClickedCommand {
            get { return _SaveGatesBtnClicked; }
            set {
                if (Equals(_SaveGatesBtnClicked, value)) return;
                _SaveGatesBtnClicked = value;
                RaisePropertyChanged("SaveGatesBtnClickedCommand");
            }
        }
        private VMCommand _LoadGatesBtnClicked;
        public VMCommand LoadGatesBtnClickedCommand {
            get { return _LoadGatesBtnClicked; }
            set {
                if (Equals(_LoadGatesBtnClicked, value)) return;
                _LoadGatesBtnClicked = value;
                RaisePropertyChanged("LoadGatesBtnClickedCommand");
            }
        }
        private string _ShowHideGatesBtnText = "Show Gates";
        public string ShowHideGatesBtnText {
            get { return _ShowHideGatesBtnText; }
            set {
                if (string.Equals(_ShowHideGatesBtnText, value)) return;
                _ShowHideGatesBtnText = value;
                RaisePropertyChanged("ShowHideGatesBtnText");
            }
        }
        /// <summary>
        /// The button text is the state: "Show Gates" draws the gates, any other text hides them.
        /// </summary>
        private void ShowHideGates_Clicked() {
            if (ShowHideGatesBtnText == "Show Gates") {
                ShowGates();
            } else {
                HideGates();
            }
        }
        private bool CanClick_ShowHideGates() {
            return true;
        }

        /// <summary>
        /// HideGates runs first and resets the text, so when the airport has no gates the button
        /// keeps saying Show Gates.
        /// </summary>
        private void ShowGates() {
            HideGates();
            if (airport != null && airport.Gates.Count > 0) {
                foreach (Gate g in airport.Gates) {
                    dataMntPanel.map.DisplayGate(g, "PurplePin64.png", overlayGates);
                }
                ShowHideGatesBtnText = "Hide Gates";
                dataMntPanel.map.Refresh();
            }
        }
        /// <summary>
        /// Clears the gate overlay and the map's record of displayed gates together, and resets the
        /// button text.
        /// </summary>
        private void HideGates() {
            overlayGates.ClearOverlay();
            dataMntPanel.map.DisplayedGates.Clear();
            ShowHideGatesBtnText = "Show Gates";
        }

        /// <summary>
        /// Writes the current airport's gates through DataMgr; an exception is shown in a message
        /// box and not rethrown. SaveBtnClicked calls this too.
        /// </summary>
        public void SaveGateEdits() {
            try {
                DataMgr.SaveGates(airport);
            } catch (Exception ex) {
                MessageBox.Show("Unable to save the gates: " + ex.Message, "Save Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        public bool CanSaveGateEdits() {
            return true;
        }

        /// <summary>
        /// Mirrors ImportTaxiPathsBtnClicked with the target set to Gates; both share one panel,
        /// and ImportTarget decides which importer its import button runs.
        /// </summary>
        public void ImportGates() {
            if (taxiwayGateImportPanel == null) {
                taxiwayGateImportPanel = new TaxiwayGateImportPanel(this);
                taxiwayGateImportPanel.DataContext = this;
                taxiwayGateImportPanel.btnCancelImport.Click += onTaxiwayImportPanelCancelBtnClicked;
                taxiwayGateImportPanel.btnBack.Click += onTaxiwayImportPanelBackBtnClicked;
                taxiwayGateImportPanel.btnImport.Click += onTaxiwayImportPanelImportBtnClicked;
                taxiwayGateImportPanel.rbFSXImport.Checked += onTaxiwayImportPanelSourceRadioButtonClicked;
                taxiwayGateImportPanel.rbMSFSImport.Checked += onTaxiwayImportPanelSourceRadioButtonClicked;
                taxiwayGateImportPanel.rbP3DImport.Checked += onTaxiwayImportPanelSourceRadioButtonClicked;
                taxiwayGateImportPanel.rbXPlaneImport.Checked += onTaxiwayImportPanelSourceRadioButtonClicked;
            }
            if (dataMntPanel.mainFrame.Content != taxiwayGateImportPanel) {
                dataMntPanel.mapGrid.Visibility = Visibility.Hidden;
                ImportTarget = "Gates";
                dataMntPanel.mainFrame.Content = taxiwayGateImportPanel;
                taxiwayGateImportPanel.ImportSourceName = AppSettings.TaxiwayGateImportSource;
            } else {
                if (dataMntPanel.mainFrame.Visibility != Visibility.Visible) {
                    ImportTarget = "Gates";
                    dataMntPanel.mapGrid.Visibility = Visibility.Hidden;
                    dataMntPanel.mainFrame.Visibility = Visibility.Visible;
                } else {
                    ImportTarget = "";
                    dataMntPanel.mainFrame.Visibility = Visibility.Hidden;
                    dataMntPanel.mapGrid.Visibility = Visibility.Visible;
                }
            }
        }
        public bool CanImportGates() {
            return true;
        }

        /// <summary>
        /// Writes the current airport's gates to a file named ICAO.gxl by default, in the last used
        /// folder. Requires a loaded airport.
        /// </summary>
        public void SaveGates() {

            if (airport == null) {
                System.Windows.MessageBox.Show("You must enter an Airport Code in the ICAO text box in the upper left of this window.", "Airport Not Specified",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            Microsoft.Win32.SaveFileDialog sDlg = new();
            if (!string.IsNullOrEmpty(AppSettings.TaxiwayGateSaveFolder)) {
                sDlg.InitialDirectory = AppSettings.TaxiwayGateSaveFolder;
            }
            string fName = airport.IcaoCode + ".gxl";
            sDlg.AddExtension = true;
            sDlg.FileName = fName;
            sDlg.DefaultExt = "gxl";
            sDlg.Filter = "P2A SavedGates(.gxl)|*.gxl";
            sDlg.ValidateNames = true;
            bool? result = sDlg.ShowDialog();
            if (result.Value) {
                string fileName = sDlg.FileName;
                AppSettings.TaxiwayGateSaveFolder = Path.GetDirectoryName(fileName);
                if (GateDataMgr.SaveAptGates(airport, fileName)) {
                    MessageBox.Show("Gates saved successfully for " + airport.IcaoCode, "Save Success", MessageBoxButton.OK, MessageBoxImage.Information);
                } else {
                    MessageBox.Show("Gate save failed for " + airport.IcaoCode, "Save Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        public bool CanSaveGates() {
            return true;
        }

        /// <summary>
        /// Loads gates from a file into the current airport. After a confirmed dialog, whether or
        /// not the load worked, the airport is fetched again by IcaoCode and its gates redrawn.
        /// </summary>
        public void LoadGates() {

            if (airport == null) {
                System.Windows.MessageBox.Show("You must enter an Airport Code in the ICAO text box in the upper left of this window.", "Airport Not Specified",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            Microsoft.Win32.OpenFileDialog sDlg = new();
            if (!string.IsNullOrEmpty(AppSettings.TaxiwayGateSaveFolder)) {
                sDlg.InitialDirectory = AppSettings.TaxiwayGateSaveFolder;
            }
            string fName = airport.IcaoCode + ".gxl";
            sDlg.AddExtension = true;
            sDlg.FileName = fName;
            sDlg.DefaultExt = "gxl";
            sDlg.Filter = "P2A SavedTaxiways(.gxl)|*.gxl";
            sDlg.ValidateNames = true;
            bool? result = sDlg.ShowDialog();
            if (result.Value) {
                string fileName = sDlg.FileName;
                AppSettings.TaxiwayGateSaveFolder = Path.GetDirectoryName(fileName);
                if (GateDataMgr.LoadAptGates(airport, fileName)) {
                    MessageBox.Show("Gates loaded successfully for " + airport.IcaoCode, "Load Success", MessageBoxButton.OK, MessageBoxImage.Information);
                } else {
                    MessageBox.Show("Gate load failed for " + airport.IcaoCode, "Load Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                airport = DataMgr.GetBaseAirport(IcaoCode);
                // ShowGates already hides first, so this pair clears the overlay twice before
                // drawing.
                HideGates();
                ShowGates();
            }
        }
        public bool CanLoadGates() {
            return true;
        }
        #endregion
        #region Airlines
        /// <summary>
        /// The airline grid's source. The filter setters replace the collection rather than change
        /// it, so the grid's ItemsSource is reassigned each time.
        /// </summary>
        public ObservableCollection<Airline> Airlines;
        /// <summary>
        /// Favourite airlines shown in the gate check list; rebuilt by LoadAirlines and
        /// RefreshGateFavoriteAirlines and extended by SelectedGate.
        /// </summary>
        public ObservableCollection<Airline> FavoriteAirlines = new ObservableCollection<Airline>(AirlineMgr.FavoriteAirlines);

        // Button Handlers
        private VMCommand _AddAirline_ClickedCommand;
        public VMCommand AddAirline_ClickedCommand {
            get { return _AddAirline_ClickedCommand; }
            set {
                if (Equals(_AddAirline_ClickedCommand, value)) return;
                _AddAirline_ClickedCommand = value;
                RaisePropertyChanged("AddAirline_ClickedCommand");
            }
        }

        private VMCommand _RemoveAirline_ClickedCommand;
        public VMCommand RemoveAirline_ClickedCommand {
            get { return _RemoveAirline_ClickedCommand; }
            set {
                if (Equals(_RemoveAirline_ClickedCommand, value)) return;
                _RemoveAirline_ClickedCommand = value;
                RaisePropertyChanged("RemoveAirline_ClickedCommand");
            }
        }

        private VMCommand _SaveAirline_ClickedCommand;
        public VMCommand SaveAirline_ClickedCommand {
            get { return _SaveAirline_ClickedCommand; }
            set {
                if (Equals(_SaveAirline_ClickedCommand, value)) return;
                _SaveAirline_ClickedCommand = value;
                RaisePropertyChanged("SaveAirline_ClickedCommand");
            }
        }
        private VMCommand _RefreshGateFavoriteAirlines;
        public VMCommand RefreshGateFavoriteAirlinesCommand {
            get { return _RefreshGateFavoriteAirlines; }
            set {
                if (Equals(_RefreshGateFavoriteAirlines, value)) return;
                _RefreshGateFavoriteAirlines = value;
                RaisePropertyChanged("RefreshGateFavoriteAirlinesCommand");
            }
        }

        /// <summary>
        /// Builds the grid list and the favourites list from AirlineMgr and binds both to their
        /// controls.
        /// </summary>
        private void LoadAirlines() {
            Airlines = new ObservableCollection<Airline>(AirlineMgr.Airlines);
            dataMntPanel.dgAirlines.ItemsSource = Airlines;
            FavoriteAirlines = new ObservableCollection<Airline>(AirlineMgr.FavoriteAirlines);
            dataMntPanel.chklbGateAirlines.ItemsSource = FavoriteAirlines;
        }

        /// <summary>
        /// Rebuilds the favourites from AirlineMgr, so the check list matches the manager's
        /// favourites again.
        /// </summary>
        private void RefreshGateFavoriteAirlines() {
            FavoriteAirlines = new ObservableCollection<Airline>(AirlineMgr.FavoriteAirlines);
            dataMntPanel.chklbGateAirlines.ItemsSource = FavoriteAirlines;
        }
        private bool CanRefreshGateFavoriteAirlines() {
            return true;
        }

        private string _AirlineFilter;
        /// <summary>
        /// Filtering rebuilds the grid from all airlines, keeping those whose code, call sign, name
        /// or country contains the text in any case; an empty filter shows every airline.
        /// </summary>
        public string AirlineFilter {
            get { return _AirlineFilter; }
            set {
                if (string.Equals(_AirlineFilter, value)) return;
                _AirlineFilter = value;
                RaisePropertyChanged("AirlineFilter");
                // The source is detached before the collection is replaced and attached again
                // afterwards.
                dataMntPanel.dgAirlines.ItemsSource = null;
                if (string.IsNullOrEmpty(_AirlineFilter)) {
                    Airlines = new ObservableCollection<Airline>(AirlineMgr.Airlines);
                } else {
                    // Lower-casing both sides makes the match case-insensitive: "ua" matches a
                    // name containing "UA" or "Ua".
                    string filter = value.ToLower();
                    List<Airline> tAirlines = AirlineMgr.Airlines.Where(a => a.Code.ToLower().Contains(filter) || a.CallSign.ToLower().Contains(filter)
                    || a.Name.ToLower().Contains(filter) || a.Country.ToLower().Contains(filter)).ToList();
                    Airlines = new ObservableCollection<Airline>(tAirlines);
                }
                dataMntPanel.dgAirlines.ItemsSource = Airlines;
            }
        }

        private bool _ShowOnlyFavoriteAirlines = false;
        /// <summary>
        /// Re-applies the text filter and, when on, keeps only airlines marked Favorite.
        /// </summary>
        public bool ShowOnlyFavoriteAirlines {
            get { return _ShowOnlyFavoriteAirlines; }
            set {
                if (_ShowOnlyFavoriteAirlines == value) return;
                _ShowOnlyFavoriteAirlines = value;
                RaisePropertyChanged("ShowOnlyFavoriteAirlines");
                dataMntPanel.dgAirlines.ItemsSource = null;
                // A null filter becomes empty, and every string contains the empty string, so no
                // filter keeps every airline.
                string filter = (_AirlineFilter ?? string.Empty).ToLower();
                List<Airline> tAirlines = AirlineMgr.Airlines.Where(a => a.Code.ToLower().Contains(filter) || a.CallSign.ToLower().Contains(filter)
               || a.Name.ToLower().Contains(filter) || a.Country.ToLower().Contains(filter)).ToList();
                if (value) {
                    tAirlines =
                        tAirlines.Where(a => a.Favorite == true).ToList();
                }
                Airlines = new ObservableCollection<Airline>(tAirlines);
                dataMntPanel.dgAirlines.ItemsSource = Airlines;
            }
        }

        /// <summary>
        /// Inserts a blank airline at the top of both the shared list and the grid and selects it
        /// for editing; nothing is written until SaveAirline.
        /// </summary>
        private void AddAirline() {
            Airline al = new Airline();
            DataMgr.Airlines.Insert(0, al);
            Airlines.Insert(0, al);
            dataMntPanel.dgAirlines.SelectedItem = al;
        }
        private bool CanAddAirline() {
            return true;
        }

        /// <summary>
        /// Removes the selected airline from the shared list and the grid; CanRemoveAirline enables
        /// this only while a row is selected.
        /// </summary>
        private void RemoveAirline() {
            Airline al = (Airline)dataMntPanel.dgAirlines.SelectedItem;
            DataMgr.Airlines.Remove(al);
            Airlines.Remove(al);
        }
        private bool CanRemoveAirline() {
            return dataMntPanel.dgAirlines != null && dataMntPanel.dgAirlines.SelectedItem != null;
        }

        /// <summary>
        /// Writes DataMgr's airline list, including additions and removals made here.
        /// </summary>
        private void SaveAirline() {
            DataMgr.SaveAirlines();
        }
        private bool CanSaveAirline() {
            return true;
        }
        #endregion
        #region Runways
        private VMCommand _ShowHideRunways;
        public VMCommand ShowHideRunwaysCommand {
            get { return _ShowHideRunways; }
            set {
                if (Equals(_ShowHideRunways, value)) return;
                _ShowHideRunways = value;
                RaisePropertyChanged("ShowHideRunwaysCommand");
            }
        }
        private VMCommand _SaveRunwayChanges;
        public VMCommand SaveRunwayChangesCommand {
            get { return _SaveRunwayChanges; }
            set {
                if (Equals(_SaveRunwayChanges, value)) return;
                _SaveRunwayChanges = value;
                RaisePropertyChanged("SaveRunwayChangesCommand");
            }
        }

        private string _ShowHideRunwaysBtnText = "Show Runways";
        public string ShowHideRunwaysBtnText {
            get { return _ShowHideRunwaysBtnText; }
            set {
                if (string.Equals(_ShowHideRunwaysBtnText, value)) return;
                _ShowHideRunwaysBtnText = value;
                RaisePropertyChanged("ShowHideRunwaysBtnText");
            }
        }

        /// <summary>
        /// For an airport from the base database, the runways come from the DataMgr.GetAirport
        /// record with the same ICAO code, which SaveRunwayChanges stores; with no airport an empty
        /// list.
        /// </summary>
        public List<Runway> Runways {
            get {
                if (airport != null) {
                    Airport apt = airport;
                    if (airport.IsFromBaseDB)
                        apt = DataMgr.GetAirport(airport.IcaoCode);
                    return apt.Runways;
                } else {
                    return new List<Runway>();
                }
            }
        }

        /// <summary>
        /// The button text is the state: text containing "Hide" means labels are shown, so the
        /// click clears them; otherwise they are drawn.
        /// </summary>
        public void ShowHideRunways() {
            if (ShowHideRunwaysBtnText.Contains("Hide")) {
                overlayRwys.ClearOverlay();
                ShowHideRunwaysBtnText = "Show Runways";
                RaisePropertyChanged("ShowHideRunwaysBtnText");
            } else {
                DrawRwyLabels();
                ShowHideRunwaysBtnText = "Hide Runways";
                RaisePropertyChanged("ShowHideRunwaysBtnText");
            }
        }
        public bool CanShowHideRunways() {

            return true;
        }

        /// <summary>
        /// Puts one label marker per runway at the runway's position, naming it; the label grid's
        /// Tag holds the runway.
        /// </summary>
        private void DrawRwyLabels() {
            overlayRwys.ClearOverlay();
            if (airport != null) {
                foreach (Runway rwy in airport.Runways) {
                    GMap.NET.WindowsPresentation.GMapMarker label = new GMap.NET.WindowsPresentation.GMapMarker(rwy.Position.GMapPos);

                    TextBlock lblTxt = new TextBlock {
                        Text = rwy.Name,
                        FontSize = 10,
                        Foreground = Brushes.Black,
                        Padding = new Thickness(4, 0, 4, 2),
                        VerticalAlignment = VerticalAlignment.Center,
                        Height = 12
                    };
                    // Labels have a border with corners
                    Border lblBorder = new Border {
                        Background = Brushes.AliceBlue,
                        Height = 16,
                        CornerRadius = new CornerRadius(2),
                        BorderThickness = new Thickness(1),
                        BorderBrush = Brushes.Navy
                    };
                    Grid lblGrid = new Grid {
                        Tag = rwy,
                        Height = 16
                    };
                    // The border is added before the text, and later Grid children draw over
                    // earlier ones, so the name sits on the bordered background.
                    lblGrid.Children.Add(lblBorder);
                    lblGrid.Children.Add(lblTxt);
                    label.Shape = lblGrid;
                    overlayRwys.AddMarker(label);
                }
            }
        }
        /// <summary>
        /// Clears this airport's user-defined runways, adds the current runway list and writes the
        /// user runways out. Requires a selected airport.
        /// </summary>
        private void SaveRunwayChanges() {
            DataMgr.RemoveUserDefinedRunways(airport.IcaoCode);
            DataMgr.AddUserDefinedRunways(Runways);
            DataMgr.SaveUserRunways();
        }

        private bool CanSaveRunwayChanges() {
            return true;
        }


        public List<string> PatternDirections {
            get {
                return new List<string>() { "Left", "Right" };
            }
        }
        #endregion
        #region Map
        /// <summary>
        /// The single hover label for taxi paths; each entry into a path replaces it and leaving
        /// removes it.
        /// </summary>
        GMap.NET.WindowsPresentation.GMapMarker rteTip;
        TaxiPath enteredPath;
        bool mouseMoved;
        bool markerMoved;
        /// <summary>
        /// Set by MouseMove while a grabbed marker is dragged with the left button, and cleared on
        /// release; MouseUp stores a new position only when they are set.
        /// </summary>
        bool mouseMoving;
        bool markerMoving;
        /// <summary>
        /// The marker grabbed by a left press on it, or kept by a marker's MouseUp; cleared when
        /// the left button is released.
        /// </summary>
        ImageMarker currentMarker;
        /// <summary>
        /// Pixel offset from the cursor to the marker's anchor, captured at the press so the marker
        /// keeps its place under the cursor while dragged.
        /// </summary>
        Point mouseOffset = new Point(0, -4);

        /// <summary>
        /// On entering a path line, remembers the path, shows its name as a label above the cursor
        /// and swaps the map's context menu to the path menu.
        /// </summary>
        private void onMapRoute_MouseEntered(object sender, MouseEventArgs e) {
            System.Windows.Shapes.Path p = (System.Windows.Shapes.Path)sender;
            if (p.Tag is TaxiPath) {
                enteredPath = (TaxiPath)p.Tag;
            }
            Point point = e.GetPosition(dataMntPanel.map);
            // The label is placed 20 pixels above the cursor so it does not sit under the pointer.
            GMap.NET.PointLatLng pt = dataMntPanel.map.FromLocalToLatLng((int)point.X, (int)point.Y - 20);
            rteTip = new GMap.NET.WindowsPresentation.GMapMarker(pt) {
                Tag = p
            };
            // A 2 by 2 image makes the label show as text only.
            ImageLabelMarker iLBL = new ImageLabelMarker(rteTip, "") {
                Tag = p,
                Text = ((TaxiPath)p.Tag).Name,
                Foreground = Brushes.Black,
                ImageSize = new Size(2, 2)
            };
            rteTip.Shape = iLBL;
            overlayTaxiPath.AddMarker(rteTip);
            // With the path menu active, a right click over the line opens the path commands.
            dataMntPanel.map.ContextMenu = cmTaxiPath;
        }

        /// <summary>
        /// Leaving the line removes the label, restores the map menu and forgets the entered path.
        /// </summary>
        private void onMapRoute_MouseLeave(object sender, MouseEventArgs e) {
            overlayTaxiPath.RemoveMarker(rteTip);
            dataMntPanel.map.ContextMenu = cmMap;
            enteredPath = null;
        }

        /// <summary>
        /// Only a left press changes the selection: the previous path is deselected, then the
        /// clicked one selected and drawn yellow. A right press leaves the selection for the
        /// context menu to use.
        /// </summary>
        private void onMapRoute_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                if (currentTaxiPath != null) {
                    DeselectTaxiPath(currentTaxiPath);
                }
                currentTaxiPath = (TaxiPath)((System.Windows.Shapes.Path)sender).Tag;
                SelectTaxiPath(currentTaxiPath);
                RaisePropertyChanged("currentTaxiPath");
            }
        }

        /// <summary>
        /// Reacts by exact Tag type, so subclasses of TaxiPoint or Gate match neither branch. A
        /// taxi point replaces the selected point; a gate sets both the route destination and
        /// SelectedGate, which loads its airlines.
        /// </summary>
        private void onMapMarker_MouseClicked(object sender, MouseButtonEventArgs e) {
            ImageMarker marker = (ImageMarker)sender;
            if (marker.Tag.GetType() == typeof(TaxiPoint)) {
                if (currentTaxiPoint != null) {
                    DeselectTaxiPt(currentTaxiPoint);
                }
                SelectTaxiPt((TaxiPoint)marker.Tag);
                return;
            } else if (marker.Tag.GetType() == typeof(Gate)) {
                currentGate = (Gate)marker.Tag;
                SelectedGate = (Gate)marker.Tag;
                marker.ContextMenu = cmGate;
            }
        }
        /// <summary>
        /// Records the marker under the mouse for dragging and picks the taxi-point or gate context
        /// menu for it.
        /// </summary>
        private void onMapMarker_MouseEntered(object sender, MouseEventArgs e) {
            ImageMarker marker = (ImageMarker)sender;
            enteredMarker = (ImageMarker)sender;
            if (marker.Tag.GetType() == typeof(TaxiPoint)) {
                marker.ContextMenu = cmTaxiPoint;
            } else if (marker.Tag.GetType() == typeof(Gate)) {
                marker.ContextMenu = cmGate;
            }
        }

        ImageMarker enteredMarker;
        private void onMapMarker_MouseLeave(object sender, MouseEventArgs e) {
            enteredMarker = null;
        }

        private void onMapMarker_MouseDown(object sender, MouseButtonEventArgs e) {
        }

        /// <summary>
        /// A release over a marker keeps it as the current marker.
        /// </summary>
        private void onMapMarker_MouseUp(object sender, MouseButtonEventArgs e) {
            if (enteredMarker != null) {
                currentMarker = enteredMarker;
            }
        }
        double oldMapZoom;
        GMap.NET.PointLatLng mapMousePos;
        /// <summary>
        /// Records the new zoom only while taxi paths are shown, as indicated by the "Hide" button
        /// text.
        /// </summary>
        private void onMap_ZoomChanged() {
            if (ShowHideTaxiPathBtnText == "Hide" && dataMntPanel.map.Zoom != oldMapZoom) {
                oldMapZoom = dataMntPanel.map.Zoom;
            }
        }

        private void onMap_MouseClick(object sender, MouseButtonEventArgs e) {
            return;
        }
        /// <summary>
        /// Records the geographic position of every press, right ones included, so the context-menu
        /// commands act at the spot that was right-clicked. A left press over a marker grabs it.
        /// </summary>
        private void onMap_MouseDown(object sender, MouseButtonEventArgs e) {
            mapMousePos = dataMntPanel.map.FromLocalToLatLng(((int)e.GetPosition(dataMntPanel.map).X), ((int)e.GetPosition(dataMntPanel.map).Y));
            if (e.ChangedButton == MouseButton.Left) {
                if (enteredMarker != null) {
                    currentMarker = enteredMarker;
                    // Panning moves to the right button so the left drag moves the marker instead
                    // of the map.
                    dataMntPanel.map.DragButton = MouseButton.Right;
                    GMap.NET.WindowsPresentation.GMapMarker gMark = currentMarker.mapMarker;
                    Point mkrPt = e.GetPosition(dataMntPanel.map);
                    GMap.NET.GPoint gPos = dataMntPanel.map.FromLatLngToLocal(gMark.Position);
                    // The offset from cursor to marker anchor: a marker at pixel (100, 200)
                    // pressed at (106, 212) gives (-6, -12).
                    mouseOffset = new Point(gPos.X - mkrPt.X, gPos.Y - mkrPt.Y);
                }
            }
        }

        /// <summary>
        /// While a marker is grabbed and the left button is down, it follows the cursor plus the
        /// stored offset, and both movement flags are set.
        /// </summary>
        private void onMap_MouseMove(object sender, MouseEventArgs e) {
            if (currentMarker != null) {
                if (e.LeftButton == MouseButtonState.Pressed) {
                    mouseMoving = true;
                    markerMoving = true;
                    Point mapPt = e.GetPosition(dataMntPanel.map);
                    mapPt.Offset(mouseOffset.X, mouseOffset.Y);
                    currentMarker.mapMarker.Position = dataMntPanel.map.FromLocalToLatLng((int)mapPt.X, (int)mapPt.Y);
                }
            }
        }

        /// <summary>
        /// A left release that follows a drag stores the new position; a plain left click releases
        /// the marker and gives panning back to the left button.
        /// </summary>
        private void onMap_MouseUp(object sender, MouseButtonEventArgs e) {
            // Only a left release after a drag stores a position; a release with no drag falls to
            // the plain-click branch.
            if (mouseMoving && e.ChangedButton == MouseButton.Left) {
                if (currentMarker != null) {
                    mouseMoving = false;
                    Point mapPt = e.GetPosition(dataMntPanel.map);
                    mapPt.Offset(mouseOffset.X, mouseOffset.Y);
                    currentMarker.mapMarker.Position = dataMntPanel.map.FromLocalToLatLng((int)mapPt.X, (int)mapPt.Y);
                    // Offset the point to be the middle of the tip of the marker pin
                    mapPt.Offset(6, 12);
                    // Moving the offset point by (6, 12) gives the pin's tip; with the (-6, -12)
                    // offset from a press at the tip, this lands back on the cursor position.
                    GMap.NET.PointLatLng pos = dataMntPanel.map.FromLocalToLatLng((int)mapPt.X, (int)mapPt.Y);
                    dataMntPanel.map.DragButton = MouseButton.Left;
                    if (markerMoving) {
                        markerMoving = false;
                        // A taxi point takes the marker's own position, and its paths are redrawn
                        // as lines only, keeping the existing point markers.
                        if (currentMarker.Tag.GetType() == typeof(TaxiPoint)) {
                            ((TaxiPoint)currentMarker.Tag).Position.GMapPos = currentMarker.mapMarker.Position;
                            HideTaxiPaths(((TaxiPoint)currentMarker.Tag).TaxiPaths, overlayTaxiPath, true);
                            ShowTaxiPaths(((TaxiPoint)currentMarker.Tag).TaxiPaths, overlayTaxiPath, true);
                            dataMntPanel.map.UpdateLayout();
                        } else if (currentMarker.Tag.GetType() == typeof(Gate)) {
                            ((Gate)currentMarker.Tag).Position = new GeoPoint(pos);
                            // A gate takes the pin-tip position, and all gates are redrawn so its
                            // marker is placed from the new position.
                            HideGates();
                            ShowGates();
                        }
                        dataMntPanel.map.Refresh();
                    }
                    // Both flags and the grabbed marker are cleared so the next press starts
                    // fresh.
                    markerMoving = false;
                    mouseMoving = false;
                    currentMarker = null;
                }
            } else if (e.ChangedButton == MouseButton.Left && currentMarker != null) {
                // A plain left click releases the marker and gives panning back to the left
                // button.
                dataMntPanel.map.DragButton = MouseButton.Left;
                currentMarker = null;
            }
        }

        /// <summary>
        /// Marks the path as selected and, when its route is on the overlay, replaces it with a
        /// yellow one wired to the same mouse handlers and adds the path to the highlight list
        /// once.
        /// </summary>
        private void SelectTaxiPath(TaxiPath taxiPath) {
            currentTaxiPath = taxiPath;
            MapRoute mapRoute = overlayTaxiPath.GetTaxiPathRoute(taxiPath);
            if (mapRoute != null) {
                overlayTaxiPath.RemoveRoute(mapRoute, true);
                dataMntPanel.map.DisplayTaxiPath(taxiPath, new System.Windows.Media.SolidColorBrush(Colors.Yellow), overlayTaxiPath, onMapRoute_MouseEntered, onMapRoute_MouseLeave, onMapRoute_MouseDown);
                if (!HighlightedPaths.Contains(taxiPath)) {
                    HighlightedPaths.Add(taxiPath);
                }
                dataMntPanel.map.UpdateLayout();
            }
        }
        /// <summary>
        /// Removes the path's route, drops it from the highlight list and clears the selection when
        /// it was the selected path; a path with no route on the overlay is left alone.
        /// </summary>
        private void HideTaxiPath(TaxiPath taxiPath, bool ignoreTaxiPoints = false) {
            MapRoute mapRoute = overlayTaxiPath.GetTaxiPathRoute(taxiPath);
            if (mapRoute != null) {
                overlayTaxiPath.RemoveRoute(mapRoute, ignoreTaxiPoints);
                if (HighlightedPaths.Contains(taxiPath)) {
                    HighlightedPaths.Remove(taxiPath);
                }
                if (currentTaxiPath == taxiPath) {
                    currentTaxiPath = null;
                }
                dataMntPanel.map.UpdateLayout();
            }
        }
        /// <summary>
        /// Draws the path with the given brush and the hover, leave and press handlers that drive
        /// selection.
        /// </summary>
        private void ShowTaxiPath(TaxiPath taxiPath, System.Windows.Media.SolidColorBrush brush) {
            dataMntPanel.map.DisplayTaxiPath(taxiPath, brush, overlayTaxiPath, onMapRoute_MouseEntered, onMapRoute_MouseLeave, onMapRoute_MouseDown);
            dataMntPanel.map.UpdateLayout();
        }

        /// <summary>
        /// Acts only on the selected path: removes its route, unhighlights it, clears the selection
        /// and redraws it red for a runway or green otherwise.
        /// </summary>
        private void DeselectTaxiPath(TaxiPath taxiPath) {
            if (currentTaxiPath == taxiPath) {
                MapRoute mapRoute = overlayTaxiPath.GetTaxiPathRoute(taxiPath);
                if (mapRoute != null) {
                    overlayTaxiPath.RemoveRoute(mapRoute, true);
                    if (HighlightedPaths.Contains(taxiPath)) {
                        HighlightedPaths.Remove(taxiPath);
                    }
                    currentTaxiPath = null;
                    System.Windows.Media.SolidColorBrush brush;
                    if (taxiPath.Type == P2AEnums.TaxiPathType.Runway) {
                        brush = new System.Windows.Media.SolidColorBrush(Colors.Red);
                    } else {
                        brush = new System.Windows.Media.SolidColorBrush(Colors.Green);
                    }
                    dataMntPanel.map.DisplayTaxiPath(taxiPath, brush, overlayTaxiPath, onMapRoute_MouseEntered, onMapRoute_MouseLeave, onMapRoute_MouseDown);
                    dataMntPanel.map.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Marks the point as selected and, when its marker is on the overlay, swaps its pin to
        /// gold and lists it in HighlightedPoints so later repaints keep it gold.
        /// </summary>
        private void SelectTaxiPt(TaxiPoint taxiPoint) {
            currentTaxiPoint = taxiPoint;
            GMap.NET.WindowsPresentation.GMapMarker mapPoint = overlayTaxiPath.GetMarker(taxiPoint);
            if (mapPoint != null) {
                ((ImageMarker)mapPoint.Shape).ImageResourceName = "GoldPin64.png";
                if (!HighlightedPoints.Contains(taxiPoint)) {
                    HighlightedPoints.Add(taxiPoint);
                }
                dataMntPanel.map.UpdateLayout();
            }
        }
        /// <summary>
        /// Acts only on the selected point with a marker on the overlay: unhighlights it, clears
        /// the selection and restores the pin colour from its type.
        /// </summary>
        private void DeselectTaxiPt(TaxiPoint taxiPoint) {
            if (currentTaxiPoint == taxiPoint) {
                GMap.NET.WindowsPresentation.GMapMarker mapPoint = overlayTaxiPath.GetMarker(taxiPoint);
                if (mapPoint != null) {
                    if (HighlightedPoints.Contains(taxiPoint)) {
                        HighlightedPoints.Remove(taxiPoint);
                    }
                    currentTaxiPoint = null;
                    // Hold-short-critical and marking types get orange pins; types not listed keep
                    // the image they have.
                    switch (taxiPoint.Type) {
                        case P2AEnums.TaxiPointType.HoldShortCritical:
                        case P2AEnums.TaxiPointType.ILSHoldShortCritical:
                        case P2AEnums.TaxiPointType.MarkingHoldShortLine:
                        case P2AEnums.TaxiPointType.MarkingILSHoldShortLine:
                            ((ImageMarker)mapPoint.Shape).ImageResourceName = "OrangePin64.png";
                            break;
                        case P2AEnums.TaxiPointType.Normal:
                            // A Normal point on any runway path gets a red pin, otherwise a green
                            // one.
                            if (taxiPoint.TaxiPaths.Any(p => p.Type == P2AEnums.TaxiPathType.Runway)) {
                                ((ImageMarker)mapPoint.Shape).ImageResourceName = "RedPin64.png";
                            } else {
                                ((ImageMarker)mapPoint.Shape).ImageResourceName = "GrnPin64.png";
                            }
                            break;
                    }
                    dataMntPanel.map.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// One command per context menu; every item of a menu shares it and its CommandParameter
        /// string selects the action in the matching _Clicked method.
        /// </summary>
        private VMCommandT _cmMap = null;
        private VMCommandT cmMap_VMCommand {
            get { return _cmMap; }
            set {
                if (Equals(_cmMap, value)) return;
                _cmMap = value;
                RaisePropertyChanged("cmMap_VMCommand");
            }
        }
        private VMCommandT _cmTaxiPoint = null;
        private VMCommandT cmTaxiPoint_VMCommand {
            get { return _cmTaxiPoint; }
            set {
                if (Equals(_cmTaxiPoint, value)) return;
                _cmTaxiPoint = value;
                RaisePropertyChanged("cmTaxiPoint_VMCommand");
            }
        }
        private VMCommandT _cmTaxiPath = null;
        private VMCommandT cmTaxiPath_VMCommand {
            get { return _cmTaxiPath; }
            set {
                if (Equals(_cmTaxiPath, value)) return;
                _cmTaxiPath = value;
                RaisePropertyChanged("cmTaxiPath_VMCommand");
            }
        }
        private VMCommandT _cmGate = null;
        private VMCommandT cmGate_VMCommand {
            get { return _cmGate; }
            set {
                if (Equals(_cmGate, value)) return;
                _cmGate = value;
                RaisePropertyChanged("cmGate_VMCommand");
            }
        }

        /// <summary>
        /// The commands are created first because each MenuItem copies the command reference when
        /// it is built; building the menus first would leave their items with no command.
        /// </summary>
        private void LoadContextMenus() {
            cmMap_VMCommand = new VMCommandT(cmMap_Clicked, CanClick_cmMap);
            cmTaxiPoint_VMCommand = new VMCommandT(cmTaxiPoint_Clicked, CanClick_cmTaxiPoint);
            cmTaxiPath_VMCommand = new VMCommandT(cmTaxiPath_Clicked, CanClick_cmTaxiPath);
            cmGate_VMCommand = new VMCommandT(cmGate_Clicked, CanClick_cmGate);

            CreatMapContextMenu();
            CreatTaxiPointContextMenu();
            CreatTaxiPathContextMenu();
            CreatGateContextMenu();

            // The map menu is the default; hovering a path swaps in the path menu and leaving
            // restores this one.
            dataMntPanel.map.ContextMenu = cmMap;

        }

        ContextMenu cmMap;
        ContextMenu cmTaxiPoint;
        /// <summary>
        /// The First and Second Taxi Point items exist in both the map menu and the taxi-point menu
        /// and are switched on and off together, so both menus show the same step of path building.
        /// </summary>
        MenuItem cmTaxiPoint_FirstTaxiPt;
        MenuItem cmMap_FirstTaxiPt;
        MenuItem cmTaxiPoint_SecondTaxiPt;
        MenuItem cmMap_SecondTaxiPt;
        ContextMenu cmTaxiPath;
        ContextMenu cmGate;

        #region context menus
        /// <summary>
        /// Builds the taxi-point menu: delete, a type submenu and the two-step Add New Taxi Path
        /// submenu, whose Second item starts disabled until a first point is set.
        /// </summary>
        private void CreatTaxiPointContextMenu() {
            //TaxiPointRightClickContextMenu
            cmTaxiPoint = new ContextMenu();
            MenuItem cmItem;
            cmItem = new MenuItem {
                Header = "Delete",
                Command = cmTaxiPoint_VMCommand,
                CommandParameter = "DeleteTaxiPoint"
            };
            cmTaxiPoint.Items.Add(cmItem);

            cmTaxiPoint.Items.Add(new Separator());
            cmItem = new MenuItem {
                Header = "Set Type",
                Command = cmTaxiPoint_VMCommand,
                CommandParameter = "SetTaxiPointType"
            };
            cmTaxiPoint.Items.Add(cmItem);
            MenuItem cmSubItem;
            cmSubItem = new MenuItem {
                Header = "Hold Short",
                Command = cmTaxiPoint_VMCommand,
                CommandParameter = "SetTaxiPtType_HoldShort"
            };
            cmItem.Items.Add(cmSubItem);
            cmSubItem = new MenuItem {
                Header = "ILS Hold Short",
                Command = cmTaxiPoint_VMCommand,
                CommandParameter = "SetTaxiPtType_ILSHoldShort"
            };
            cmItem.Items.Add(cmSubItem);
            cmSubItem = new MenuItem {
                Header = "Normal",
                Command = cmTaxiPoint_VMCommand,
                CommandParameter = "SetTaxiPtType_Normal"
            };
            cmItem.Items.Add(cmSubItem);
            cmSubItem = new MenuItem {
                Header = "Parking",
                Command = cmTaxiPoint_VMCommand,
                CommandParameter = "SetTaxiPtType_Parking"
            };
            cmItem.Items.Add(cmSubItem);

            cmTaxiPoint.Items.Add(new Separator());
            cmItem = new MenuItem {
                Header = "Add New Taxi Path",
                Command = cmTaxiPoint_VMCommand,
                CommandParameter = "AddNewTaxiPath"
            };
            cmTaxiPoint.Items.Add(cmItem);
            cmTaxiPoint_FirstTaxiPt = new MenuItem {
                Header = "First Taxi Point",
                Command = cmTaxiPoint_VMCommand,
                CommandParameter = "FirstTaxiPt"
            };
            cmItem.Items.Add(cmTaxiPoint_FirstTaxiPt);
            cmTaxiPoint_SecondTaxiPt = new MenuItem {
                Header = "Second Taxi Point",
                Command = cmTaxiPoint_VMCommand,
                CommandParameter = "SecondTaxiPt",
                IsEnabled = false
            };
            cmItem.Items.Add(cmTaxiPoint_SecondTaxiPt);
        }

        /// <summary>
        /// Works on the selected point rather than the argument. It hides the lines of the point's
        /// paths, removes the point and its marker, drops the first of those paths and the point
        /// from the airport, redraws the remaining paths as lines and saves. A point with no paths
        /// is left untouched.
        /// </summary>
        private void DeleteTaxiPoint(TaxiPoint taxiPt) {
            List<TaxiPath> paths = currentTaxiPoint.TaxiPaths;
            if (paths.Count > 0) {
                HideTaxiPaths(paths, overlayTaxiPath, true);
                currentTaxiPoint.Remove();
                dataMntPanel.map.RemoveTaxiPoint(currentTaxiPoint, overlayTaxiPath);
                airport.TaxiPaths.Remove(paths[0]);
                airport.TaxiPoints.Remove(currentTaxiPoint);
                currentTaxiPoint = null;
                // paths is the point's own path list, so this removes the dropped path from it
                // before the rest are redrawn.
                paths.RemoveAt(0);
                ShowTaxiPaths(paths, overlayTaxiPath, true);
                dataMntPanel.map.UpdateLayout();
                DataMgr.SaveTaxiPaths(airport);
            }
        }

        /// <summary>
        /// Runs only while a taxi point is selected, since every action here works on that point.
        /// </summary>
        private void cmTaxiPoint_Clicked(object param) {
            if (currentTaxiPoint != null) {
                switch ((string)param) {
                    case "DeleteTaxiPoint":
                        // Clearing the drag flags means a release after the menu closes stores no
                        // marker position.
                        markerMoved = false;
                        markerMoving = false;
                        // A wait cursor covers the delete, which also saves the airport's taxi
                        // paths.
                        dataMntPanel.Cursor = Cursors.Wait;
                        DeleteTaxiPoint(currentTaxiPoint);
                        dataMntPanel.Cursor = Cursors.Arrow;
                        break;
                    case "SetTaxiPtType_HoldShort":
                        return;
                    case "SetTaxiPtType_ILSHoldShort":
                        return;
                    case "SetTaxiPtType_Normal":
                        return;
                    case "SetTaxiPtType_Parking":
                        return;
                    case "FirstTaxiPt":
                        AddNewPathFirstTaxiPt();
                        break;
                    case "SecondTaxiPt":
                        // A null result means the first step was not done; otherwise the finished
                        // path is saved and drawn red for a runway or green otherwise.
                        TaxiPath path = AddNewPathSecondTaxiPt();
                        if (path == null) break;
                        DataMgr.SaveTaxiPaths(airport);
                        ShowTaxiPath(path, (path.Type == P2AEnums.TaxiPathType.Runway) ? Brushes.Red : Brushes.Green);
                        break;
                }
            }
        }

        private bool CanClick_cmTaxiPoint() {
            return true;
        }

        /// <summary>
        /// The path started by First Taxi Point. It holds one point until Second Taxi Point adds
        /// the end, and it stays set afterwards.
        /// </summary>
        TaxiPath newlyAddedTaxiPath;

        /// <summary>
        /// Adds the end point to the path started by AddNewPathFirstTaxiPt. The end is the selected
        /// point if there is one, otherwise a point inserted into the selected path at the last
        /// pressed spot, otherwise a new point at that spot. Returns the finished path, or null
        /// after telling the user to set a first point.
        /// </summary>
        private TaxiPath AddNewPathSecondTaxiPt() {
            TaxiPoint newTaxiPoint = null;
            // The path must exist and hold at most one point; two or more means it was already
            // finished and a new first point is needed.
            if (newlyAddedTaxiPath == null || newlyAddedTaxiPath.TaxiPoints.Count > 1) {
                MessageBox.Show("Enter a First Taxi Point before attempting to enter the Second Taxi Pt.");
                return null;
            }
            // If there is a taxi point then we use it as the end of the new path
            if (currentTaxiPoint != null) {
                // An existing point becomes the end, and the selection is cleared so it is not
                // reused.
                DataMgr.AddTaxiPointToPath(newlyAddedTaxiPath, currentTaxiPoint);
                currentTaxiPoint = null;
            } else { // If there's no taxi pt and there is a taxi path then we need to add a new taxi point to the existing path at the closest point.
                if (currentTaxiPath != null) {
                    GeoPoint newPathPoint = new GeoPoint(mapMousePos);
                    // The selected path is split at the pressed spot and the inserted point
                    // becomes the new path's end.
                    newTaxiPoint = InsertTaxiPointIntoPath(currentTaxiPath, newPathPoint, P2AEnums.TaxiPointType.Normal).TaxiPoints[0];
                    newlyAddedTaxiPath.TaxiPoints.Add(newTaxiPoint);
                    currentTaxiPath = null;
                } else {
                    // We just need to create a new taxi point on the map which will serve as the second point
                    GeoPoint pos = new GeoPoint(mapMousePos);
                    // The new point takes the new path's name, type Normal and this airport's Id.
                    newTaxiPoint = new TaxiPoint {
                        AirportId = airport.Id,
                        Position = pos,
                        Reverse = false,
                        Type = P2AEnums.TaxiPointType.Normal,
                        Name = newlyAddedTaxiPath.Name
                    };
                    DataMgr.AddNewTaxiPointToExistingPath(newlyAddedTaxiPath, newTaxiPoint);
                }
            }
            // The menus go back to the first step; the finished path stays in newlyAddedTaxiPath.
            EnableFirstTaxiPtMenuItem();
            return newlyAddedTaxiPath;
        }

        /// <summary>
        /// Starts a new path at the selected point, at a point inserted into the selected path near
        /// the pressed spot, or at a new point at that spot, and switches the menus to the Second
        /// Taxi Point step.
        /// </summary>
        private void AddNewPathFirstTaxiPt() {
            TaxiPoint newTaxiPoint = null;
            TaxiPath defPath = null;
            TaxiPath newTaxiPath = null;

            //If there is a current taxi point then we can just start a new path that starts with that taxi point
            if (currentTaxiPoint != null) {
                // The new path copies its attributes from the first named path through the point,
                // or from the point's first path when none is named.
                defPath = currentTaxiPoint.TaxiPaths.Where(p => !string.IsNullOrEmpty(p.Name)).FirstOrDefault();
                if (defPath == null) {
                    defPath = currentTaxiPoint.TaxiPaths[0];
                }
                newTaxiPath = NewTaxiPathLike(defPath);
                TaxiPoint tPoint = currentTaxiPoint;
                DataMgr.AddNewTaxiPathToExistingTaxiPt(ref newTaxiPath, ref tPoint);
                // Clearing the selection means the Second step has to pick or create its own end
                // point.
                currentTaxiPoint = null;
            } else {
                // Otherwise if there is a current taxi path close by we add a new taxi point to the closest point on the path
                if (currentTaxiPath != null && Math.Abs(currentTaxiPath.DistanceFromEdge(new GeoPoint(mapMousePos))) < 0.0025) {
                    GeoPoint newPathPoint = new GeoPoint(mapMousePos);
                    newTaxiPoint = InsertTaxiPointIntoPath(currentTaxiPath, newPathPoint, P2AEnums.TaxiPointType.Normal).TaxiPoints[0];
                    // The new path copies the split path's attributes and starts at the inserted
                    // point.
                    newTaxiPath = NewTaxiPathLike(currentTaxiPath);
                    DataMgr.AddNewTaxiPathToExistingTaxiPt(ref newTaxiPath, ref newTaxiPoint);
                    currentTaxiPath = null;
                } else {
                    GeoPoint newPathPoint = new GeoPoint(mapMousePos);
                    // With nothing to attach to, a new Normal point and a new taxiway path are
                    // created with default width 50, weight limit 500000 and surface 0.
                    newTaxiPoint = new TaxiPoint {
                        AirportId = airport.Id,
                        Position = newPathPoint,
                        Reverse = false,
                        Type = P2AEnums.TaxiPointType.Normal
                    };
                    newTaxiPath = new TaxiPath {
                        AirportId = airport.Id,
                        Name = "New Taxi Path",
                        SurfaceType = 0,
                        Type = P2AEnums.TaxiPathType.Taxiway,
                        WeightLimit = 500000,
                        Width = 50
                    };
                    DataMgr.AddNewTaxiPathWithNewTaxiPt(ref newTaxiPath, ref newTaxiPoint);
                    currentTaxiPath = null;
                    currentTaxiPoint = null;
                }
            }
            // The path is remembered for the second step, whichever branch created it.
            newlyAddedTaxiPath = newTaxiPath;
            EnableSecondTaxiPtMenuItem();
        }

        /// <summary>
        /// A new path for this airport with the name, surface, type, weight limit and width of src.
        /// </summary>
        private TaxiPath NewTaxiPathLike(TaxiPath src) {
            return new TaxiPath {
                AirportId = airport.Id,
                Name = src.Name,
                SurfaceType = src.SurfaceType,
                Type = src.Type,
                WeightLimit = src.WeightLimit,
                Width = src.Width
            };
        }

        /// <summary>
        /// Splits a path at Pos: a new point there, named after the path, replaces the path's last
        /// point, and a new path with the same attributes runs from the new point to the old last
        /// point. Example: path P1-P2 split at X becomes P1-X plus a new path X-P2, which is
        /// returned.
        /// </summary>
        private TaxiPath InsertTaxiPointIntoPath(TaxiPath path, GeoPoint Pos, P2AEnums.TaxiPointType taxiPtType) {
            TaxiPoint prevPoint = new TaxiPoint {
                AirportId = airport.Id,
                Position = Pos,
                Reverse = false,
                Type = taxiPtType,
                Name = path.Name
            };
            airport.TaxiPoints.Add(prevPoint);
            // The last point is removed before the new one is appended so the path keeps two
            // points.
            TaxiPoint lastTaxiPt = path.TaxiPoints.Last();
            DataMgr.RemoveTaxiPointFromPath(path, lastTaxiPt);
            DataMgr.AddNewTaxiPointToExistingPath(path, prevPoint);
            TaxiPath nextPath = new TaxiPath {
                AirportId = airport.Id,
                Name = path.Name,
                SurfaceType = path.SurfaceType,
                type = path.type,
                WeightLimit = path.WeightLimit,
                Width = path.Width
            };
            // The inserted point is listed first; callers read TaxiPoints[0] of the returned path
            // as the inserted point.
            List<TaxiPoint> tPoints = new List<TaxiPoint> { prevPoint, lastTaxiPt };
            DataMgr.AddNewTaxiPathWithNewTaxiPts(ref nextPath, tPoints);
            return nextPath;
        }

        /// <summary>
        /// Builds the taxi-path menu: delete, add point, rename and a type submenu, each item
        /// carrying its action string.
        /// </summary>
        private void CreatTaxiPathContextMenu() {
            cmTaxiPath = new ContextMenu();
            MenuItem cmItem;
            cmItem = new MenuItem {
                Header = "Delete",
                Command = cmTaxiPath_VMCommand,
                CommandParameter = "DeleteTaxiPath",
            };
            cmTaxiPath.Items.Add(cmItem);

            cmTaxiPath.Items.Add(new Separator());
            cmItem = new MenuItem {
                Header = "Add New Taxi Point",
                Command = cmTaxiPath_VMCommand,
                CommandParameter = "AddNewTaxiPoint",
            };
            cmTaxiPath.Items.Add(cmItem);

            cmItem = new MenuItem {
                Header = "Rename Path",
                Command = cmTaxiPath_VMCommand,
                CommandParameter = "RenamePath",
            };
            cmTaxiPath.Items.Add(cmItem);

            cmTaxiPath.Items.Add(new Separator());
            cmItem = new MenuItem {
                Header = "Set Type",
                Command = cmTaxiPath_VMCommand,
                CommandParameter = "SetTaxiPathType",
            };
            cmTaxiPath.Items.Add(cmItem);
            MenuItem cmSubItem;
            cmSubItem = new MenuItem {
                Header = "Taxi",
                Command = cmTaxiPath_VMCommand,
                CommandParameter = "SetTaxiPathType_Taxi",
            };
            cmItem.Items.Add(cmSubItem);
            cmSubItem = new MenuItem {
                Header = "Runway",
                Command = cmTaxiPath_VMCommand,
                CommandParameter = "SetTaxiPathType_Runway",
            };
            cmItem.Items.Add(cmSubItem);
            cmSubItem = new MenuItem {
                Header = "Parking",
                Command = cmTaxiPath_VMCommand,
                CommandParameter = "SetTaxiPathType_Parking",
            };
            cmItem.Items.Add(cmSubItem);
            cmTaxiPath.Items.Add(new Separator());
        }

        private void cmTaxiPath_Clicked(object param) {
            switch ((string)param) {
                case "Delete":
                    break;
                case "AddNewTaxiPoint":
                    // Adds a Normal point at the pressed spot to the selected path, in the data
                    // store and in the path object, then reloads the airport and redraws every
                    // path.
                    if (currentTaxiPath != null) {
                        TaxiPoint nextPoint = new TaxiPoint() {
                            Type = P2AEnums.TaxiPointType.Normal,
                            Position = new GeoPoint(mapMousePos),
                            Name = currentTaxiPath.Name,
                            AirportId = airport.Id
                        };
                        DataMgr.InsertTaxiPoint(currentTaxiPath, ref nextPoint);
                        currentTaxiPath.InsertTaxiPoint(nextPoint);
                        HideAllTaxiPaths();
                        // Assigning the refreshed airport through the setter recenters the map at
                        // zoom 14 and reloads its ATC controllers when a new instance comes back.
                        airport = DataMgr.RefreshBaseAirport(airport.Id);
                        ShowAllTaxiPaths();
                    }
                    break;
            }
        }

        private bool CanClick_cmTaxiPath() {
            return true;
        }
        /// <summary>
        /// Builds the gate menu: delete, rename and a type submenu with gate, ramp and cargo
        /// choices.
        /// </summary>
        private void CreatGateContextMenu() {
            cmGate = new ContextMenu();
            MenuItem cmItem;
            cmItem = new MenuItem {
                Header = "Delete",
                Command = cmGate_VMCommand,
                CommandParameter = "DeleteGate"
            };
            cmGate.Items.Add(cmItem);

            cmGate.Items.Add(new Separator());
            cmItem = new MenuItem {
                Header = "Rename Gate",
                Command = cmGate_VMCommand,
                CommandParameter = "RenameGate"
            };
            cmGate.Items.Add(cmItem);

            cmGate.Items.Add(new Separator());
            cmItem = new MenuItem {
                Header = "Set Type",
                Command = cmGate_VMCommand,
                CommandParameter = "SetGateType"
            };
            cmGate.Items.Add(cmItem);
            MenuItem cmSubItem;
            cmSubItem = new MenuItem {
                Header = "Gate",
                Command = cmGate_VMCommand,
                CommandParameter = "SetGateType_Gate"
            };
            cmItem.Items.Add(cmSubItem);
            cmSubItem = new MenuItem {
                Header = "GARamp",
                Command = cmGate_VMCommand,
                CommandParameter = "SetGateType_GARamp"
            };
            cmItem.Items.Add(cmSubItem);
            cmSubItem = new MenuItem {
                Header = "Cargo",
                Command = cmGate_VMCommand,
                CommandParameter = "SetGateType_Cargo"
            };
            cmItem.Items.Add(cmSubItem);
        }

        private void cmGate_Clicked(object param) {
            switch ((string)param) {
                case "Delete":
                    return;
                case "RenameGate":
                    return;
                case "SetGateType_Gate":
                    return;
                case "SetGateType_GARamp":
                    return;
                case "SetGateType_Cargo":
                    return;
            }
        }

        private bool CanClick_cmGate() {
            return true;
        }

        /// <summary>
        /// Builds the map menu: aircraft placement, route targets, the two-step Add New Taxi Path
        /// submenu, Add Gate and the two route items.
        /// </summary>
        private void CreatMapContextMenu() {
            //MapRightClickContextMenu
            cmMap = new ContextMenu();
            MenuItem cmItem;
            cmItem = new MenuItem {
                Header = "Move Acft To Here",
                Command = cmMap_VMCommand,
                CommandParameter = "MoveAcftToHere"
            };
            cmMap.Items.Add(cmItem);
            cmItem = new MenuItem {
                Header = "Set Active Runway",
                Command = cmMap_VMCommand,
                CommandParameter = "SetActiveRunway"
            };
            cmMap.Items.Add(cmItem);
            cmItem = new MenuItem {
                Header = "Set Taxi To Position",
                Command = cmMap_VMCommand,
                CommandParameter = "SetTaxiToPos"
            };
            cmMap.Items.Add(cmItem);

            cmMap.Items.Add(new Separator());
            cmItem = new MenuItem {
                Header = "Add New Taxi Path",
                Command = cmMap_VMCommand,
                CommandParameter = "AddNewTaxiPath"
            };
            cmMap.Items.Add(cmItem);

            cmMap_FirstTaxiPt = new MenuItem {
                Header = "First Taxi Point",
                Command = cmMap_VMCommand,
                CommandParameter = "FirstTaxiPt"
            };
            cmItem.Items.Add(cmMap_FirstTaxiPt);
            cmMap_SecondTaxiPt = new MenuItem {
                Header = "Second Taxi Point",
                Command = cmMap_VMCommand,
                CommandParameter = "SecondTaxiPt",
                IsEnabled = false
            };
            cmItem.Items.Add(cmMap_SecondTaxiPt);
            cmMap.Items.Add(new Separator());
            cmItem = new MenuItem {
                Header = "Add Gate",
                Command = cmMap_VMCommand,
                CommandParameter = "AddGate"
            };
            cmMap.Items.Add(cmItem);
            cmMap.Items.Add(new Separator());
            cmItem = new MenuItem {
                Header = "Route To Rwy/TaxiPos",
                Command = cmMap_VMCommand,
                CommandParameter = "RouteToRwy"
            };
            cmMap.Items.Add(cmItem);
            cmItem = new MenuItem {
                Header = "Route To Gate",
                Command = cmMap_VMCommand,
                CommandParameter = "RouteToGate"
            };
            cmMap.Items.Add(cmItem);
        }

        /// <summary>
        /// Switches both menus to the second step of path building.
        /// </summary>
        private void EnableSecondTaxiPtMenuItem() {
            cmTaxiPoint_SecondTaxiPt.IsEnabled = true;
            cmMap_SecondTaxiPt.IsEnabled = true;
            cmTaxiPoint_FirstTaxiPt.IsEnabled = false;
            cmMap_FirstTaxiPt.IsEnabled = false;
        }

        /// <summary>
        /// Switches both menus back to the first step.
        /// </summary>
        private void EnableFirstTaxiPtMenuItem() {
            cmTaxiPoint_FirstTaxiPt.IsEnabled = true;
            cmMap_FirstTaxiPt.IsEnabled = true;
            cmTaxiPoint_SecondTaxiPt.IsEnabled = false;
            cmMap_SecondTaxiPt.IsEnabled = false;
        }

        private void cmMap_Clicked(object param) {
            switch ((string)param) {
                case "MoveAcftToHere":
                    // mapMousePos holds the spot of the right press that opened this menu.
                    acftMkr.Position = mapMousePos;
                    break;
                case "SetActiveRunway":
                    if (airport != null) {
                        // The runway nearest the pressed spot becomes the route destination; with
                        // no airport it is cleared.
                        activeRunway = airport.GetNearestRunway(new GeoPoint(mapMousePos));
                    } else {
                        activeRunway = null;
                    }
                    break;
                case "SetTaxiToPos":
                    // Stored as the fallback destination of both route commands when no active
                    // runway or gate is set.
                    taxiToPos = mapMousePos;
                    break;
                case "FirstTaxiPt":
                    AddNewPathFirstTaxiPt();
                    break;
                case "SecondTaxiPt":
                    // A finished path is saved and drawn together with its point markers.
                    TaxiPath path = AddNewPathSecondTaxiPt();
                    if (path == null) break;
                    DataMgr.SaveTaxiPaths(airport);
                    ShowTaxiPaths(new List<TaxiPath> { path }, overlayTaxiPath);
                    break;
                case "RouteToRwy":
                    return;
                case "RouteToGate":
                    return;
            }
        }
        private bool CanClick_cmMap() {
            return true;
        }
        #endregion
        #endregion

        #region ATC controllers
        /// <summary>
        /// Controllers of the current airport shown in the grid; edits stay in memory until
        /// SaveATCCtlrs.
        /// </summary>
        private ObservableCollection<ATCController> _ATCCtlrs = new ObservableCollection<ATCController>();
        public ObservableCollection<ATCController> ATCCtlrs {
            get { return _ATCCtlrs; }
            set {
                if (Equals(ATCCtlrs, value)) return;
                _ATCCtlrs = value;
                RaisePropertyChanged("ATCCtlrs");
            }
        }

        private VMCommand _AddATCCtlrCommand;
        public VMCommand AddATCCtlrCommand {
            get { return _AddATCCtlrCommand; }
            set {
                if (Equals(_AddATCCtlrCommand, value)) return;
                _AddATCCtlrCommand = value;
                RaisePropertyChanged("AddATCCtlrCommand");
            }
        }
        private VMCommand _DeleteATCCtlrCommand;
        public VMCommand DeleteATCCtlrCommand {
            get { return _DeleteATCCtlrCommand; }
            set {
                if (Equals(_DeleteATCCtlrCommand, value)) return;
                _DeleteATCCtlrCommand = value;
                RaisePropertyChanged("DeleteATCCtlrCommand");
            }
        }
        private VMCommand _SaveATCCtlrsCommand;
        public VMCommand SaveATCCtlrsCommand {
            get { return _SaveATCCtlrsCommand; }
            set {
                if (Equals(_SaveATCCtlrsCommand, value)) return;
                _SaveATCCtlrsCommand = value;
                RaisePropertyChanged("SaveATCCtlrsCommand");
            }
        }
        private VMCommand _RevertATCCtlrsCommand;
        public VMCommand RevertATCCtlrsCommand {
            get { return _RevertATCCtlrsCommand; }
            set {
                if (Equals(_RevertATCCtlrsCommand, value)) return;
                _RevertATCCtlrsCommand = value;
                RaisePropertyChanged("RevertATCCtlrsCommand");
            }
        }

        private ATCController _SelectedATCCtlr;
        public ATCController SelectedATCCtlr {
            get { return _SelectedATCCtlr; }
            set {
                if (Equals(_SelectedATCCtlr, value)) return;
                _SelectedATCCtlr = value;
                RaisePropertyChanged("SelectedATCCtlr");
            }
        }
        /// <summary>
        /// Wires the four ATC controller commands; called from the constructor.
        /// </summary>
        private void InitATCCtlrs() {
            AddATCCtlrCommand = new VMCommand(AddATCCtlr, CanAddATCCtlr);
            DeleteATCCtlrCommand = new VMCommand(DeleteATCCtlr, CanDeleteATCCtlr);
            SaveATCCtlrsCommand = new VMCommand(SaveATCCtlrs, CanSaveATCCtlrs);
            RevertATCCtlrsCommand = new VMCommand(RevertATCCtlrs, CanRevertATCCtlrs);
        }
        /// <summary>
        /// Adds a facility controller at the airport's position, named with the airport's spoken
        /// name and with frequency 0, to the grid only. Does nothing without an airport.
        /// </summary>
        public void AddATCCtlr() {
            if (airport == null) return;
            ATCController ctlr = new ATCController() {
                Airport = DataMgr.GetAirport(IcaoCode),
                Position = airport.Position,
                PositionLatitude = airport.PositionLatitude,
                PositionLongitude = airport.PositionLongitude,
                Name = airport.SpokenName,
                Type = P2AEnums.ATCCtlrType.ATCFacility,
                Frequency = 0
            };
            ATCCtlrs.Add(ctlr);
        }

        public bool CanAddATCCtlr() {
            return true;
        }
        /// <summary>
        /// Removes the selected controller from the grid; with nothing selected nothing changes.
        /// </summary>
        public void DeleteATCCtlr() {
            ATCCtlrs.Remove(SelectedATCCtlr);
        }
        public bool CanDeleteATCCtlr() {
            return true;
        }
        /// <summary>
        /// Replaces this airport's user-defined controllers with the grid's list, writes them,
        /// rebuilds the airport's controllers and swaps the stored ATC controllers for the
        /// user-defined ones.
        /// </summary>
        public void SaveATCCtlrs() {
            DataMgr.RemoveUserDefinedCtlrs(IcaoCode);
            DataMgr.AddUserDefinedCtlrs(ATCCtlrs.ToList());
            DataMgr.SaveUserCtlrs();
            airport.InitCtlrs();
            DataMgr.ReplaceATCCtlrsWithUserDefinedCtlrs(IcaoCode);
        }
        public bool CanSaveATCCtlrs() {
            return true;
        }
        /// <summary>
        /// Drops this airport's user-defined controllers, writes the change, reloads all
        /// controllers and refills the grid from the airport's rebuilt list.
        /// </summary>
        public void RevertATCCtlrs() {
            DataMgr.RemoveUserDefinedCtlrs(IcaoCode);
            DataMgr.SaveUserCtlrs();
            DataMgr.LoadATCControllers();
            airport.InitCtlrs();
            ATCCtlrs.Clear();
            ATCCtlrs.AddRange(airport.Controllers);
        }
        public bool CanRevertATCCtlrs() {
            return true;
        }
        /// <summary>
        /// Refills the grid's collection in place from DataMgr for the ICAO in the box, so bindings
        /// keep the same collection; an empty ICAO leaves it as it is.
        /// </summary>
        private void DisplayATCCtlrs() {
            if (string.IsNullOrEmpty(IcaoCode)) return;
            ATCCtlrs.Clear();
            DataMgr.GetAirportControllers(IcaoCode).ToList().ForEach(a => { ATCCtlrs.Add(a); });
        }
        #endregion

        #region ARTCC controllers
        /// <summary>
        /// One controller per displayed ARTCC airspace, filled by DisplayARTCCCtlrs.
        /// </summary>
        private ObservableCollection<ATCController> _ARTCCCtlrs = new ObservableCollection<ATCController>();
        public ObservableCollection<ATCController> ARTCCCtlrs {
            get { return _ARTCCCtlrs; }
            set {
                if (Equals(ARTCCCtlrs, value)) return;
                _ARTCCCtlrs = value;
                RaisePropertyChanged("ARTCCCtlrs");
            }
        }

        /// <summary>
        /// Range and center of the last ARTCC query, taken from the visible map area.
        /// </summary>
        private int ARTCCDisplayRange;
        GeoPoint ARTCCDislayCtrPos = null;
        /// <summary>
        /// Wires the four ARTCC commands; called from the constructor.
        /// </summary>
        private void InitARTCCCtlrs() {
            DisplayARTCCCtlrsCommand = new VMCommand(DisplayARTCCCtlrs, CanDisplayARTCCCtlrs);
            SaveARTCCCtlrsCommand = new VMCommand(SaveARTCCCtlr, CanSaveARTCCCtlrs);
            RationalizeARTCCCtlrsCommand = new VMCommand(RationalizeARTCCCtlrs, CanRationalizeARTCCCtlrs);
            UpdateARTCCCtlrsCommand = new VMCommand(UpdateARTCCCtlrs, CanUpdateARTCCCtlrs);
        }

        private VMCommand _DisplayARTCCCtlrs;
        public VMCommand DisplayARTCCCtlrsCommand {
            get { return _DisplayARTCCCtlrs; }
            set {
                if (Equals(_DisplayARTCCCtlrs, value)) return;
                _DisplayARTCCCtlrs = value;
                RaisePropertyChanged("DisplayARTCCCtlrsCommand");
            }
        }
        /// <summary>
        /// Toggles ARTCC airspaces on the map, using the button's caption as the state. Showing
        /// queries the airspaces around the visible area, lists the first controller of each and
        /// draws their boundaries; clearing removes both and returns to the airport at zoom 14.
        /// </summary>
        private void DisplayARTCCCtlrs() {
            // Below zoom 4 the command does nothing.
            if (dataMntPanel.map.Zoom < 4) return;
            if (dataMntPanel.btnDisplayARTCC.Content == "Display on Map") {
                // Zoom is capped at 7 before the view is measured, which limits how large the
                // query area can be.
                if (dataMntPanel.map.Zoom > 7) {
                    dataMntPanel.map.Zoom = 7;
                }
                // The range is the shorter side of the view in degrees times 30, truncated: a view
                // 3.2 high and 5.0 wide gives 96.
                ARTCCDisplayRange = (int)(Math.Min(dataMntPanel.map.ViewArea.HeightLat, dataMntPanel.map.ViewArea.WidthLng) * 30);
                ARTCCDislayCtrPos = new GeoPoint(dataMntPanel.map.ViewArea.LocationMiddle.Lat, dataMntPanel.map.ViewArea.LocationMiddle.Lng);
                ARTCCCtlrs.Clear();
                List<Airspace> ARTCCAirspaces = DataMgr.GetARTCCAirspacesInRange(ARTCCDislayCtrPos, ARTCCDisplayRange);
                overlayCtlrBoundaries.ClearOverlay();
                ARTCCAirspaces.ForEach(a => {
                    ARTCCCtlrs.Add(a.Controllers.First());
                });
                // Clicking a boundary marker selects its controller through onARTCC_MouseClicked.
                dataMntPanel.map.DisplayARTCCAirspaces(ARTCCAirspaces, Colors.Blue, overlayCtlrBoundaries, onARTCC_MouseClicked);
                dataMntPanel.btnDisplayARTCC.Content = "Clear ARTCC Ctlrs";
            } else {
                ARTCCCtlrs.Clear();
                overlayCtlrBoundaries.ClearOverlay();
                dataMntPanel.btnDisplayARTCC.Content = "Display on Map";
                // Returns to the airport view; without an airport only the zoom changes.
                dataMntPanel.map.Zoom = 14;
                if (airport != null)
                    dataMntPanel.map.Position = airport.Position.GMapPos;
            }
        }

        private ImageLabelMarker _SelectedARTCCMarker;
        private ImageLabelMarker SelectedARTCCMarker {
            get { return _SelectedARTCCMarker; }
            set {
                if (Equals(_SelectedARTCCMarker, value)) return;
                _SelectedARTCCMarker = value;
                RaisePropertyChanged("SelectedARTCCMarker");
            }
        }
        private ATCController _SelectedARTCCCtlr = null;
        /// <summary>
        /// Switching controllers first writes the previous controller's name and frequency to the
        /// base database and refreshes its label, then selects the new one, finds its marker and
        /// centers the map on it.
        /// </summary>
        public ATCController SelectedARTCCCtlr {
            get { return _SelectedARTCCCtlr; }
            set {
                if (Equals(_SelectedARTCCCtlr, value)) return;
                if (_SelectedARTCCCtlr != null) {
                    // Save the changes to the last ARTCC controller that was being edited
                    using (P2ADataDB db = new(DataMgr.P2ABaseDBConnString)) {
                        // A single LinqToDB update by Id writing Name and Frequency, the latter
                        // taken from Freq.
                        db.ATCControllers.Where(c => c.Id == _SelectedARTCCCtlr.Id).Set(c => c.Name, _SelectedARTCCCtlr.Name)
                                                                                   .Set(c => c.Frequency, _SelectedARTCCCtlr.Freq).Update();
                    }
                    // The label shows the name and frequency on two lines, matching the format
                    // SaveARTCCCtlr writes.
                    SelectedARTCCMarker = (ImageLabelMarker)overlayCtlrBoundaries.Markers.Where(m => m.Tag != null && m.Tag.Equals(_SelectedARTCCCtlr)).Select(m => m.Shape).FirstOrDefault();
                    if (SelectedARTCCMarker != null) {
                        SelectedARTCCMarker.Text = _SelectedARTCCCtlr.Name + "\n" + _SelectedARTCCCtlr.Freq.ToString();
                    }
                }
                _SelectedARTCCCtlr = value;
                RaisePropertyChanged("SelectedARTCCCtlr");
                // Markers are matched by Tag equality with the controller; no match leaves the
                // marker null.
                SelectedARTCCMarker = (ImageLabelMarker)overlayCtlrBoundaries.Markers.Where(m => m.Tag != null && m.Tag.Equals(_SelectedARTCCCtlr)).Select(m => m.Shape).FirstOrDefault();
                if (_SelectedARTCCCtlr != null) {
                    dataMntPanel.map.Position = SelectedARTCCCtlr.Position.GMapPos;
                }
            }
        }

        /// <summary>
        /// A boundary marker whose Tag is an Airspace selects that airspace's first controller,
        /// which saves the previous one, then scrolls the grid to it and selects its row.
        /// </summary>
        private void onARTCC_MouseClicked(object sender, MouseButtonEventArgs e) {
            SelectedARTCCMarker = (ImageLabelMarker)sender;
            if (SelectedARTCCMarker != null) {
                if (SelectedARTCCMarker.Tag != null && SelectedARTCCMarker.Tag.GetType() == typeof(Airspace)) {
                    Airspace AS = (Airspace)SelectedARTCCMarker.Tag;
                    SelectedARTCCCtlr = AS.Controllers.First();
                    if (SelectedARTCCCtlr != null) {
                        dataMntPanel.dgvARTCCCtlrs.ScrollIntoView(SelectedARTCCCtlr);
                        dataMntPanel.dgvARTCCCtlrs.SelectedItem = SelectedARTCCCtlr;
                    }
                }
            }
        }

        private bool CanDisplayARTCCCtlrs() {
            return true;
        }

        private VMCommand _SaveARTCCCtlrs;
        public VMCommand SaveARTCCCtlrsCommand {
            get { return _SaveARTCCCtlrs; }
            set {
                if (Equals(_SaveARTCCCtlrs, value)) return;
                _SaveARTCCCtlrs = value;
                RaisePropertyChanged("SaveARTCCCtlrsCommand");
            }
        }
        /// <summary>
        /// Writes the selected controller's name and frequency to its label and to the base
        /// database by Id.
        /// </summary>
        private void SaveARTCCCtlr() {
            if (SelectedARTCCCtlr != null) {
                SelectedARTCCMarker.Text = SelectedARTCCCtlr.Name + "\n" + SelectedARTCCCtlr.Freq.ToString();
                using (P2ADataDB db = new(DataMgr.P2ABaseDBConnString)) {
                    db.ATCControllers.Where(c => c.Id == SelectedARTCCCtlr.Id).Set(c => c.Name, SelectedARTCCCtlr.Name)
                                                                                .Set(c => c.Frequency, SelectedARTCCCtlr.Freq).Update();

                }
            }
        }
        private bool CanSaveARTCCCtlrs() {
            return true;
        }

        private VMCommand _RationalizeARTCCCtlrs;
        public VMCommand RationalizeARTCCCtlrsCommand {
            get { return _RationalizeARTCCCtlrs; }
            set {
                if (Equals(_RationalizeARTCCCtlrs, value)) return;
                _RationalizeARTCCCtlrs = value;
                RaisePropertyChanged("RationalizeARTCCCtlrsCommand");
            }
        }
        private VMCommand _UpdateARTCCCtlrs;
        public VMCommand UpdateARTCCCtlrsCommand {
            get { return _UpdateARTCCCtlrs; }
            set {
                if (Equals(_UpdateARTCCCtlrs, value)) return;
                _UpdateARTCCCtlrs = value;
                RaisePropertyChanged("UpdateARTCCCtlrsCommand");
            }
        }
        /// <summary>
        /// DisplayARTCCCtlrs toggles on the button caption, so this call redraws only when the
        /// controllers are not shown; when they are shown it clears them.
        /// </summary>
        private void RationalizeARTCCCtlrs() {
            DataMgr.RationalizeARTCCFrequencies();
            DisplayARTCCCtlrs();
        }
        private bool CanRationalizeARTCCCtlrs() {
            return true;
        }
        /// <summary>
        /// Updates ARTCC frequencies on a background worker; the progress strip is shown while it
        /// runs and its result shown for a few seconds after.
        /// </summary>
        private void UpdateARTCCCtlrs() {
            BackgroundWorker worker = new();
            worker.DoWork += worker_UpdateARTCCDoWork;

            worker.RunWorkerCompleted += worker_UpdateARTCCWorkDone;
            worker.RunWorkerAsync();
        }
        int ARTCCUpdateCount;
        /// <summary>
        /// The label and progress strip are UI elements, so they are set through the dispatcher
        /// from the worker thread.
        /// </summary>
        private void worker_UpdateARTCCDoWork(object sender, DoWorkEventArgs e) {
            Application.Current.Dispatcher.Invoke(new Action(() => {
                dataMntPanel.lblARTCCProgress.Content = " Updating ARTCC Controllers ";
                dataMntPanel.gridARTCCProgressBar.Visibility = Visibility.Visible;
            }));
            ARTCCUpdateCount = DataMgr.UpdateARTCCFrequencies();
        }

        private void worker_UpdateARTCCWorkDone(object sender, RunWorkerCompletedEventArgs e) {
            Application.Current.Dispatcher.Invoke(new Action(() => {
                // Shows the count of updated controllers: 12 gives "12 ARTCC Controllers Updated",
                // 0 gives "No ARTCC Controllers Updated".
                dataMntPanel.lblARTCCProgress.Content = (ARTCCUpdateCount == 0 ? "No " : ARTCCUpdateCount.ToString()) + " ARTCC Controllers Updated ";
                dataMntPanel.ARTCCProgressBar.Background = Brushes.Blue;
                dataMntPanel.lblARTCCProgress.UpdateLayout();
            }));
            // Not awaited, so the completion handler returns at once while the clear-up waits.
            UpdateARTCCDone();
        }

        /// <summary>
        /// Clears the progress strip five seconds after an update finishes.
        /// </summary>
        private async void UpdateARTCCDone() {
            await Task.Delay(5000);
            Application.Current.Dispatcher.Invoke(new Action(() => {
                dataMntPanel.lblARTCCProgress.Content = "";
                dataMntPanel.ARTCCProgressBar.Background = Brushes.Transparent;
                dataMntPanel.gridARTCCProgressBar.Visibility = Visibility.Collapsed;
            }));
        }
        private bool CanUpdateARTCCCtlrs() {
            return true;
        }
        #endregion
        #region SQLite DB Conversion
        private VMCommand _StartDBConversion_ClickedCommand;
        public VMCommand StartDBConversion_ClickedCommand {
            get => _StartDBConversion_ClickedCommand; set {
                if (Equals(_StartDBConversion_ClickedCommand, value)) return;
                _StartDBConversion_ClickedCommand = value;
                RaisePropertyChanged("StartDBConversion_ClickedCommand");
            }
        }

        private VMCommand _SetDefaultDBFilePaths_ClickedCommand;
        public VMCommand SetDefaultDBFilePaths_ClickedCommand {
            get => _SetDefaultDBFilePaths_ClickedCommand; set {
                if (Equals(_SetDefaultDBFilePaths_ClickedCommand, value)) return;
                _SetDefaultDBFilePaths_ClickedCommand = value;
                RaisePropertyChanged("SetDefaultDBFilePaths_ClickedCommand");
            }
        }

        private VMCommand _CancelDBConversion_ClickedCommand;
        public VMCommand CancelDBConversion_ClickedCommand {
            get => _CancelDBConversion_ClickedCommand; set {
                if (Equals(_CancelDBConversion_ClickedCommand, value)) return;
                _CancelDBConversion_ClickedCommand = value;
                RaisePropertyChanged("CancelDBConversion_ClickedCommand");
            }
        }

        /// <summary>
        /// Each change is written to the data-maintenance settings at once, so the path carries
        /// over to later sessions; the target path below works the same way.
        /// </summary>
        public string SQLLocalDBFilePath {
            get => AppSettings.DataConversionSQLLocalDBFilePath; set {
                if (string.Equals(SQLLocalDBFilePath, value)) return;
                AppSettings.DataConversionSQLLocalDBFilePath = value;
                AppSettings.SaveDataMntSettings();
                RaisePropertyChanged("SQLLocalDBFilePath");
            }
        }
        public string SQLiteDBFilePath {
            get => AppSettings.DataConversionSQLLiteFilePath;
            set {
                if (string.Equals(SQLiteDBFilePath, value)) return;
                AppSettings.DataConversionSQLLiteFilePath = value;
                AppSettings.SaveDataMntSettings();
                RaisePropertyChanged("SQLiteDBFilePath");
            }
        }
        /// <summary>
        /// Points both paths at the Data folder beside the executable, with the .mdf source and .db
        /// target names the rest of the conversion expects.
        /// </summary>
        internal void SetDefaultDBFilePaths() {
            SQLLocalDBFilePath = Helper.ExecutablePath + @"\Data\" + "P2ADynamicData.mdf";
            SQLiteDBFilePath = Helper.ExecutablePath + @"\Data\" + "P2ADynamicData.db";
        }
        private bool CanSetDefaultDBFilePaths() {
            return true;
        }
        internal void StartDBConversion() {
            // Refuses to start while a cancelled run is still finishing; worker_ConvertDBDone
            // resets the flag when that run ends. A flag left by a cancel with no run active is
            // cleared here.
            if (dataConvesionCancelled && bwDataConversion != null && bwDataConversion.IsBusy) return;
            dataConvesionCancelled = false;
            Application.Current.Dispatcher.Invoke(new Action(() => {
                dataMntPanel.lblDBConversionProgress.Text = "Data Conversion Starting.";
                dataMntPanel.pbDBConversionProgress.Value = 0;
                dataMntPanel.pbDBConversionProgress.IsIndeterminate = true;
            }));
            // A new worker per run; its completion handler restores the controls and reloads data
            // when the run succeeded.
            bwDataConversion = new BackgroundWorker();
            bwDataConversion.DoWork += worker_ConvertDB;
            bwDataConversion.RunWorkerCompleted += worker_ConvertDBDone;
            bwDataConversion.RunWorkerAsync();
            // Shown right after the worker starts; worker_ConvertDBDone replaces it with the
            // outcome.
            Application.Current.Dispatcher.Invoke(new Action(() => {
                dataMntPanel.lblDBConversionProgress.Text = "Data Conversion Started.  Please wait until you see the message 'Data Conversion and Reload Complete'.";
            }));
        }

        private bool CanStartDBConversion() {
            return true;
        }
        /// <summary>
        /// Opens and closes a LocalDB connection with the file attached; a null name becomes empty,
        /// and errors are only written to the console.
        /// </summary>
        public void CloseLocalDB(string dbFileName) {
            var connectionStringBuilder = new SqlConnectionStringBuilder {
                DataSource = @"(LocalDB)\MSSQLLocalDB",
                AttachDBFilename = dbFileName ?? string.Empty,
                IntegratedSecurity = true
            };
            using (SqlConnection connection = new SqlConnection(connectionStringBuilder.ToString())) {
                try {
                    connection.Open();
                    connection.Close();
                }
                catch (Exception ex) {
                    Console.WriteLine("Error: " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Kills every process whose name contains sqlservr or sqlwriter in any case, logging each
        /// attempt; a failure to kill one is logged and the loop goes on.
        /// </summary>
        public void KillSQLProcesses() {
            Process[] processes = Process.GetProcesses();
            foreach (Process proc in processes) {
                if (proc.ProcessName.ToLower().Contains("sqlservr") || proc.ProcessName.ToLower().Contains("sqlwriter")) {
                    Log.Debug($"Process: {proc.ProcessName}, ID: {proc.Id}");
                    try {
                        proc.Kill();
                        Log.Debug($"Terminated process {proc.ProcessName} with ID {proc.Id}");
                    }
                    catch (Exception ex) {
                        Log.Debug($"Failed to terminate process {proc.ProcessName} with ID {proc.Id}. Error: {ex.Message}");
                    }
                }
            }
        }
        /// <summary>
        /// Sets the cancel flag, asks the conversion library to stop, and re-enables the conversion
        /// controls. The flag stays set until worker_ConvertDBDone reports the cancel and clears
        /// it.
        /// </summary>
        public void CancelDBConversion() {
            dataConvesionCancelled = true;
            DbAccess.SqlServerToSQLite.CancelConversion();
            // The null-conditional skips the control reset when no WPF application is running.
            Application.Current?.Dispatcher.Invoke(new Action(() => {
                dataMntPanel.pbDBConversionProgress.IsIndeterminate = false;
                dataMntPanel.pbDBConversionProgress.Value = 0;
                dataMntPanel.btnSetDefaultDBFilePaths.IsEnabled = true;
                dataMntPanel.btnStartDBConversion.IsEnabled = true;
                dataMntPanel.btnCancelDBConversion.IsEnabled = true;
                dataMntPanel.btnNavigraphUpdate.IsEnabled = true;
                dataMntPanel.gbSourceDBFile.IsEnabled = true;
                dataMntPanel.gbTargetDBFile.IsEnabled = true;
            }));
        }
        private bool CanCancelDBConversion() {
            return true;
        }
        BackgroundWorker bwDataConversion;
        /// <summary>
        /// Set when a cycle file is copied after a successful conversion.
        /// </summary>
        public bool AiracCycleUpdated = false;
        /// <summary>
        /// Trimmed target path handed to the conversion library.
        /// </summary>
        private string sqlitePath = "";
        /// <summary>
        /// Builds a LocalDB connection string that attaches the .mdf file, with multiple active
        /// result sets, a 90-second connect timeout and Windows authentication.
        /// </summary>
        private static string GetSqlServerConnectionString(string filePath) {
            // Create the connection string to attach the MDF file
            var connectionStringBuilder = new SqlConnectionStringBuilder {
                DataSource = @"(LocalDB)\MSSQLLocalDB",
                AttachDBFilename = filePath,
                MultipleActiveResultSets = true,
                ConnectTimeout = 90,
                IntegratedSecurity = true
            };
            return connectionStringBuilder.ToString();
        }
        private void worker_ConvertDB(object sender, DoWorkEventArgs e) {
            // Runs on a worker thread; UI elements are touched only through the dispatcher. Any
            // early return still ends in worker_ConvertDBDone, which reloads data only when the
            // conversion ran to the end.
            if (dataConvesionCancelled) return;
            // A missing source file ends the run without a result, so the completion handler
            // reports a failure and loads nothing.
            if (!File.Exists(SQLLocalDBFilePath)) {
                MessageBox.Show("The specified Source file does not exist.  Make sure that the Source SQL Server Database File points to a valid .mdf file.", "Source File Does not Exist", MessageBoxButton.OK);
                return;
            }

            // create the sqlite path from the path stored in the app settings file
            sqlitePath = SQLiteDBFilePath.Trim();
            if (File.Exists(SQLiteDBFilePath)) {
                // The backup sits beside the target with Bkup added to the name: P2ADynamicData.db
                // gets P2ADynamicDataBkup.db, replacing any older backup.
                string backupFileName = Path.GetDirectoryName(SQLiteDBFilePath) + "\\" + Path.GetFileNameWithoutExtension(SQLiteDBFilePath) + "Bkup.db";
                // If we found a file, create the backupFile
                if (File.Exists(backupFileName)) File.Delete(backupFileName);
                File.Copy(SQLiteDBFilePath, backupFileName);

                // Windows sometimes holds the file after a quick use, so we put a bit of a loop with a wait time
                // to handle the case where the file is still not available
                for (int i = 0; i < 10; i++) {
                    try {
                        File.Delete(SQLiteDBFilePath);
                    } catch (IOException) {
                        Log.Info("Unable to delete SQLiteDBFile, attempt: " + i);

                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }
                    // Leaves the loop after the first delete that throws nothing.
                    break;
                }
                // A target still present after the attempts stops the run before the conversion
                // starts.
                if (File.Exists(SQLiteDBFilePath)) {
                    Log.Error("Database Conversion Error: SQLiteDBFile File in use. Unable to delete");
                    // if the file is still there then we have to assume that another process is using it.
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        MessageBox.Show(dataMntPanel, "The target file is in use by another process.  You can try and delete the Target file using Windows Explorer to determine which process is using the file.", "Target File in Use Error", MessageBoxButton.OK);
                    }));
                    return;
                }
            }
            var constring = GetSqlServerConnectionString(SQLLocalDBFilePath);
            // A one-second timer estimates progress from the target file's growth while the
            // library converts.
            bwTimer = new System.Timers.Timer(1000);
            bwTimer.Elapsed += onBWTimerFired;
            bwTimer.Start();
            Application.Current.Dispatcher.Invoke(new Action(() => {
                // Cancel is disabled once the library call is about to start.
                dataMntPanel.btnCancelDBConversion.IsEnabled = false;
            }));
            // The flag is checked again so a cancel during setup ends the run here.
            if (dataConvesionCancelled) {
                return;
            }
            // Call the library to perform the actual Conversion
            DbAccess.SqlServerToSQLite.ConvertSqlServerToSQLiteDatabase(constring, sqlitePath);
            // The result is set only after the library returns, and worker_ConvertDBDone treats
            // anything else as a failed run.
            e.Result = true;
        }
        System.Timers.Timer bwTimer;
        public bool dataConvesionCancelled = false;
        /// <summary>
        /// Turns the target file's size into a percent and shows it, leaving the bar indeterminate
        /// until the value passes 1. At 100 or more it pins the bar at 100 and stops and disposes
        /// the timer.
        /// </summary>
        private void onBWTimerFired(object sender, ElapsedEventArgs e) {
            if (File.Exists(SQLiteDBFilePath)) {
                long pct = new FileInfo(SQLiteDBFilePath).Length;
                int pctDone = 0;
                if (pct > 0) {
                    // Integer division by 1,200,000: a 60,000,000-byte file gives 50, and anything
                    // under 2,400,000 bytes stays at most 1.
                    pctDone = (int)(pct / 1200000);
                }
                if (pctDone > 1) {
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        dataMntPanel.pbDBConversionProgress.IsIndeterminate = false;
                        dataMntPanel.pbDBConversionProgress.Value = pctDone;
                    }));
                }
                if (pctDone >= 100) {
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        dataMntPanel.pbDBConversionProgress.Value = 100;
                    }));
                    bwTimer.Stop();
                    bwTimer.Elapsed -= onBWTimerFired;
                    bwTimer.Enabled = false;
                    bwTimer.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs when the conversion worker ends for any reason. After a successful, uncancelled run
        /// it reloads all data and brings over the AIRAC cycle file; in every case it then reports
        /// the outcome and re-enables the controls.
        /// </summary>
        private void worker_ConvertDBDone(object sender, RunWorkerCompletedEventArgs e) {
            Application.Current.Dispatcher.Invoke(new Action(() => {
                dataMntPanel.btnCancelDBConversion.IsEnabled = false;
                dataMntPanel.pbDBConversionProgress.Value = 0;
                dataMntPanel.pbDBConversionProgress.IsIndeterminate = true;
                dataMntPanel.lblDBConversionProgress.Text = "New Data Loading.  Please wait until you see the message 'Data Conversion and Reload Complete'.";
            }));
            // A run counts as failed when it threw or did not set its result to true, which covers
            // every early return of worker_ConvertDB.
            bool conversionFailed = e.Error != null || !(e.Result is bool converted && converted);
            if (!dataConvesionCancelled && !conversionFailed) {
                // Clearing the initialized flag makes Init reload everything from the new
                // database.
                DataMgr.DataMgrInitialized = false;
                DataMgr.Init();
                // Cycle files are looked for beside the source .mdf and copied beside the target
                // .db.
                string bkupPath = Path.GetDirectoryName(SQLLocalDBFilePath) + "\\cycle.json";
                string infoPath = Path.GetDirectoryName(SQLLocalDBFilePath) + "\\cycle_info.txt";
                string origPath = Path.GetDirectoryName(SQLiteDBFilePath) + "\\P2AV3cycle.json";
                // A cycle json beside the source is copied over the target's cycle file, and the
                // main window title is updated with the cycle from Helper.
                if (File.Exists(bkupPath)) {
                    if (!Directory.Exists(Path.GetDirectoryName(origPath))) {
                        Directory.CreateDirectory(Path.GetDirectoryName(origPath));
                    }
                    File.Copy(bkupPath, origPath, true);
                    AiracCycleUpdated = true;
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        MainWindowVM.mnWindow.Title = "   Pilot2ATC® v." + DataMgr.P2AVersion + "     AIRAC version: " + Helper.GetAIRACCycle();
                    }));
                } else if (File.Exists(infoPath)) {
                    // With only a cycle_info.txt, the cycle is read from it, a small json is
                    // written beside the source and then copied to the target.
                    string cycle = Helper.ReadAIRACCycleFromCycleInfo(infoPath);
                    AiracCycleUpdated = true;
                    // There's no json file in the representation of the navigraph cycle so we need to create it right here.
                    string json = "{ \"cycle\":\"" + cycle + "\",\"revision\":\"1\",\"name\":\"Pilot2ATC\"}";
                    File.WriteAllText(bkupPath, json);
                    File.Copy(bkupPath, origPath, true);
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        MainWindowVM.mnWindow.Title = "   Pilot2ATC® v." + DataMgr.P2AVersion + "     AIRAC version: " + cycle;
                    }));
                }
            }

            Application.Current.Dispatcher.Invoke(new Action(() => {
                dataMntPanel.pbDBConversionProgress.Value = 100;
                dataMntPanel.pbDBConversionProgress.Value = 100;
                dataMntPanel.pbDBConversionProgress.Value = 100;
                dataMntPanel.pbDBConversionProgress.IsIndeterminate = false;
                // The cancel flag is cleared here, once the cancelled run has ended, which lets
                // StartDBConversion start a new one.
                if (dataConvesionCancelled) {
                    dataConvesionCancelled = false;
                    dataMntPanel.lblDBConversionProgress.Text = "Data Conversion cancelled by user.  You may need to restore the P2ADynamicData.db file using the backup file: P2ADynamicDataBkup.db";
                    Log.Info("Data Conversion cancelled by user.");
                } else if (conversionFailed) {
                    dataMntPanel.lblDBConversionProgress.Text = "Data Conversion failed.  No new data was loaded.";
                    Log.Error("Database Conversion Error: " + (e.Error != null ? e.Error.Message : "conversion did not complete."));
                } else {
                    dataMntPanel.lblDBConversionProgress.Text = "Data Conversion and Reload Complete.";
                }

                // Every conversion control is enabled again whatever the outcome.
                dataMntPanel.btnStartDBConversion.IsEnabled = true;
                dataMntPanel.btnSetDefaultDBFilePaths.IsEnabled = true;
                dataMntPanel.gbSourceDBFile.IsEnabled = true;
                dataMntPanel.gbTargetDBFile.IsEnabled = true;
                dataMntPanel.btnNavigraphUpdate.IsEnabled = true;
                dataMntPanel.btnCancelDBConversion.IsEnabled = true;
            }));
        }

        // Gets information on the current Universal Navigraph data package
        internal NavigraphDataPkg GetCurrentDataPkg() {
            // Returns the current data package with the matching format type and format, or an
            // empty package when no token or no packages come back.
            NavigraphUserAccessToken? Token = GetAccessToken();
            if (Token == null) return new NavigraphDataPkg();
            List<NavigraphDataPkg> DataPkgs = NavigraphDataPkgMgr.RetrieveCurrentDataPkgs(Token);
            if (DataPkgs != null && DataPkgs.Count > 0) {
                // List.Find returns null when no package matches, so callers can get null as well
                // as an empty package.
                return DataPkgs.Find(p => p.format_type == "fmsdata_api_package" && p.format == "pilot2atc_api_v1");
            }
            return new NavigraphDataPkg();
        }

        // Gets information on the current DFD Navigraph data package
        internal NavigraphDataPkg GetCurrentDFDPkg() {
            // Like GetCurrentDataPkg but matches on format type only; the token is passed on even
            // when GetAccessToken returned null.
            List<NavigraphDataPkg> DataPkgs = NavigraphDataPkgMgr.RetrieveCurrentDFDPkg(GetAccessToken());
            if (DataPkgs != null && DataPkgs.Count > 0) {
                return DataPkgs.Find(p => p.format_type == "fmsdata_api_package");
            }
            return new NavigraphDataPkg();
        }
        // Gets the user's access token
        internal NavigraphUserAccessToken GetAccessToken() {
            // Returns null for a missing or expired token. When the token carries a device
            // verification link, the browser is opened there and a fresh access token is
            // requested; otherwise the token is returned as it is.
            NavigraphUserAccessToken Token = NavigraphAuth.GetUserToken();
            if (Token == null || Token.error == "expired_token") {
                return null;
            }
            if (Token.DeviceAccessToken != null && !string.IsNullOrEmpty(Token.DeviceAccessToken.verification_uri_complete)) {
                // Checks if the user has been authenticated as a Navigraph user
                OpenBrowser(Token.DeviceAccessToken.verification_uri_complete);
                NavigraphUserAccessToken? Token2 = NavigraphAuth.GetUserAccessToken();
                if (Token2 == null) {
                    // Sets a panel label directly, so this method is meant to be called on the UI
                    // thread.
                    dataMntPanel.lblDBConversionProgress.Text = "Unable to Authenticate user as Navigraph Subscriber.  Check your Navigraph credentials and try again.";
                    return null;
                }
                return Token2;
            }
            return Token;
        }

        // Gets the users current Navigraph Access Token
        internal string GetAccessTokenStr() {
            // Opens the browser at the device verification link and returns the access token
            // string, or null when there is no link or no token.
            NavigraphUserAccessToken? Token = NavigraphAuth.GetUserAccessToken();
            if (Token == null || Token.DeviceAccessToken == null || string.IsNullOrEmpty(Token.DeviceAccessToken.verification_uri_complete)) {
                return null;
            }
            OpenBrowser(Token.DeviceAccessToken.verification_uri_complete);
            string? accessToken = Token.access_token;
            if (!string.IsNullOrEmpty(accessToken)) {
                return accessToken;
            }
            dataMntPanel.lblDBConversionProgress.Text = "Unable to Authenticate user as Navigraph Subscriber.  Check your Navigraph credentials and try again.";
            return null;
        }

        // Takes the URL from the Auth call and starts up the users browser so they can login and activate it
        internal void OpenBrowser(string url) {
            // Any failure to start the browser is logged and otherwise ignored.
            try {
                ProcessStartInfo startInfo = new() {
                    FileName = url,
                    UseShellExecute = true// This is important to ensure the default browser is used
                };
                Process.Start(startInfo);
            } catch (Exception e) {
                Log.Error("Error opening browser: " + e.Message);
            }
        }
        #endregion

        /// <summary>
        /// NLog logger named after this class, used by the import, conversion and process handling
        /// above.
        /// </summary>
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
    }
}
