/*
 * Part of the main window view model that draws the active instrument approach on the map, shows
 * or hides the flight plan column, and builds and toggles the map settings panel. DisplayApproach
 * reads the GPS flight plan and takes its active approach, or else the ATC planned one. It works
 * on a clone, may prepend nearby plan waypoints after a STAR and a synthetic start waypoint, and
 * hands the result to the map overlay in a color picked by the map mode flags. The flight plan
 * visibility flag is persisted in AppDataMgr, and its setter and the Show/Hide methods call each
 * other until the stored value already matches. The map panel and its commands are created on the
 * first click, the map mode flags are then seeded from the configured provider, and the remaining
 * members are bindable commands and check flags that raise PropertyChanged only on a real change.
 */
using P2ADataLinq;
using P2AEnums = P2ADataLinq.P2AEnums;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using WelmeDor.Panels;
using WelmeDor.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P2ADataLinq.DataModel;

namespace WelmeDor.ViewModel
{
    public partial class MainWindowVM : VMBase
    {
        //  Approach display
        internal void DisplayApproach()
        {
            // The checked state selects between building and drawing the approach and, in the else
            // branch, deactivating it and clearing the overlay.
            if (ApprBtnIsChecked)
            {
                Approach activeApproach = null;
                // The GPS flight plan is the single source for the approach, its vector start, the
                // arrival start point and the cruise altitude used below.
                FltPlan fltPlan = DataMgr.GPSFltPlan;
                // Bail out if no FltPlan
                if (fltPlan == null || fltPlan.DepartureAirport == null || fltPlan.DestinationAirport == null) { return; }
                // ActivateApproach runs first, and the approach it leaves in ActiveApproach is
                // captured so it can be compared and written back by the following check.
                fltPlan.ActivateApproach(); activeApproach = fltPlan.ActiveApproach;
                // The captured approach is written back when the plan has no active approach, or
                // has a non-visual one that does not match the capture by nonzero Id and by
                // transition (equal transition Ids, or both transitions null).
                if (fltPlan.ActiveApproach == null
                    || (fltPlan.ActiveApproach.Type != P2AEnums.ApproachType.Visual
                    && !(fltPlan.ActiveApproach.Id != 0L && activeApproach != null 
                    && fltPlan.ActiveApproach.Id == activeApproach.Id
                    && ((fltPlan.ActiveApproach.ActiveTransition != null && activeApproach.ActiveTransition != null && fltPlan.ActiveApproach.ActiveTransition.Id == activeApproach.ActiveTransition.Id)
                    || (fltPlan.ActiveApproach.ActiveTransition == null && activeApproach.ActiveTransition == null)))))
                {
                    fltPlan.ActiveApproach = activeApproach;
                }
                // The vector start point is set before branching, because VectorStartWpt and
                // ApprStartWpt are read right after to choose between the vectored and the direct
                // layout.
                fltPlan.SetVectorStartPoint(false);
                Approach approach = null;
                bool resetToNull = false;
                if (fltPlan.ActiveApproach != null)
                {
                    if (fltPlan.VectorStartWpt == null && fltPlan.ApprStartWpt == null)
                    {
                        fltPlan.SetVectorStartPoint(false);
                    }
                    // An approach that is not yet activated and has no arrival start point is
                    // marked activated before it is cloned; resetToNull records this so the flag
                    // is cleared again and the routes rebuilt after drawing.
                    if (!fltPlan.ActiveApproach.IsActivated && fltPlan.ArrivalStartPoint == null)
                    {
                        resetToNull = true;
                        fltPlan.ActiveApproach.IsActivated = true;
                    }

                    // Build, SetUpVectoredApproach and the waypoint insertions below all act on
                    // the object Clone returns rather than on the plan's own ActiveApproach
                    // reference.
                    approach = fltPlan.ActiveApproach.Clone();
                }
                else if (ATCMgr.PlannedApproach != null)
                {
                    // With no active approach in the plan, the approach planned by ATC is drawn
                    // instead; if neither exists nothing is drawn, but the button stays checked.
                    approach = ATCMgr.PlannedApproach.Clone();
                }

                if (approach != null)
                {
                    approach.Build(true);
                    // ArrivalStartPoint is where the drawn path begins; it may be null, in which
                    // case the direct layout draws the approach without a leading start waypoint.
                    GeoPoint lastPtr = fltPlan.ArrivalStartPoint;

                    // A vector start waypoint means the approach is drawn as vectored, using the
                    // arrival start point and that waypoint's track.
                    if (fltPlan.VectorStartWpt != null)
                    {
                        approach.SetUpVectoredApproach(lastPtr, fltPlan.VectorStartWpt.Track, fltPlan);
                        // Satellite imagery uses Gold and every other map mode uses Crimson, so
                        // the path stays visible against the base map.
                        if (MapModeSatelliteIsChecked)
                        {
                            mainMap.DisplayApproach(approach, System.Windows.Media.Colors.Gold, overlayApproach, false, true, 5);
                        }
                        else
                        {
                            mainMap.DisplayApproach(approach, System.Windows.Media.Colors.Crimson, overlayApproach, false, true, 5);
                        }
                    }
                    else
                    {
                        if (lastPtr != null)
                        {
                            // After a STAR, plan waypoints are prepended only when the STAR's
                            // next-to-last named waypoint lines up with the final course.
                            if (fltPlan.ActiveSTAR != null) 
                            {
                                Wpt wpt = fltPlan.ActiveSTAR.NamedWpts.NextToLast();
                                // Both tests use the absolute turn angle: the magnetic bearing
                                // from the STAR waypoint to the first final waypoint must be
                                // within 20 degrees of the final bearing, and the waypoint's track
                                // within 100 degrees of it.
                                if (Math.Abs(Geo.TurnToBearingDegrees((float)wpt.Position.BearingToMag(approach.FinalWpts.First().Position, approach.Airport.MagVar), (float)approach.FinalBearing)) < 20f
                                    && Math.Abs(Geo.TurnToBearingDegrees((float)wpt.Track, (float)approach.FinalBearing)) < 100f)
                                {
                                    // The lead distance is the lead time in hours times the
                                    // approach TAS, e.g. 120 s at ApprTAS 150 gives 120 / 3600 *
                                    // 150 = 5.
                                    var wptList = fltPlan.GetWptsInDistance(wpt, fltPlan.ApprStartLeadSeconds / 3600.0 * DataMgr.userAcft.acftProfile.ApprTAS);
                                    approach.FullWpts.InsertRange(0, wptList);
                                    approach.NamedWpts.InsertRange(0, wptList);
                                }
                            }

                            // A synthetic direct waypoint named "Start" at the arrival start point
                            // links the current route to the approach on the map.
                            Wpt lastWpt = new Wpt
                            {
                                Position = lastPtr,
                                Identifier = "Start",
                                ViaType = P2AEnums.RouteVia.Direct
                            };

                            // A start altitude is derived only when the first approach waypoint
                            // has a positive target below cruise; otherwise the start sits at
                            // cruise altitude.
                            if (fltPlan.CruiseAltitude > approach.NamedWpts.First().TargetAltitude && approach.NamedWpts.First().TargetAltitude > 0)
                            {
                                // Distance over CruiseTAS times 60 gives minutes of flight, times
                                // DescentRate gives the altitude that can be lost, e.g. 25 / 180 *
                                // 60 = 8.33 min, times 500 = 4167.
                                double desDist = lastWpt.GetDistanceTo(approach.NamedWpts.First().Position) / DataMgr.userAcft.acftProfile.CruiseTAS * 60.0 * DataMgr.userAcft.acftProfile.DescentRate;
                                // The sum is rounded to the nearest hundred and capped at cruise,
                                // e.g. (3000 + 4167) / 100 = 71.67, rounded to 72, giving 7200;
                                // Math.Round sends an exact .5 to the even hundred.
                                lastWpt.TargetAltitude = (int)Math.Min(fltPlan.CruiseAltitude, Math.Round(((approach.NamedWpts.First().TargetAltitude + desDist) / 100), 0) * 100);
                            }
                            else
                            {
                                lastWpt.TargetAltitude = fltPlan.CruiseAltitude;
                            }

                            // Inserting at index 0 after the STAR waypoints were added puts Start
                            // ahead of them in both lists.
                            approach.FullWpts.Insert(0, lastWpt);
                            approach.NamedWpts.Insert(0, lastWpt);
                        }

                        if (MapModeSatelliteIsChecked)
                        {
                            mainMap.DisplayApproach(approach, System.Windows.Media.Colors.Gold, overlayApproach, false, true, 5);
                        }
                        else
                        {
                            mainMap.DisplayApproach(approach, System.Windows.Media.Colors.Crimson, overlayApproach, false, true, 5);
                        }
                    }

                    // Undoes the temporary activation made before cloning and rebuilds the routes
                    // so the plan shows the approach as not activated again.
                    if (resetToNull)
                    {
                        fltPlan.ActiveApproach.IsActivated = false;
                        fltPlan.BuildFullAndDisplayRoutes();
                    }
                }

                ApprBtnIsChecked = true;
            }
            else
            {
                // The null-conditional call skips deactivation when no flight plan is loaded, yet
                // the overlay is still cleared.
                DataMgr.GPSFltPlan?.DeactivateApproach();
                ClearApprOverlay();
            }
        }

        /// <summary>
        /// Clears the drawn approach and also deactivates it in the flight plan panel's view model,
        /// so both views drop it together.
        /// </summary>
        internal void ClearApprOverlay()
        {
            overlayApproach.ClearOverlay();
            mnWindow.fltPlanPanel.fltPlanVM.DeactivateApproach();
        }

        /// <summary>
        /// Allows the approach display when ATC has assigned an approach, the flight plan has an
        /// active approach, or the destination airport has an IFR arrival runway set.
        /// </summary>
        private bool CanDisplayApproach()
        {
            bool res = false;
            if (ATCMgr.AssignedApproach != null 
                || (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.ActiveApproach != null)
                || (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DestinationAirport != null && DataMgr.GPSFltPlan.DestinationAirport.IFRArrivalRunway != null))
                res = true;

            return res;
        }
        #region FltPlan settings
        // FltPlan settings
        public VMCommand FltPlanBtnClickedCommand
        {
            get { return _FltPlanBtnClickedCommand; }
            set
            {
                if (object.Equals(_FltPlanBtnClickedCommand, value))
                    return;
                _FltPlanBtnClickedCommand = value;
                RaisePropertyChanged("FltPlanBtnClickedCommand");
            }
        }

        /// <summary>
        /// The value is persisted in AppDataMgr under "FltPlanIsVisible", with true as the default
        /// when nothing is stored yet.
        /// </summary>
        public bool FltPlanIsVisible
        {
            get { return AppDataMgr.GetBooleanValue("FltPlanIsVisible", true); }
            set
            {
                if (FltPlanIsVisible == value)
                    return;

                // The value is stored before ShowFltPlan or HideFltPlan runs; those methods set
                // this property again, and that nested set returns at the equality check because
                // the getter already reads the new value.
                AppDataMgr.SetBooleanValue("FltPlanIsVisible", value, true);
                if (value)
                {
                    ShowFltPlan();
                }
                else
                {
                    HideFltPlan();
                }
                RaisePropertyChanged("FltPlanIsVisible");
            }
        }

        /// <summary>
        /// The toggle decides from the column's actual width instead of the visibility flag, so a
        /// column dragged to 10 pixels or less counts as hidden.
        /// </summary>
        private void FltPlanBtnClicked()
        {
            if (mnWindow.splitCol2.ActualWidth > 10)
            {
                HideFltPlan();
            }
            else
            {
                ShowFltPlan();
            }
        }

        internal void ShowFltPlan()
        {
            mnWindow.splitCol2.MinWidth = 1;
            // The flight plan column gets a star width, while the map column gets a fixed width of
            // the window width less 700, never below 10, e.g. 1600 gives 900 and 600 gives 10.
            mnWindow.splitCol2.Width = new GridLength(700, GridUnitType.Star);
            mnWindow.btnFltPlan.IsChecked = true;
            mnWindow.splitCol1.Width = new GridLength(Math.Max(10, mnWindow.ActualWidth - 700));
            // Setting the flag here keeps the persisted value in step when the column is opened
            // through the button rather than through the property.
            FltPlanIsVisible = true;
        }

        internal void HideFltPlan()
        {
            // The column is collapsed to zero and the map column widened; the second width
            // assignment, from ActualWidth, replaces the first one taken from Width.
            mnWindow.splitCol2.Width = new GridLength(0);
            mnWindow.splitCol1.Width = new GridLength(Math.Max(0, mnWindow.Width - 1));
            mnWindow.btnFltPlan.IsChecked = false;
            mnWindow.splitCol1.Width = new GridLength(Math.Max(0, mnWindow.ActualWidth));
            FltPlanIsVisible = false;
        }

        /// <summary>
        /// The flight plan button is never disabled.
        /// </summary>
        private bool CanFltPlanBtnBeClicked()
        {
            return true;
        }
        #endregion

        // Map settings
        public VMCommand MapPanelRefreshMapCommand
        {
            get { return aad; }
            set
            {
                if (object.Equals(aad, value))
                    return;
                aad = value;
                RaisePropertyChanged("MapPanelRefreshMapCommand");
            }
        }
        private VMCommand aad;

        public VMCommand ShowMapPanelCommand
        {
            get { return _ShowMapPanelCommand; }
            set
            {
                if (object.Equals(_ShowMapPanelCommand, value))
                    return;
                _ShowMapPanelCommand = value;
                RaisePropertyChanged("ShowMapPanelCommand");
            }
        }

        public VMCommand MapPanelBackBtnCommand
        {
            get { return aaf; }
            set
            {
                if (object.Equals(aaf, value))
                    return;
                aaf = value;
                RaisePropertyChanged("MapPanelBackBtnCommand");
            }
        }
        private VMCommand aaf;

        public VMCommand MapPanelShowAirportsCommand
        {
            get { return aag; }
            set
            {
                if (object.Equals(aag, value))
                    return;
                aag = value;
                RaisePropertyChanged("MapPanelShowAirportsCommand");
            }
        }
        private VMCommand aag;

        public VMCommand MapPanelShowVORsCommand
        {
            get { return aah; }
            set
            {
                if (object.Equals(aah, value))
                    return;
                aah = value;
                RaisePropertyChanged("MapPanelShowVORsCommand");
            }
        }
        private VMCommand aah;

        public VMCommand MapPanelShowNDBsCommand
        {
            get { return aai; }
            set
            {
                if (object.Equals(aai, value))
                    return;
                aai = value;
                RaisePropertyChanged("MapPanelShowNDBsCommand");
            }
        }
        private VMCommand aai;

        public VMCommand MapPanelShowNavFixesCommand
        {
            get { return aaj; }
            set
            {
                if (object.Equals(aaj, value))
                    return;
                aaj = value;
                RaisePropertyChanged("MapPanelShowNavFixesCommand");
            }
        }
        private VMCommand aaj;

        public VMCommand MapPanelShowWxRadarCommand
        {
            get { return aak; }
            set
            {
                if (object.Equals(aak, value))
                    return;
                aak = value;
                RaisePropertyChanged("MapPanelShowWxRadarCommand");
            }
        }
        private VMCommand aak;

        public VMCommand MapPanelSHowWxSatelliteCommand
        {
            get { return aal; }
            set
            {
                if (object.Equals(aal, value))
                    return;
                aal = value;
                RaisePropertyChanged("MapPanelSHowWxSatelliteCommand");
            }
        }
        private VMCommand aal;

        public VMCommand MapPanelSatelliteMapCommand
        {
            get { return aam; }
            set
            {
                if (object.Equals(aam, value))
                    return;
                aam = value;
                RaisePropertyChanged("MapPanelSatelliteMapCommand");
            }
        }
        private VMCommand aam;

        public VMCommand MapPanelSectionalMapCommand
        {
            get { return aan; }
            set
            {
                if (object.Equals(aan, value))
                    return;
                aan = value;
                RaisePropertyChanged("MapPanelSectionalMapCommand");
            }
        }
        private VMCommand aan;

        public VMCommand MapPanelLoEnrouteMapCommand
        {
            get { return aao; }
            set
            {
                if (object.Equals(aao, value))
                    return;
                aao = value;
                RaisePropertyChanged("MapPanelLoEnrouteMapCommand");
            }
        }
        private VMCommand aao;

        public VMCommand MapPanelHiEnrouteMapCommand
        {
            get { return aap; }
            set
            {
                if (object.Equals(aap, value))
                    return;
                aap = value;
                RaisePropertyChanged("MapPanelHiEnrouteMapCommand");
            }
        }
        private VMCommand aap;

        public VMCommand MapPanelStreetMapCommand
        {
            get { return aaq; }
            set
            {
                if (object.Equals(aaq, value))
                    return;
                aaq = value;
                RaisePropertyChanged("MapPanelStreetMapCommand");
            }
        }
        private VMCommand aaq;

        public VMCommand MapPanelTopoMapCommand
        {
            get { return aar; }
            set
            {
                if (object.Equals(aar, value))
                    return;
                aar = value;
                RaisePropertyChanged("MapPanelTopoMapCommand");
            }
        }
        private VMCommand aar;

        public VMCommand MapPanelShowAirborneTraffic
        {
            get { return aas; }
            set
            {
                if (object.Equals(aas, value))
                    return;
                aas = value;
                RaisePropertyChanged("MapPanelShowAirborneTraffic");
            }
        }
        private VMCommand aas;

        public VMCommand MapPanelShowGroundTraffic
        {
            get { return aat; }
            set
            {
                if (object.Equals(aat, value))
                    return;
                aat = value;
                RaisePropertyChanged("MapPanelShowGroundTraffic");
            }
        }
        private VMCommand aat;

        /// <summary>
        /// Toggles the map panel; on the first call it creates the panel, its commands and its
        /// button handlers and adds it to the main grid, and later calls only fly it in or out.
        /// </summary>
        private void ShowMapPanelClick()
        {
            if (mapPanel is null)
            {
                mapPanel = new MapPanel();
                mapPanel.DataContext = this;
                mapPanel.mainWindowVM = this;

                // Each command pairs an action with its CanExecute test: traffic needs a simulator
                // connection, the sectional and enroute charts need a US airport near the map
                // center, and most others are always enabled.
                MapPanelBackBtnCommand = new VMCommand(MapPanelBackBtn_Clicked, CanShowMapPanel);
                MapPanelRefreshMapCommand = new VMCommand(RefreshMapTiles, CanRefreshMapTiles);
                MapPanelShowAirportsCommand = new VMCommand(MapPanelShowAirports_Clicked, CanShowMapPanel);
                MapPanelShowVORsCommand = new VMCommand(MapPanelShowVORs_Clicked, CanShowMapPanel);
                MapPanelShowNDBsCommand = new VMCommand(MapPanelShowNDBs_Clicked, CanShowMapPanel);
                MapPanelShowNavFixesCommand = new VMCommand(MapPanelShowNavFixes_Clicked, CanShowMapPanel);
                MapPanelShowWxRadarCommand = new VMCommand(MapPanelShowWxRadar_Clicked, CanShowWxRadar);
                MapPanelSHowWxSatelliteCommand = new VMCommand(MapPanelShowWxSat_Clicked, CanShowWxSatellite);
                MapPanelSatelliteMapCommand = new VMCommand(MapModeSatellite, CanShowMapPanel);
                MapPanelSectionalMapCommand = new VMCommand(MapModeSectional, CanShowEnrouteMap);
                MapPanelStreetMapCommand = new VMCommand(MapModeStreet, CanShowMapPanel);
                MapPanelTopoMapCommand = new VMCommand(MapModeTopo, CanShowMapPanel);
                MapPanelLoEnrouteMapCommand = new VMCommand(MapModeLoEnroute, CanShowEnrouteMap);
                MapPanelHiEnrouteMapCommand = new VMCommand(MapModeHiEnroute, CanShowEnrouteMap);
                MapPanelShowAirborneTraffic = new VMCommand(ShowAirborneTraffic, ConnectedToSIM);
                MapPanelShowGroundTraffic = new VMCommand(ShowGroundTraffic, ConnectedToSIM);

                // A zero height marks the panel as closed, so the first toggle after creation
                // takes the fly-in path.
                mapPanel.Height = 0d;
                // Initial margin
                mapPanel.Margin = new Thickness(65, 0, 0, 80);

                mapFlyIn = new ControlFlyIn();
                mapPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                mapPanel.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;

                mapPanel.btnCenterOnRoute.Click += new RoutedEventHandler(OnMapPanelCenterOnRouteClicked);
                mapPanel.btnTrackUp.Click += new RoutedEventHandler(OnMapPanelTrackUpClicked);
                mapPanel.btnCenterOnAcft.Click += new RoutedEventHandler(OnMapPanelCenterOnAcftClicked);

                gridMain.Children.Add(mapPanel);
                // The map mode check flags are seeded from the configured provider once the panel
                // exists, so its mode buttons start in the right state.
                SetMapProviderSettings();
            }

            // Height zero selects fly-in from the bottom left; any other height selects fly-out
            // and hiding.
            if (mapPanel.Height == 0d)
            {
                mapPanel.Visibility = System.Windows.Visibility.Visible;
                mapFlyIn.FlyIn(mnWindow, mapPanel, P2AEnums.FlyInFromLocation.BottomLeft, 275, 150, false, false);
            }
            else
            {
                mapFlyIn.FlyOut();
                mapPanel.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Sets the map mode check flags from AppSettings.MapProvider; an unknown name leaves them
        /// unchanged, and no case touches the low or high enroute flags.
        /// </summary>
        public void SetMapProviderSettings()
        {
            switch (AppSettings.MapProvider)
            {
                case "GoogleSatelliteMap":
                case "BingSatelliteMap":
                    MapModeSatelliteIsChecked = true;
                    MapModeSectionalIsChecked = false;
                    MapModeStreetIsChecked = false;
                    MapModeTopoIsChecked = false;
                    MapModeReliefIsChecked = false;
                    break;
                case "P2ASectionalMap":
                    MapModeSatelliteIsChecked = false;
                    MapModeSectionalIsChecked = true;
                    MapModeStreetIsChecked = false;
                    MapModeTopoIsChecked = false;
                    MapModeReliefIsChecked = false;
                    break;
                case "OpenStreetMap":
                    MapModeSatelliteIsChecked = false;
                    MapModeSectionalIsChecked = false;
                    MapModeStreetIsChecked = true;
                    MapModeTopoIsChecked = false;
                    MapModeReliefIsChecked = false;
                    break;
                case "OpenTopoMap":
                    MapModeSatelliteIsChecked = false;
                    MapModeSectionalIsChecked = false;
                    MapModeStreetIsChecked = false;
                    MapModeTopoIsChecked = true;
                    MapModeReliefIsChecked = false;
                    break;
                // The relief provider checks both the topo and the relief flags, unlike the other
                // cases, which check one flag each.
                case "ReliefMap":
                    MapModeSatelliteIsChecked = false;
                    MapModeSectionalIsChecked = false;
                    MapModeStreetIsChecked = false;
                    MapModeTopoIsChecked = true;
                    MapModeReliefIsChecked = true;
                    break;
                default:
                    break;
            }
        }

        public bool MapTrackUpIsChecked
        {
            get
            {
                return _MapTrackUpIsChecked;
            }
            set
            {
                if (_MapTrackUpIsChecked == value)
                    return;

                _MapTrackUpIsChecked = value;

                RaisePropertyChanged("MapTrackUpIsChecked");
            }
        }

        /// <summary>
        /// CanExecute test for the airborne and ground traffic commands; it returns the stored
        /// simulator connection state.
        /// </summary>
        private bool ConnectedToSIM()
        {
            return isConnectedToSIM;
        }

        private bool CanShowMapPanel()
        {
            return true;
        }

        /// <summary>
        /// Returns false when the aircraft has a position whose nearest airport's country code
        /// starts with K or P, or when the nearest airport to the map center does; otherwise true.
        /// </summary>
        private bool CanShowAirwayOverlays()
        {
            if (DataMgr.userAcft != null && !DataMgr.userAcft.Position.IsEmpty)
            {
                if (DataMgr.userAcft.NearestAirport.CountryCode.StartsWith("K") || DataMgr.userAcft.NearestAirport.CountryCode.StartsWith("P"))
                {
                    return false;
                }
            }

            if (DataMgr.GetNearestAirport(new GeoPoint(mainMap.Position)).CountryCode.StartsWith("K")
                || DataMgr.GetNearestAirport(new GeoPoint(mainMap.Position)).CountryCode.StartsWith("P"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The sectional and enroute chart commands are enabled only while a US airport is found
        /// near the map center.
        /// </summary>
        private bool CanShowEnrouteMap()
        {
            if (DataMgr.GetNearestUSAirport(new GeoPoint(mainMap.Position)) != null)
                return true;

            return false;
        }

        public bool IsShowVORsChecked
        {
            get
            {
                return aav;
            }
            set
            {
                if (aav == value)
                    return;

                aav = value;

                RaisePropertyChanged("IsShowVORsChecked");
            }
        }
        private bool aav;

        public bool IsShowNDBsChecked
        {
            get
            {
                return aaw;
            }
            set
            {
                if (aaw == value)
                    return;

                aaw = value;

                RaisePropertyChanged("IsShowNDBsChecked");
            }
        }
        private bool aaw;

        public bool IsShowNavFixesChecked
        {
            get
            {
                return aax;
            }
            set
            {
                if (aax == value)
                    return;

                aax = value;

                RaisePropertyChanged("IsShowNavFixesChecked");
            }
        }
        private bool aax;

        public bool IsShowLoAirwaysChecked
        {
            get
            {
                return aay;
            }
            set
            {
                if (aay == value)
                    return;

                aay = value;

                RaisePropertyChanged("IsShowLoAirwaysChecked");
            }
        }
        private bool aay;

        public bool IsShowHiAirwaysChecked
        {
            get
            {
                return aaz;
            }
            set
            {
                if (aaz == value)
                    return;

                aaz = value;

                RaisePropertyChanged("IsShowHiAirwaysChecked");
            }
        }
        private bool aaz;

        public bool IsShowWxRadarChecked
        {
            get
            {
                return aba;
            }
            set
            {
                if (aba == value)
                    return;

                aba = value;

                RaisePropertyChanged("IsShowWxRadarChecked");
            }
        }
        private bool aba;

        public bool IsShowWxSatChecked
        {
            get
            {
                return abb;
            }
            set
            {
                if (abb == value)
                    return;

                abb = value;

                RaisePropertyChanged("IsShowWxSatChecked");
            }
        }
        private bool abb;

        /// <summary>
        /// Closes the panel the same way the toggle does and unchecks the main window's map button
        /// so it matches.
        /// </summary>
        private void MapPanelBackBtn_Clicked()
        {
            mapFlyIn.FlyOut();
            mapPanel.Visibility = System.Windows.Visibility.Hidden;
            mnWindow.btnMap.IsChecked = false;
        }

        private void RefreshMapTiles()
        {
            // The tile cache folder is the GMap.NET TileDBv5 "en" folder under the local
            // application data folder; if it does not exist nothing happens.
            var directory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\GMap.NET\\TileDBv5\\en";
            if (System.IO.Directory.Exists(directory))
            { 
                try
                {
                    // The recursive delete removes every cached tile so the map fetches fresh
                    // ones.
                    Directory.Delete(directory, true);
                }
                catch
                {
                    // When the delete throws, for example because cache files are still open, a
                    // flag is saved to delete the cache at the next startup and the user is asked
                    // to restart.
                    AppSettings.DeleteGMapCacheOnStartup = true;
                    AppSettings.SaveStartupSettings();
                    MessageBox.Show("Restart Pilot2ATC to have this action take effect.");
                }
            }
        }

        private bool CanRefreshMapTiles()
        {
            return true;

        }

        /// <summary>
        /// These click handlers only forward to the matching Show methods that toggle each
        /// navigation layer on the map.
        /// </summary>
        private void MapPanelShowAirports_Clicked()
        {
            ShowAirports();
        }

        private void MapPanelShowVORs_Clicked()
        {
            ShowVORs();
        }

        private void MapPanelShowNDBs_Clicked()
        {
            ShowNDBs();
        }

        private void MapPanelShowNavFixes_Clicked()
        {
            ShowNavFixes();
        }

        /// <summary>
        /// Besides driving the map mode button, this flag picks Gold over Crimson as the approach
        /// color in DisplayApproach.
        /// </summary>
        public bool MapModeSatelliteIsChecked
        {
            get
            {
                return abc;
            }
            set
            {
                if (abc == value)
                    return;

                abc = value;

                RaisePropertyChanged("MapModeSatelliteIsChecked");
            }
        }
        private bool abc;

        public bool MapModeSectionalIsChecked
        {
            get
            {
                return abd;
            }
            set
            {
                if (abd == value)
                    return;

                abd = value;

                RaisePropertyChanged("MapModeSectionalIsChecked");
            }
        }
        private bool abd;

        public bool MapModeLoEnrouteIsChecked
        {
            get
            {
                return abe;
            }
            set
            {
                if (abe == value)
                    return;

                abe = value;

                RaisePropertyChanged("MapModeLoEnrouteIsChecked");
            }
        }
        private bool abe;

        public bool MapModeHiEnrouteIsChecked
        {
            get
            {
                return abf;
            }
            set
            {
                if (abf == value)
                    return;

                abf = value;

                RaisePropertyChanged("MapModeHiEnrouteIsChecked");
            }
        }
        private bool abf;

        public bool MapModeStreetIsChecked
        {
            get
            {
                return abg;
            }
            set
            {
                if (abg == value)
                    return;

                abg = value;

                RaisePropertyChanged("MapModeStreetIsChecked");
            }
        }
        private bool abg;

        public bool MapModeTopoIsChecked
        {
            get
            {
                return abh;
            }
            set
            {
                if (abh == value)
                    return;

                abh = value;

                RaisePropertyChanged("MapModeTopoIsChecked");
            }
        }
        private bool abh;

        public bool MapModeReliefIsChecked
        {
            get
            {
                return abi;
            }
            set
            {
                if (abi == value)
                    return;

                abi = value;

                RaisePropertyChanged("MapModeReliefIsChecked");
            }
        }
        private bool abi;
    }
}
