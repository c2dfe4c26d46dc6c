/*
 * Drives the map's layer toggles for the main window view model. Each button handler advances or
 * flips a mode value, queries DataMgr for airports, VORs, NDBs, nav fixes or airway segments
 * around the current map centre, and passes the result to mainMap to draw on that layer's own
 * overlay. Every range query shares one rule: the smaller of the view's height and width in
 * degrees, times 60, taken about the centre stored in the shared DisplayCtrPos. Tooltip and
 * checked properties are set after each step, so the UI shows what the next click will do. Weather
 * radar and satellite overlays are built lazily on first use. The map-mode methods switch the tile
 * provider, save it to AppSettings, clear the other mode flags, then redraw the flight plan and
 * approach.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using WelmeDor.Map;
using WelmeDor.Map.TileOverlay;
using WelmeDor.Panels;
using WelmeDor.Panels.FltPlanPanels;
using P2ADataLinq;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using DataMgr = P2ADataLinq.Data.DataMgr;
using WelmeDor.Utilities;

namespace WelmeDor.ViewModel
{
    public partial class MainWindowVM : VMBase
    {
        /// <summary>
        /// Check state of the airports button. ShowAirports sets it to true in every mode except
        /// None, and a change notification is raised only when the value actually changes.
        /// </summary>
        public bool ShowAirportsIsChecked
        {
            get => abj;
            set
            {
                if (abj == value) return;
                abj = value;
                RaisePropertyChanged("ShowAirportsIsChecked");
            }
        }
        private bool abj;
        /// <summary>
        /// Holds the text for the next state, not the current one. The ordinal comparison skips the
        /// notification when the same text is assigned again.
        /// </summary>
        public string ShowAirportsToolTip
        {
            get => _AptDisplayToolTip;
            set
            {
                if (string.Equals(_AptDisplayToolTip, value, StringComparison.Ordinal))
                    return;
                _AptDisplayToolTip = value;
                RaisePropertyChanged("ShowAirportsToolTip");
            }
        }
        /// <summary>
        /// When true, the next ShowAirports call resets the cycle to None instead of advancing it.
        /// ShowAirports clears the flag once it has been used.
        /// </summary>
        public bool btnAptsRightClicked
        {
            get => abl;
            set
            {
                if (abl == value) return;
                abl = value;
                RaisePropertyChanged("btnAptsRightClicked");
            }
        }
        private bool abl;
        /// <summary>
        /// Advances the airport filter one step per call and draws only airports not already on the
        /// map. The cycle follows AptDisplayType's numeric order and wraps to None after
        /// SoftAirports. It jumps straight to None when the right-click flag is set.
        /// </summary>
        internal void ShowAirports()
        {
            // Raising the zoom first shrinks ViewArea, so the range below is computed from the
            // zoomed-in view.
            if (mainMap.Zoom < 6)
                mainMap.Zoom = 6;
            // Degrees times 60 gives arc minutes, and the cast truncates. For example, a view 2.5°
            // tall and 4° wide gives Min 2.5, so 150.
            AptDisplayRange = (int)(Math.Min(mainMap.ViewArea.HeightLat, mainMap.ViewArea.WidthLng) * 60);
            // Get filtered valid list
            List<Airport> Airports = null;

            DisplayCtrPos = new GeoPoint(mainMap.Position.Lat, mainMap.Position.Lng);  // This is where the center of the viewarea is on the map
            // The increment comes before the wrap check. From SoftAirports it goes one past the
            // last filter, and the test below catches that.
            DisplayedAirportType++;
            if (DisplayedAirportType > AptDisplayType.SoftAirports || btnAptsRightClicked)
            {
                // Wrapping clears the map's airport markers here, and the None case below also
                // clears the overlay.
                DisplayedAirportType = AptDisplayType.None;
                mainMap.ClearDisplayedAirports();
                btnAptsRightClicked = false;
            }
            // Set true before the switch; only the None case turns it back off.
            ShowAirportsIsChecked = true;
            switch (DisplayedAirportType)
            {
                case AptDisplayType.None:
                    ShowAirportsIsChecked = false;
                    ShowAirportsToolTip = "Show Airports with ILS Approaches";
                    overlayApt.ClearOverlay();
                    break;
                case AptDisplayType.ILSAirports:
                    // Every query passes the same centre, range and non-AIRAC setting; only the
                    // filter differs. The tooltip set alongside names the filter one click ahead.
                    Airports = DataMgr.GetILSAirportsInRange(DisplayCtrPos, AptDisplayRange, AppSettings.DisplayNonAIRACAirports);
                    ShowAirportsToolTip = "Show Airports with Control Towers";
                    break;
                case AptDisplayType.ControlledAirports:
                    Airports = DataMgr.GetControlledAirportsInRange(DisplayCtrPos, AptDisplayRange, AppSettings.DisplayNonAIRACAirports);
                    ShowAirportsToolTip = "Show Airports with Hard Surface Runways";
                    break;
                case AptDisplayType.HardAirports:
                    Airports = DataMgr.GetHardSurfaceAirportsInRange(DisplayCtrPos, AptDisplayRange, AppSettings.DisplayNonAIRACAirports);
                    ShowAirportsToolTip = "Show All Airports";
                    break;
                case AptDisplayType.SoftAirports:
                    Airports = DataMgr.GetSoftSurfaceAirportsInRange(DisplayCtrPos, AptDisplayRange, AppSettings.DisplayNonAIRACAirports);
                    ShowAirportsToolTip = "Hide Airports";
                    break;
            }
            // Airports is null after the None case, or if a query returned null. Both tracking
            // lists are emptied so the next cycle starts from nothing, and no drawing happens.
            if (Airports == null)
            {
                DisplayedAirports.Clear();             
                NewDisplayedAirports.Clear();
                overlayApt.ClearOverlay();
                return;
            }
            // Except drops airports already drawn by an earlier step of the cycle, using Airport's
            // equality, and also removes repeats within the new list. For example, moving from ILS
            // to controlled airports, an ILS airport with a tower is in both lists and is not
            // drawn twice. Only the new ones go to DisplayAirports, while DisplayedAirports
            // accumulates the whole set.
            NewDisplayedAirports = Airports.Except(DisplayedAirports).ToList();
            DisplayedAirports.AddRange(NewDisplayedAirports);
            mainMap.Refresh();
            mainMap.DisplayAirports(NewDisplayedAirports, DisplayedAirportType, overlayApt);
        }
        public string ShowVORsToolTip
        {
            get => _VORDisplayToolTip;
            set
            {
                if (string.Equals(_VORDisplayToolTip, value, StringComparison.Ordinal))
                    return;
                _VORDisplayToolTip = value;
                RaisePropertyChanged("ShowVORsToolTip");
            }
        }
        /// <summary>
        /// Cycles VORDisplayMode through 0, 1 and 2. Modes 1 and 2 both query VORs in range and
        /// redraw them, passing the mode to DisplayVORs; mode 0 hides them. HideVORs enters with -1
        /// so that the increment lands on 0.
        /// </summary>
        private void ShowVORs()
        {
            VORDisplayMode++;
            // From 2 the increment gives 3, which wraps to 0.
            if (VORDisplayMode > 2)
                VORDisplayMode = 0;
            if (VORDisplayMode > 0)
            {
                // First, ensure minimum zoom level (overlays are buggy otherwise)
                DisplayCtrPos = new GeoPoint(mainMap.Position.Lat, mainMap.Position.Lng);
                if (mainMap.Zoom < 6)
                    mainMap.Zoom = 6;
                // Computed after the zoom clamp, as in ShowAirports. For example, a 1.8° by 3°
                // view gives 108.
                VORDisplayRange = (int)(Math.Min(mainMap.ViewArea.HeightLat, mainMap.ViewArea.WidthLng) * 60);
                DisplayedVORs = DataMgr.GetVORsInRange(DisplayCtrPos, VORDisplayRange);
                // The overlay is cleared each time because both visible modes redraw the full list
                // rather than adding to it.
                overlayVOR.ClearOverlay();
                mainMap.DisplayVORs(DisplayedVORs, VORDisplayMode, overlayVOR);
                if (VORDisplayMode == 2)
                {
                    ShowVORsToolTip = "Hide VORs";
                    IsShowVORsChecked = true;
                }
                else
                {
                    // In mode 1 the tooltip announces what mode 2 adds.
                    ShowVORsToolTip = "Show Compass Rose";
                    IsShowVORsChecked = true;
                }
            }
            else
            {
                overlayVOR.ClearOverlay();
                DisplayedVORs.Clear();
                ShowVORsToolTip = "Show VORs";
                IsShowVORsChecked = false;
                // If the waypoint info panel exists and has a nonzero width, it is flown out along
                // with the hidden layer.
                if (wptInfoPanel != null && wptInfoPanel.Width > 0)
                    wptInfoPanelFlyIn.FlyOut();
            }
        }
        /// <summary>
        /// Holds the command for the VORs button right-click. Assigning an equal instance raises no
        /// notification.
        /// </summary>
        public VMCommand VORsBtnRightClickedCommand  
        {
            get => _VORsBtnRightClickedCommand;
            set
            {
                if (Equals(_VORsBtnRightClickedCommand, value))
                    return;
                _VORsBtnRightClickedCommand = value;
                RaisePropertyChanged("VORsBtnRightClickedCommand");
            }
        }
        /// <summary>
        /// Setting -1 makes ShowVORs' increment yield 0, so it takes the hide branch whatever the
        /// current mode is.
        /// </summary>
        private void HideVORs()
        {
            VORDisplayMode = -1;
            ShowVORs();
        }
        /// <summary>
        /// Hiding is allowed whenever the map display accepts clicks; the check is passed through
        /// unchanged.
        /// </summary>
        private bool CanHideVORs()
        {
            return CanMapDisplayBeClicked();
        }
         
        public string ShowNDBsToolTip
        {
            get => abo;
            set
            {
                if (string.Equals(abo, value, StringComparison.Ordinal))
                    return;
                abo = value;
                RaisePropertyChanged("ShowNDBsToolTip");
            }
        }
        private string abo;
        /// <summary>
        /// Toggles NDBs using the list itself as the state: a non-empty list means shown. If the
        /// query finds no NDBs in range, the list stays empty while the button is checked, so the
        /// next call queries again rather than hiding.
        /// </summary>
        private void ShowNDBs()
        {
            if (DisplayedNDBs.Count == 0)
            {
                DisplayCtrPos = new GeoPoint(mainMap.Position.Lat, mainMap.Position.Lng);
                // Unlike airports and VORs, no minimum zoom is applied, so a wide view gives a
                // large range. For example, a 10° view gives 600.
                NDBDisplayRange = (int)(Math.Min(mainMap.ViewArea.HeightLat, mainMap.ViewArea.WidthLng) * 60);
                DisplayedNDBs = DataMgr.GetNDBsInRange(DisplayCtrPos, NDBDisplayRange);
                overlayNDB.ClearOverlay();
                mainMap.DisplayNDBs(DisplayedNDBs, overlayNDB);
                IsShowNDBsChecked = true;
                ShowNDBsToolTip = "Hide NDBs";
            }
            else
            {
                DisplayedNDBs.Clear();
                overlayNDB.ClearOverlay();
                if (wptInfoPanel != null && wptInfoPanel.Width > 0)
                    wptInfoPanelFlyIn.FlyOut();
                IsShowNDBsChecked = false;
                ShowNDBsToolTip = "Show NDBs";
            }
        }
        public string ShowNavFixesToolTip
        {
            get => abp;
            set
            {
                if (string.Equals(abp, value, StringComparison.Ordinal))
                    return;
                abp = value;
                RaisePropertyChanged("ShowNavFixesToolTip");
            }
        }
        private string abp;
        /// <summary>
        /// Toggles navigation fixes, using the list as the state as ShowNDBs does. Below zoom 6 it
        /// only clears the overlay.
        /// </summary>
        private void ShowNavFixes()
        {
            // This early return leaves DisplayedNavFixes and the check state as they were. If the
            // list is still filled, the next call at zoom 6 or more hides the fixes.
            if (mainMap.Zoom < 6)
            {
                // Clear overlay
                overlayNavFix.ClearOverlay();
                return;
            }
            if (DisplayedNavFixes.Count == 0)
            {
                DisplayCtrPos = new GeoPoint(mainMap.Position.Lat, mainMap.Position.Lng);
                NavFixDisplayRange = (int)(Math.Min(mainMap.ViewArea.HeightLat, mainMap.ViewArea.WidthLng) * 60);
                overlayNavFix.ClearOverlay();
                // On the high enroute chart, only fixes on a high or combined airway segment are
                // kept; a fix with no segments fails Any and is dropped. Both chart-filtered cases
                // pass false as the third argument, and only the unfiltered case passes true.
                if (mainMap.MapProvider is FAAIFREnrouteHiGMapProvider)
                {
                    var allFixes = DataMgr.GetNavFixesInRange(DisplayCtrPos, NavFixDisplayRange);
                    DisplayedNavFixes = allFixes
                        .Where(f => f.AirwaySegments.Any(
                            s => s.Type == AirwayType.High || s.Type == AirwayType.Both)).ToList();                                        
                    mainMap.DisplayNavFixes(DisplayedNavFixes, overlayNavFix, false);
                }
                else if (mainMap.MapProvider is LowIFREnrouteMapProvider)
                {
                    // Need to filter airways by airway type
                    var allFixes = DataMgr.GetNavFixesInRange(DisplayCtrPos, NavFixDisplayRange);                   
                    // Same filter as above, keyed to low and combined segments.
                    DisplayedNavFixes = allFixes
                        .Where(f => f.AirwaySegments.Any(
                            s => s.Type == AirwayType.Low || s.Type == AirwayType.Both)).ToList();
                    mainMap.DisplayNavFixes(DisplayedNavFixes, overlayNavFix, false);
                }
                else
                {
                    // Any other provider shows every fix in range.
                    DisplayedNavFixes = DataMgr.GetNavFixesInRange(DisplayCtrPos, NavFixDisplayRange);
                    mainMap.DisplayNavFixes(DisplayedNavFixes, overlayNavFix, true);
                }
                IsShowNavFixesChecked = true;
                ShowNavFixesToolTip = "Hide Nav Fixes";
            }
            else
            {
                DisplayedNavFixes.Clear();
                overlayNavFix.ClearOverlay();
                if (wptInfoPanel != null && wptInfoPanel.Width > 0)
                    wptInfoPanelFlyIn.FlyOut();
                IsShowNavFixesChecked = false;
                ShowNavFixesToolTip = "Show Nav Fixes";
            }
        }
        /// <summary>
        /// Airborne traffic check state. ShowAirborneTraffic reads it and copies it to the traffic
        /// manager.
        /// </summary>
        public bool ShowAirborneTrafficIsChecked
        {
            get => abq;
            set
            {
                if (abq == value) return;
                abq = value;
                RaisePropertyChanged("ShowAirborneTrafficIsChecked");
            }
        }
        private bool abq;
        /// <summary>
        /// Ground traffic check state, used the same way by ShowGroundTraffic.
        /// </summary>
        public bool ShowGroundTrafficIsChecked
        {
            get => abr;
            set
            {
                if (abr == value) return;
                abr = value;
                RaisePropertyChanged("ShowGroundTrafficIsChecked");
            }
        }
        private bool abr;
        /// <summary>
        /// Passes the airborne checkbox state to the traffic manager and, when the box is off,
        /// clears the airborne traffic.
        /// </summary>
        private void ShowAirborneTraffic()
        {
            DataMgr.AITrafficMgr.AirborneTrafficVisible = ShowAirborneTrafficIsChecked;
            // When on, the list is built and handed to the UI thread through Dispatcher.Invoke,
            // which blocks the calling thread until AddAirTraffic has run.
            if (ShowAirborneTrafficIsChecked)
            {
                List<AIAcft> AirTrfc;
                // For the XP simulator, the airborne list is built from the full AITraffic list by
                // OnGround, skipping null entries. Otherwise the manager's AirborneTraffic list is
                // used as is.
                if (P2ASIM.SIMVersion == "XP")
                    AirTrfc = DataMgr.AITrafficMgr.AITraffic.Where(t => t != null && !t.OnGround).ToList();
                else
                    AirTrfc = DataMgr.AITrafficMgr.AirborneTraffic;
                // Have to invoke this on UI thread if called from periodic event triggered on a bkrgnd thread
                Application.Current.Dispatcher.Invoke(() => AddAirTraffic(AirTrfc));
            }
            else
            {
                ClearAirTraffic();
            }
        }
        /// <summary>
        /// Mirror of ShowAirborneTraffic for aircraft on the ground. Here the clear path is also
        /// run on the UI thread through Dispatcher.Invoke.
        /// </summary>
        private void ShowGroundTraffic()
        {
            DataMgr.AITrafficMgr.GroundTrafficVisible = ShowGroundTrafficIsChecked;
            if (ShowGroundTrafficIsChecked)
            {
                List<AIAcft> GndTrfc;
                if (P2ASIM.SIMVersion == "XP")
                    GndTrfc = DataMgr.AITrafficMgr.AITraffic.Where(t => t != null && t.OnGround).ToList();
                else
                    GndTrfc = DataMgr.AITrafficMgr.GroundTraffic;
                // Have to invoke this on UI thread if called from periodic event triggered on a bkrgnd thread
                Application.Current.Dispatcher.Invoke(() => AddGndTraffic(GndTrfc));
            }
            else
                Application.Current.Dispatcher.Invoke(() => ClearGndTraffic());
        }
        // WxTiles
        private void InitWxOverlays()
        {
            // Both matrices are created together, one for radar and one for satellite, so a null
            // check on either one creates both.
            wxOverlays = new WxOverlayMatrix(mainMap, "WxOverlay", WxDisplaySource.Nexrad);
            wxSatOverlays = new WxOverlayMatrix(mainMap, "WxSatOverlay", WxDisplaySource.Satellite);
        }
        private void MapPanelShowWxRadar_Clicked()
        {
            ShowWxRadarClicked();
        }
        /// <summary>
        /// Current radar mode. ShowWxRadarClicked advances it and ShowWxRadar acts on it.
        /// </summary>
        public WxDisplayType wxDisplayType
        {
            get => abs;
            set
            {
                if (abs == value) return;
                abs = value;
                RaisePropertyChanged("wxDisplayType");
            }
        }
        private WxDisplayType abs;
        /// <summary>
        /// Advances the radar mode through None, Static and Dynamic in enum order, wrapping back to
        /// None after Dynamic, then applies it.
        /// </summary>
        internal void ShowWxRadarClicked()
        {
            if (wxOverlays == null)
                InitWxOverlays();
            if (wxOverlays != null)
            {
                wxDisplayType++;
                if (wxDisplayType > WxDisplayType.Dynamic)
                    wxDisplayType = WxDisplayType.None;
                ShowWxRadar();
            }
        }
        /// <summary>
        /// Applies the current wxDisplayType without advancing it, so it can be called again to
        /// re-show the overlay in its existing mode.
        /// </summary>
        internal void ShowWxRadar()
        {
            if (wxOverlays == null)
                InitWxOverlays();
            if (wxOverlays != null)
            {
                // Static and Dynamic differ only in IsWxInMotion, which is set before Show.
                switch (wxDisplayType)
                {
                    case WxDisplayType.None:
                        wxOverlays.Hide();
                        break;
                    case WxDisplayType.Static:
                        wxOverlays.IsWxInMotion = false;
                        wxOverlays.Show();
                        break;
                    case WxDisplayType.Dynamic:
                        wxOverlays.IsWxInMotion = true;
                        wxOverlays.Show();
                        break;
                }
                // The checked flag is updated only when the map panel exists.
                if (mapPanel != null)
                {
                    if (wxDisplayType == WxDisplayType.None)
                        IsShowWxRadarChecked = false;
                    else
                        IsShowWxRadarChecked = true;
                }
                // The map is refreshed after the overlay is shown or hidden.
                mainMap.Refresh();
            }
        }
        /// <summary>
        /// Used as a can-execute check. Because it creates the overlays if needed, the first check
        /// also makes them available.
        /// </summary>
        private bool CanShowWxRadar()
        {
            if (wxOverlays == null)
                InitWxOverlays();
            return wxOverlays != null;
        }
        private void MapPanelShowWxSat_Clicked()
        {
            ShowWxSatellite();
        }
        /// <summary>
        /// Current satellite mode, advanced and applied by ShowWxSatellite.
        /// </summary>
        public WxDisplayType wxSatDisplayType
        {
            get => abt;
            set
            {
                if (abt == value) return;
                abt = value;
                RaisePropertyChanged("wxSatDisplayType");
            }
        }
        private WxDisplayType abt;
        /// <summary>
        /// Unlike the radar, advancing and applying happen in this one method, so each call moves
        /// the satellite overlay to its next mode.
        /// </summary>
        internal void ShowWxSatellite()
        {
            if (wxSatOverlays == null)
                InitWxOverlays();

            if (wxSatOverlays != null)
            {
                wxSatDisplayType++;
                if (wxSatDisplayType > WxDisplayType.Dynamic)
                    wxSatDisplayType = WxDisplayType.None;
                switch (wxSatDisplayType)
                {
                    case WxDisplayType.None:
                        wxSatOverlays.Hide();
                        break;
                    case WxDisplayType.Static:
                        wxSatOverlays.IsWxInMotion = false;
                        wxSatOverlays.Show();
                        break;
                    case WxDisplayType.Dynamic:
                        wxSatOverlays.IsWxInMotion = true;
                        wxSatOverlays.Show();
                        break;
                }
                if (mapPanel != null)
                {
                    if (wxSatDisplayType == WxDisplayType.None)
                        IsShowWxSatChecked = false;
                    else
                        IsShowWxSatChecked = true;
                }
            }
        }
        private bool CanShowWxSatellite()
        {
            if (wxSatOverlays == null)
                InitWxOverlays();
            return wxSatOverlays != null;
        }
        /// <summary>
        /// Chooses between two satellite providers: SatMapProv 0 means none chosen yet, and 1 and 2
        /// select the providers in the switch. If a satellite map is already showing, a repeat call
        /// alternates between 1 and 2; otherwise the saved satellite provider is used again.
        /// </summary>
        private void MapModeSatellite()
        {
            if (AppSettings.MapProvider.Contains("Satellite"))
            {
                // On the first call while a satellite map is showing, the index is seeded from the
                // saved provider name instead of toggling.
                if (SatMapProv == 0)
                {
                    if (AppSettings.SatMapProvider.StartsWith("Google"))
                        SatMapProv = 1;
                    else
                        SatMapProv = 2;
                }
                else
                {
                    // For example, SatMapProv 2 becomes 3 and wraps to 1.
                    SatMapProv++;
                    if (SatMapProv > 2)
                        SatMapProv = 1;
                }
            }
            else if (AppSettings.SatMapProvider.StartsWith("Google"))
                SatMapProv = 1;
            else
                SatMapProv = 2;
            // Both settings are written, so the choice is kept both as the current map and as the
            // preferred satellite map.
            switch (SatMapProv)
            {
                case 1:
                    AppSettings.MapProvider = "GoogleSatelliteMap";
                    AppSettings.SatMapProvider = "GoogleSatelliteMap";
                    SetMapProvider("GoogleSatelliteMap");
                    break;
                case 2:
                    AppSettings.MapProvider = "BingSatelliteMap";
                    AppSettings.SatMapProvider = "BingSatelliteMap";
                    SetMapProvider("BingSatelliteMap");
                    break;
            }
            // MapProviderSelected is raised by name so that bindings read it again after
            // SetMapProvider.
            RaisePropertyChanged("MapProviderSelected");
            MapModeStreetIsChecked = false;
            MapModeTopoIsChecked = false;
            MapModeReliefIsChecked = false;
            MapModeSectionalIsChecked = false;
            MapModeReliefIsChecked = false;
            MapModeLoEnrouteIsChecked = false;
            MapModeHiEnrouteIsChecked = false;
            // After the provider changes, the flight plan is redrawn and the approach is shown
            // again. Every map-mode method passes false here in the same way.
            mnWindow.fltPlanPanel.fltPlanVM.DisplayMap(false);
            DisplayApproach();
        }
        private void MapModeSectional()
        {
            AppSettings.MapProvider = "P2ASectionalMap";
            SetMapProvider("P2ASectionalMap");
            RaisePropertyChanged("MapProviderSelected");
            MapModeStreetIsChecked = false;
            MapModeTopoIsChecked = false;
            MapModeReliefIsChecked = false;
            MapModeSatelliteIsChecked = false;
            MapModeLoEnrouteIsChecked = false;
            MapModeHiEnrouteIsChecked = false;
            mnWindow.fltPlanPanel.fltPlanVM.DisplayMap(false);
            DisplayApproach();
        }
        /// <summary>
        /// Acts only when MapModeHiEnrouteIsChecked is already true; when it is false, the provider
        /// and the other flags stay unchanged.
        /// </summary>
        private void MapModeHiEnroute()
        {
            if (MapModeHiEnrouteIsChecked)
            {
                AppSettings.MapProvider = "HighIFREnrouteMapProvider";
                SetMapProvider("HighIFREnrouteMapProvider");
                RaisePropertyChanged("MapProviderSelected");
                MapModeStreetIsChecked = false;
                MapModeTopoIsChecked = false;
                MapModeReliefIsChecked = false;
                MapModeSatelliteIsChecked = false;
                MapModeSectionalIsChecked = false;
                MapModeLoEnrouteIsChecked = false;
                mnWindow.fltPlanPanel.fltPlanVM.DisplayMap(false);
                DisplayApproach();
            }
        }
        /// <summary>
        /// Low enroute counterpart; it also does nothing unless its own flag is set.
        /// </summary>
        private void MapModeLoEnroute()
        {
            if (MapModeLoEnrouteIsChecked)
            {
                AppSettings.MapProvider = "LowIFREnrouteMapProvider";
                SetMapProvider("LowIFREnrouteMapProvider");
                RaisePropertyChanged("MapProviderSelected");
                MapModeStreetIsChecked = false;
                MapModeTopoIsChecked = false;
                MapModeReliefIsChecked = false;
                MapModeSatelliteIsChecked = false;
                MapModeSectionalIsChecked = false;
                MapModeHiEnrouteIsChecked = false;
                mnWindow.fltPlanPanel.fltPlanVM.DisplayMap(false);
                DisplayApproach();
            }
        }
        private void MapModeStreet()
        {
            AppSettings.MapProvider = "OpenStreetMap";
            SetMapProvider("OpenStreetMap");
            RaisePropertyChanged("MapProviderSelected");
            MapModeSatelliteIsChecked = false;
            MapModeTopoIsChecked = false;
            MapModeReliefIsChecked = false;
            MapModeSectionalIsChecked = false;
            MapModeLoEnrouteIsChecked = false;
            MapModeHiEnrouteIsChecked = false;
            mnWindow.fltPlanPanel.fltPlanVM.DisplayMap(false);
            DisplayApproach();
        }
        /// <summary>
        /// Uses the same alternation as MapModeSatellite, but over the topo and relief providers.
        /// TopoMapProviderNdx 0 means not yet chosen, and a current map name containing Topo or
        /// Relief counts as already being in this mode.
        /// </summary>
        private void MapModeTopo()
        {
            if (AppSettings.MapProvider.Contains("Topo") || AppSettings.MapProvider.Contains("Relief"))
            {
                if (TopoMapProviderNdx == 0)
                {
                    if (AppSettings.TopoMapProvider.Contains("Topo"))
                        TopoMapProviderNdx = 1;
                    else
                        TopoMapProviderNdx = 2;
                }
                else
                {
                    TopoMapProviderNdx++;
                    if (TopoMapProviderNdx > 2)
                        TopoMapProviderNdx = 1;
                }
            }
            else if (AppSettings.TopoMapProvider.Contains("Topo"))
                TopoMapProviderNdx = 1;
            else
                TopoMapProviderNdx = 2;
            // Both cases set MapModeTopoIsChecked, so the topo button stays checked whichever of
            // the two providers is active.
            switch (TopoMapProviderNdx)
            {
                case 1:
                    AppSettings.MapProvider = "OpenTopoMap";
                    AppSettings.TopoMapProvider = "OpenTopoMap";
                    SetMapProvider("OpenTopoMap");
                    MapModeTopoIsChecked = true;
                    MapModeStreetIsChecked = false;
                    MapModeSatelliteIsChecked = false;
                    MapModeSectionalIsChecked = false;
                    MapModeLoEnrouteIsChecked = false;
                    MapModeHiEnrouteIsChecked = false;
                    break;
                case 2:
                    AppSettings.MapProvider = "ReliefMap";
                    AppSettings.TopoMapProvider = "ReliefMap";
                    SetMapProvider("ReliefMap");
                    MapModeStreetIsChecked = false;
                    MapModeTopoIsChecked = true;
                    MapModeSatelliteIsChecked = false;
                    MapModeSectionalIsChecked = false;
                    MapModeLoEnrouteIsChecked = false;
                    MapModeHiEnrouteIsChecked = false;
                    break;
            }
            mnWindow.fltPlanPanel.fltPlanVM.DisplayMap(false);
            DisplayApproach();
        }
        /// <summary>
        /// Selects the relief provider directly, without touching TopoMapProvider or
        /// TopoMapProviderNdx.
        /// </summary>
        private void MapModeRelief()
        {
            AppSettings.MapProvider = "ReliefMap";
            SetMapProvider("ReliefMap");
            RaisePropertyChanged("MapProviderSelected");
            MapModeReliefIsChecked = true;
            MapModeStreetIsChecked = false;
            MapModeTopoIsChecked = false;
            MapModeSatelliteIsChecked = false;
            MapModeSectionalIsChecked = false;
            MapModeLoEnrouteIsChecked = false;
            MapModeHiEnrouteIsChecked = false;
            mnWindow.fltPlanPanel.fltPlanVM.DisplayMap(false);
            DisplayApproach();
        }
        /// <summary>
        /// Map panel handler; centring is passed on to CenterOnRoute.
        /// </summary>
        private void OnMapPanelCenterOnRouteClicked(object sender, RoutedEventArgs e)
        {
            CenterOnRoute();
        }
        private void OnMapPanelTrackUpClicked(object sender, RoutedEventArgs e)
        {
        }
        private void OnMapPanelCenterOnAcftClicked(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Tooltip for the low airways button, toggled by ShowLoAirways between the show and hide
        /// text.
        /// </summary>
        public string ShowLoAirwaysToolTip
        {
            get => abu;
            set
            {
                if (string.Equals(abu, value, StringComparison.Ordinal))
                    return;
                abu = value;
                RaisePropertyChanged("ShowLoAirwaysToolTip");
            }
        }
        private string abu;
        /// <summary>
        /// Redraws low airways when IsShowLoAirwaysChecked is set; otherwise it empties the shared
        /// airway tracking lists. The overlay is cleared first in both cases.
        /// </summary>
        private void ShowLoAirways()
        {
            overlayLoAirways.ClearOverlay();
            if (IsShowLoAirwaysChecked)
            {
                if (mainMap.Zoom < 8)
                    mainMap.Zoom = 8;
                DisplayCtrPos = new GeoPoint(mainMap.Position.Lat, mainMap.Position.Lng);
                // The 1.25 factor widens the range beyond the view. For example, a 1° by 1.6° view
                // gives 60 × 1.25 = 75.
                AirwayDisplayRange = (int)(Math.Min(mainMap.ViewArea.HeightLat, mainMap.ViewArea.WidthLng) * 60 * 1.25);
                if (mainMap.Zoom > 7)
                {
                    // Low and high airways share DisplayedAirwaySegments and
                    // DisplayedNavFixIdentifiers. Turning low airways on therefore switches high
                    // airways off and empties those lists before the low segments are drawn.
                    if (IsShowHiAirwaysChecked)
                    {
                        IsShowHiAirwaysChecked = false;
                        DisplayedAirwaySegments.Clear();
                        DisplayedNavFixIdentifiers.Clear();
                    }
                    List<AirwaySegment> segs = DataMgr.GetLoAirwaySegmentsInRange(DisplayCtrPos, AirwayDisplayRange);
                    DisplayAirwaySegments2(segs, overlayLoAirways);
                }
                else
                {
                    DisplayAirways(DataMgr.GetLoAirwaysInRange(DisplayCtrPos, AirwayDisplayRange), DisplayCtrPos, AirwayDisplayRange, overlayLoAirways);
                }
                ShowLoAirwaysToolTip = "Hide Airways";
            }
            else
            {
                DisplayedAirwaySegments.Clear();
                DisplayedNavFixIdentifiers.Clear();
                ShowLoAirwaysToolTip = "Show Airways";
            }
        }
        public string ShowHiAirwaysToolTip
        {
            get => abv;
            set
            {
                if (string.Equals(abv, value, StringComparison.Ordinal))
                    return;
                abv = value;
                RaisePropertyChanged("ShowHiAirwaysToolTip");
            }
        }
        private string abv;
    }
}
