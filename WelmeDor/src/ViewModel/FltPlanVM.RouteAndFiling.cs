/*
 * Builds the flight plan's waypoint lists and draws them on the map. It also runs the commands for
 * auto-routing, generating procedures, filing with ATC and activating or deactivating an approach.
 * BuildAndDisplayRoute can rebuild the GPS plan and recalculate its descents and climb, refreshes
 * the bound DisplayRoute list, then calls DrawRoute. DrawRoute merges the plan's waypoints with
 * the active approach's waypoints and hands the result to the map. Filing clones the GPS plan into
 * DataMgr.ATCFltPlan and copies its procedures and runways into ATCMgr. Approach activation
 * splices approach waypoints, or a synthetic "Start" waypoint, into the plan's route lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using System.Windows.Media;
using P2ADataLinq;
using P2ADataLinq.P2AEnums;
using WelmeDor.Panels.FltPlanPanels;
using WelmeDor.Utilities;
using System.ServiceModel.Syndication;
using WelmeDor.Map;

namespace WelmeDor.ViewModel
{
    public partial class FltPlanVM : VMBase
    {
        /// <summary>
        /// Works from two local lists: DisplayWpts (named waypoints for the bound list) and
        /// DrawWpts (full waypoints for the map). With an activated approach, the en-route part is
        /// trimmed and the approach waypoints are appended. DisplayRouteEventFired true leaves the
        /// bound DisplayRoute list untouched, and ZoomAndCenter fits the map to the markers.
        /// </summary>
        public void DrawRoute(MapOverlay overlay, FltPlan FP, bool ZoomAndCenter = false, bool DisplayRouteEventFired = false)
        {
            ClearMapRoute();

            // Speeds and tracks are recalculated before the waypoints are copied, so both lists
            // carry current values.
            FP.CalcSpeedsAndTracks();
            List<Wpt> DisplayWpts = new List<Wpt>();
            List<Wpt> DrawWpts = new List<Wpt>();

            // Copying into new lists means the removals below never change FP.DisplayRoute or
            // FP.FullRoute themselves, although the waypoint objects are shared.
            DisplayWpts.AddRange(FP.DisplayRoute);
            DrawWpts.AddRange(FP.FullRoute);
            
            if (FP.ActiveApproach != null &&
                FP.ActiveApproach.IsActivated)
            {
                if (FP.VectorStartWpt != null)
                {
                    // Drops every displayed waypoint nearer the vector start than the first named
                    // approach waypoint is. For example, if that approach waypoint is 12 nm from
                    // the vector start, a route waypoint 5 nm away is removed and one 20 nm away
                    // stays.
                    DisplayWpts.RemoveAll(w =>w.Position.DistanceTo(FP.VectorStartWpt.Position) <
                        FP.ActiveApproach.NamedWpts.First().Position.DistanceTo(FP.VectorStartWpt.Position));
                    // The vector start waypoint itself is removed unless it matches the
                    // destination waypoint.
                    if(!FP.VectorStartWpt.Matches(FP.DestinationWpt))
                    {
                        DisplayWpts.Remove(FP.VectorStartWpt);
                    }
                    // Destination-identifier and airport-owned waypoints are removed in every
                    // vectored case, since the approach supplies the arrival end.
                    DisplayWpts.RemoveAll(w => w.Identifier == FP.DestinationWpt.Identifier
                                              || w.OwnerType == WptOwnerType.ArrAirport
                                              || w.OwnerType == WptOwnerType.DepAirport);
                    // Same distance trim for the map list, but measured against the first full
                    // approach waypoint, and DirectToFixFromFixToAlt legs are kept even inside
                    // that radius.
                    DrawWpts.RemoveAll(w => w.ViaType != RouteVia.DirectToFixFromFixToAlt 
                            && w.Position.DistanceTo(FP.VectorStartWpt.Position) < 
                            FP.ActiveApproach.FullWpts.First().Position.DistanceTo(FP.VectorStartWpt.Position));

                    if (!FP.VectorStartWpt.Matches(FP.DestinationWpt))
                    {
                        DrawWpts.Remove(FP.VectorStartWpt);
                    }
                    DrawWpts.RemoveAll(w => w.Identifier == FP.DestinationWpt.Identifier 
                                            || w.OwnerType == WptOwnerType.ArrAirport
                                            || w.OwnerType == WptOwnerType.DepAirport);
                }
                else if (FP.ApprStartWpt != null)
                {
                    // With no vector start but an approach start, no distance trim is done; only
                    // destination and airport-owned waypoints go.
                    DisplayWpts.RemoveAll(w => w.Identifier == FP.DestinationWpt.Identifier
                                               || w.OwnerType == WptOwnerType.ArrAirport
                                              || w.OwnerType == WptOwnerType.DepAirport);
                    // For the map list, DirectToFixFromFixToAlt legs are exempt, and the
                    // destination is compared with Matches instead of by identifier.
                    DrawWpts.RemoveAll(w => w.ViaType != RouteVia.DirectToFixFromFixToAlt && (w.Matches(FP.DestinationWpt)
                                           || w.OwnerType == WptOwnerType.ArrAirport
                                           || w.OwnerType == WptOwnerType.DepAirport));
                }

                // Approach waypoints are appended after trimming, so they always form the tail of
                // each list.
                DisplayWpts.AddRange(FP.ActiveApproach.NamedWpts);
                DrawWpts.AddRange(FP.ActiveApproach.FullWpts);
            }
            
            if (DisplayRouteEventFired == false)
            {

                Application.Current.Dispatcher.Invoke(delegate
                {
                    DisplayRoute.Clear();
                    DisplayRoute.AddRange(DisplayWpts);
                    // Runway and DirectToFixFromFixToAlt waypoints are filtered from the bound
                    // list only; the map still draws them from DrawWpts.
                    DisplayRoute.RemoveAll(w => w.Type == WptType.Runway || w.ViaType == RouteVia.DirectToFixFromFixToAlt);
                });
            }
            // The overlay is emptied before the map draws, so old markers don't stay beside the
            // new route.
            overlay.ClearOverlay();
            Application.Current.Dispatcher.Invoke(delegate
            {
                // The route is drawn in magenta and navy with width 2.
                map.DisplayRoute(DrawWpts, overlay, Colors.Magenta, Colors.Navy, 2, null);

                // The change notice for DisplayRoute is raised in the same dispatcher call, after
                // the map draw.
                RaisePropertyChanged("DisplayRoute");

                // The destination is always drawn; FP.DestinationAirport is expected to be set.
                map.DisplayAirport(FP.DestinationAirport, overlay, true);
                if (FP.DepartureAirport != null)
                {
                    map.DisplayAirport(FP.DepartureAirport, overlay, true);
                    // Zoom-and-center happens only with a departure airport present and
                    // ZoomAndCenter true; without a departure airport only the destination is
                    // drawn and no zoom occurs.
                    if (ZoomAndCenter)
                    {
                        if (FP.DepartureAirport != null && FP.DestinationAirport != null)
                        {
                            overlay.ZoomAndCenterOnMarkers();
                        }
                    }
                }
            });
           
        }
        
        /// <summary>
        /// Build and then display flight plans waypoints on the map.
        /// </summary>
        /// 
        public void BuildAndDisplayRoute(bool ZoomAndCenter = false, bool SuppressTODCalc = false, bool SuppressRebuild = false, bool SuppressMapDraw = false)
        {
            // Any exception from rebuilding, calculating or drawing is logged and shown to the
            // user instead of being thrown to the caller.
            try
            {
                if (!SuppressRebuild)
                {
                    // SuppressRebuild skips regeneration and reuses the plan's existing FullRoute
                    // and DisplayRoute.
                    DataMgr.GPSFltPlan.BuildFullAndDisplayRoutes();
                }
                // The descent and climb calculations run only when both airports are set, in this
                // order: approach descent, descent, STAR descent, climb.
                if (!SuppressTODCalc && DataMgr.GPSFltPlan.DestinationAirport != null && DataMgr.GPSFltPlan.DepartureAirport != null)
                {
                    DataMgr.GPSFltPlan.CalcApproachDescent();
                    DataMgr.GPSFltPlan.CalcDescent();
                    DataMgr.GPSFltPlan.CalcSTARDescent();
                    DataMgr.GPSFltPlan.CalculateClimb();
                }

                // This list is unfiltered; when the map is drawn, DrawRoute is called with
                // DisplayRouteEventFired false and replaces it again with its trimmed, filtered
                // list.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    DisplayRoute.Clear();
                    DisplayRoute.AddRange(DataMgr.GPSFltPlan.DisplayRoute);
                });

                if (!SuppressMapDraw)
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        // Called on the dispatcher thread; DrawRoute's own Dispatcher.Invoke calls
                        // then run their delegates directly instead of queuing them.
                        DrawRoute(overlayFltPlan, DataMgr.GPSFltPlan, ZoomAndCenter);
                    });
                }

            }
            catch (Exception e)
            {
                Log.Error("Build and Display Route Error: " + e.ToString());
                MessageBox.Show(e.Message, "Display Route Error",
                      MessageBoxButton.OK);
            }
        }

        #region public VMCommand AutoRouteCommand { get; set; }

        /// <summary>
        /// Setter raises a change notice only when the command instance actually changes; the same
        /// pattern is used by the other command properties below.
        /// </summary>
        public VMCommand AutoRouteCommand
        {
            get { return _AutoRouteCommand; }
            set
            {
                if (Equals(_AutoRouteCommand, value)) return;

                _AutoRouteCommand = value;
                RaisePropertyChanged("AutoRouteCommand");
            }
        }


        /// <summary>
        /// Shows or hides the route selection panel.
        /// </summary>
        public void AutoRouteFltPlan()
        {
            // The panel is created and wired only once, on first use. Adding the click handlers
            // here keeps them from being attached twice.
            if (routeSelectionPanel == null)
            {
                routeSelectionPanel = new RouteSelectionPanel();
                routeSelectionPanel.FlightPlan = DataMgr.GPSFltPlan;
                // Height 0 is the marker for "closed"; the fly-in changes it, and the check below
                // reads it to toggle.
                routeSelectionPanel.Height = 0;
                routeSelectionPanel.Width = 650;
                routeSelectionPanel.Margin = new Thickness(80, 0, 0, 80);
                routeSelectionFlyIn = new ControlFlyIn();
                routeSelectionPanel.HorizontalAlignment = HorizontalAlignment.Left;
                routeSelectionPanel.VerticalAlignment = VerticalAlignment.Bottom;
                routeSelectionPanel.btnBack.Click += onrouteSelectionBackBtnClicked;
                routeSelectionPanel.btnLoad.Click += onrouteSelectionLoadBtnClicked;

                MainWindowVM.mnWindow.gridMain.Children.Add(routeSelectionPanel);
            }
            // A closed panel opens and a visible one closes, so the same command shows and hides
            // the panel.
            if (routeSelectionPanel.Height == 0)
            {
                // The plan is reassigned on each open, so the panel works on whatever
                // DataMgr.GPSFltPlan is now.
                routeSelectionPanel.FlightPlan = DataMgr.GPSFltPlan;
                routeSelectionPanel.Visibility = Visibility.Visible;
                routeSelectionFlyIn.FlyIn(MainWindowVM.mnWindow, routeSelectionPanel, FlyInFromLocation.BottomToMiddle, 500, 250, false, false);
            }
            else
            {
                routeSelectionFlyIn.FlyOut();
                routeSelectionPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Closes the panel without loading any route.
        /// </summary>
        private void onrouteSelectionBackBtnClicked(object sender, EventArgs e)
        {
            routeSelectionFlyIn.FlyOut();
            routeSelectionPanel.Visibility = Visibility.Collapsed;
        }

        private void onrouteSelectionLoadBtnClicked(object sender, EventArgs e)
        {
            // Nothing is loaded when no route is selected, but the panel closes in either case.
            if (routeSelectionPanel.SelectedRoute != null)
            {
                LoadAutoRoute(routeSelectionPanel.SelectedRoute.RouteString);
            }
            routeSelectionFlyIn.FlyOut();
            routeSelectionPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A non-empty route string is imported and the routes rebuilt. An empty one instead lets
        /// the airports recommend a SID and STAR when the matching ATC setting is on. Either way,
        /// an approach is then picked if none is active.
        /// </summary>
        private void LoadAutoRoute(string RouteStr)
        {
            
            List<string> strList = null;
            if (!string.IsNullOrEmpty(RouteStr) && RouteStr.Length > 0)
            {
                // The tokens are kept only to guess the approach transition below. For example, "A
                // B C D" gives four tokens.
                strList = RouteStr.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                DataMgr.GPSFltPlan.ImportP2ARouteFltPlan(RouteStr);
                DataMgr.GPSFltPlan.BuildFullAndDisplayRoutes();
            }
            else
            {
                if (AppSettings.ATCAssignsSIDs)
                {
                    DataMgr.GPSFltPlan.ActiveSID = DataMgr.GPSFltPlan.DepartureAirport.GetRecommendedSID(DataMgr.GPSFltPlan);
                }

                if (AppSettings.ATCAssignsSTARs)
                {
                    DataMgr.GPSFltPlan.ActiveSTAR = DataMgr.GPSFltPlan.DestinationAirport.GetRecommendedSTAR(DataMgr.GPSFltPlan);
                }
            }

            // An existing active approach is kept; a recommendation is made only when none is set.
            if (DataMgr.GPSFltPlan.ActiveApproach == null)
            {
                STAR nextSTAR = DataMgr.GPSFltPlan.ActiveSTAR;
                string apprIntxString = "";
                if (nextSTAR != null)
                {
                    // The STAR's second-to-last full waypoint is used as the approach
                    // intersection. A STAR with 5 full waypoints gives index 3. This expects at
                    // least two full waypoints.
                    apprIntxString = nextSTAR.FullWpts[nextSTAR.FullWpts.Count() - 2].Identifier;
                }
                else if (strList != null && strList.Count > 2)
                {
                    // Without a STAR, a route of more than two tokens supplies its second-to-last
                    // token. For "A B C D", that token is "C". Otherwise the empty string is
                    // passed.
                    apprIntxString = strList[strList.Count - 2];
                }
                DataMgr.GPSFltPlan.ActiveApproach =
                    DataMgr.GPSFltPlan.DestinationAirport.GetRecommendedApproach(DataMgr.GPSFltPlan, "", apprIntxString);

            }
            // Events are raised on both the import path and the empty-string path.
            RaiseNewFltPlanEvents(false);
        }

        public bool CanAutoRouteFltPlan()
        {
            // Auto-routing needs a GPS plan with both airports set.
            return (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DestinationAirport != null);
        }


        #endregion

        #region public VMCommand GenProcsCommand { get; set; }

        public VMCommand GenProcsCommand
        {
            get { return _GenProcsCommand; }
            set
            {
                if (Equals(_GenProcsCommand, value)) return;

                _GenProcsCommand = value;
                RaisePropertyChanged("GenProcsCommand");
            }
        }


        /// <summary>
        /// Sets up the departure and arrival procedures of the flight plan.
        /// </summary>
        public void GenerateFltPlanProcedures()
        {

            // set up procedures
            fltPlan.DepartureAirport.SetUpForDeparture(fltPlan, AppSettings.AutoLoadRecommendedProcedures, "", false);
            // Arrival setup runs after departure setup. Both use the fltPlan field, not
            // DataMgr.GPSFltPlan, and pass the recommended-procedure setting.
            fltPlan.DestinationAirport.SetUpForArrival(fltPlan, AppSettings.AutoLoadRecommendedProcedures, "", "");

            RaiseNewFltPlanEvents(false);
        }

        public bool CanGenerateFltPlanProcedures()
        {
            // Checks the same fltPlan field that GenerateFltPlanProcedures uses.
            return (fltPlan != null && fltPlan.DepartureAirport != null && fltPlan.DestinationAirport != null);
        }

        #endregion

        #region public VMCommand fileCommand { get; set; }

        public VMCommand fileCommand
        {
            get { return _fileCommand; }
            set
            {
                if (Equals(_fileCommand, value)) return;

                _fileCommand = value;
                RaisePropertyChanged("fileCommand");
            }
        }

        /// <summary>
        /// Flight Plan Check Button state.
        /// </summary>
        /// 
        #region public bool FileBtnIsChecked { get; set; }

        public bool FileBtnIsChecked
        {
            // Toggle state that FileFltPlan reads to decide between filing and unfiling.
            get { return _FileBtnIsChecked; }
            set
            {
                if (_FileBtnIsChecked == value) return;

                _FileBtnIsChecked = value;
                RaisePropertyChanged("FileBtnIsChecked");
            }
        }


        /// <summary>
        /// Check the flight plan and file it with ATC.
        /// </summary>
        public void FileFltPlan()
        {
            // Checked means file the plan; unchecked means return the GPS plan to UX_BUILD and
            // drop the ATC plan.
            if (FileBtnIsChecked)
            {
                // Planned and assigned procedures are cleared first, so an early return leaves
                // none behind.
                ATCMgr.PlannedApproach = null;
                ATCMgr.PlannedSID = null;
                ATCMgr.PlannedSTAR = null;
                ATCMgr.AssignedApproach = null;
                ATCMgr.AssignedSID = null;
                ATCMgr.AssignedSTAR = null;

                IsBusy = true;
                if (DataMgr.GPSFltPlan == null)
                {
                    // With no plan, the toggle is reset so the button doesn't stay checked.
                    FileBtnIsChecked = false;
                    IsBusy = false;
                    return;
                }

                // Validation runs only when the plan isn't already VALIDATED; the result is read
                // from IsValidated either way.
                if (DataMgr.GPSFltPlan.State != FltPlanState.VALIDATED)
                {
                    ValidateFltPlan();
                }

                if (!IsValidated)
                {
                    FileBtnIsChecked = false;
                    IsBusy = false;
                    return;
                }

                // ATC state and radar contact are reset before the new filing.
                ATCMgr.Clear();
                DataMgr.userAcft.RadarContact = false;

                if (DataMgr.GPSFltPlan.ActiveApproach != null)
                {
                    // The approach build is awaited synchronously, blocking the calling thread
                    // until it finishes.
                    DataMgr.GPSFltPlan.ActiveApproach.Build(false).GetAwaiter().GetResult();
                }

                DataMgr.GPSFltPlan.State = FltPlanState.FILED;

                // From here on, the ATC copy is the filed plan, and its approach is built again on
                // the clone.
                DataMgr.ATCFltPlan = DataMgr.GPSFltPlan.Clone(true);
                if (DataMgr.ATCFltPlan.ActiveApproach != null)
                {
                    DataMgr.ATCFltPlan.ActiveApproach.Build(false).GetAwaiter().GetResult();
                }

                DataMgr.ATCFltPlan.FileFltPlan();

                // Assigned procedures come from the ATC clone, not the GPS plan.
                ATCMgr.AssignedSID = DataMgr.ATCFltPlan.ActiveSID;
                ATCMgr.AssignedSTAR = DataMgr.ATCFltPlan.ActiveSTAR;
                ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;

                // Departure runway precedence: the SID's runway, else the user-selected runway,
                // else the airport's active departure runway for the plan type.
                if (ATCMgr.AssignedSID != null)
                {
                    ATCMgr.AssignedDepartureRunway = ATCMgr.AssignedSID.ActiveRunway;
                }
                else if (DataMgr.ATCFltPlan.DepartureAirport.UserSelectedDepRwy != null)
                {
                    ATCMgr.AssignedDepartureRunway = DataMgr.ATCFltPlan.DepartureAirport.UserSelectedDepRwy;
                }
                else
                {
                    // The plan type is read from the GPS plan here and at the arrival fallback.
                    ATCMgr.AssignedDepartureRunway = DataMgr.ATCFltPlan.DepartureAirport.ActiveDepartureRunway(DataMgr.GPSFltPlan.Type);
                }
                // Arrival runway uses the same precedence as departure: the STAR's runway, then
                // the user choice, then the airport's active arrival runway.
                if (ATCMgr.AssignedSTAR != null)
                {
                    ATCMgr.AssignedArrivalRunway = ATCMgr.AssignedSTAR.ActiveRunway;
                }
                else if (DataMgr.ATCFltPlan.DestinationAirport.UserSelectedArrRwy != null)
                {
                    ATCMgr.AssignedArrivalRunway = DataMgr.ATCFltPlan.DestinationAirport.UserSelectedArrRwy;
                }
                else
                {
                    ATCMgr.AssignedArrivalRunway = DataMgr.ATCFltPlan.DestinationAirport.ActiveArrivalRunway(DataMgr.GPSFltPlan.Type);
                }

                // The vector start point is set only for IFR plans filed while airborne.
                if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR && !DataMgr.userAcft.OnGround)
                {
                    DataMgr.ATCFltPlan.SetVectorStartPoint();
                }

                IsBusy = false;

                
                // The logged values record the filed plan, its procedures and the runway-forcing
                // settings.
                Log.Info("Filed Plan: " + DataMgr.ATCFltPlan.RouteToString());
                Log.Info("Filed SID: " + (DataMgr.ATCFltPlan.ActiveSID != null ? DataMgr.ATCFltPlan.ActiveSID.ActiveRunwayName + " " + DataMgr.ATCFltPlan.ActiveSID.Name + " : " +
                    DataMgr.ATCFltPlan.ActiveSID.ActiveTransitionName : ""));
                Log.Info("Filed STAR: " + (DataMgr.ATCFltPlan.ActiveSTAR != null ? DataMgr.ATCFltPlan.ActiveSTAR.ActiveRunwayName + " " + DataMgr.ATCFltPlan.ActiveSTAR.Name + " : " +
                    DataMgr.ATCFltPlan.ActiveSTAR.ActiveTransitionName : ""));
                Log.Info("Filed APPR: " + (DataMgr.ATCFltPlan.ActiveApproach != null ? DataMgr.ATCFltPlan.ActiveApproach.Name + " : " +
                    DataMgr.ATCFltPlan.ActiveApproach.ActiveTransitionName : ""));
                Log.Info("Filed Cruise Alt: " + DataMgr.ATCFltPlan.CruiseAltitude.ToString());
                Log.Info("File Descent Rate: " + DataMgr.ATCFltPlan.DescentRate.ToString());
                Log.Info("Filed Plan GS: " + DataMgr.ATCFltPlan.PlanGS.ToString());
                Log.Info("Filed FP Type: " + DataMgr.ATCFltPlan.Type.ToString());
                Log.Info("Force Dep: " + AppSettings.ForceDepRwy.ToString());
                Log.Info("Force Arr: " + AppSettings.ForceArrRwy.ToString());
                Log.Info("Force Pilot Rwy: " + AppSettings.ForcePilotRunwaySelection.ToString());

                // Filing while airborne moves the flight state straight to Cruise.
                if(!DataMgr.userAcft.OnGround)
                {
                    DataMgr.FltStateMgr.State = FlightState.Cruise;
                }

                mainWindowVM.FlightPlanChanged(true);
                RaiseNewFltPlanEvents(false, false, true);
            }
            else
            {
                // Unfiling returns the GPS plan to UX_BUILD and drops the ATC plan.
                DataMgr.GPSFltPlan.State = FltPlanState.UX_BUILD;
                mainWindowVM.FlightPlanChanged(true);
                DataMgr.ATCFltPlan = null;
            }

        }

        public bool CanFileFltPlan()
        {
            // Filing needs a GPS plan with both airports set.
            return (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DestinationAirport != null);
        }
        #endregion
        #endregion // Filing flight plan
        #region public VMCommand ActivateApproachCommand { get; set; }

        public VMCommand ActivateApproachCommand
        {
            get { return _ActivateApproachCommand; }
            set
            {
                if (Equals(_ActivateApproachCommand, value)) return;

                _ActivateApproachCommand = value;
                RaisePropertyChanged("ActivateApproachCommand");
            }
        }

        #region public bool ApproachIsActivated { get; set; }

        /// <summary>
        /// Besides binding, ActivateApproach reads this flag as the requested state.
        /// </summary>
        public bool ApproachIsActivated
        {
            get { return _ApproachIsActivated; }
            set
            {
                if (_ApproachIsActivated == value) return;

                _ApproachIsActivated = value;
                RaisePropertyChanged("ApproachIsActivated");
            }
        }

        /// <summary>
        /// Runs only when an activated approach exists; clearing the flag sends ActivateApproach
        /// into its deactivation branch.
        /// </summary>
        public void DeactivateApproach()
        {
            if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.ActiveApproach != null && DataMgr.GPSFltPlan.ActiveApproach.IsActivated)
            {
                ApproachIsActivated = false;
                ActivateApproach();
            }
        }

        /// <summary>
        /// Uses the GPS plan, or the ATC plan when the GPS plan is missing or has no approach.
        /// Activation splices the approach in; deactivation removes it. The map is refreshed in
        /// both branches.
        /// </summary>
        private void ActivateApproach()
        {
            FltPlan fp = DataMgr.GPSFltPlan;
            if (fp == null || fp.ActiveApproach == null)
            {
                fp = DataMgr.ATCFltPlan;
            }
            if (ApproachIsActivated)
            {
                fp.ActivateApproach();
                // SetVectorStartPoint runs after activation, so the VectorStartWpt check below
                // sees its result.
                fp.SetVectorStartPoint(false);
                
                GeoPoint startPoint = fp.ArrivalStartPoint;
              
                // Vectored case: the approach is laid out from the arrival start point along the
                // vector start waypoint's track. Airport-owned waypoints are then replaced by the
                // approach waypoints in both route lists.
                if (fp.VectorStartWpt != null)
                {
                    fp.ActiveApproach.SetUpVectoredApproach(startPoint, fp.VectorStartWpt.Track, fp);


                    fp.DisplayRoute.RemoveAll(x => x.OwnerType == WptOwnerType.ArrAirport || x.OwnerType == WptOwnerType.DepAirport);
                    // preInsertCount marks the junction. For example, with 6 route waypoints and 4
                    // approach waypoints, index 6 is linked back to 5, gets a magnetic track and
                    // distance from it, and links forward to 7.
                    int preInsertCount = fp.DisplayRoute.Count;
                    fp.DisplayRoute.AddRange(fp.ActiveApproach.NamedWpts);

                    // tag first appr wpt to last displayed wpt
                    if (preInsertCount > 0 && fp.DisplayRoute.Count > preInsertCount)
                    {
                        Wpt apprWpt = fp.DisplayRoute[preInsertCount];
                        apprWpt.PreviousWaypoint = fp.DisplayRoute[preInsertCount - 1];
                        fp.DisplayRoute[preInsertCount - 1].NextWaypoint = apprWpt;
                        apprWpt.Track = fp.DisplayRoute[preInsertCount - 1].Position.BearingToMag(
                            apprWpt.Position, fp.ActiveApproach.Airport.MagVar);
                        // Track and distance are set by hand here because the appended approach
                        // waypoints have no link to the en-route waypoint before them.
                        apprWpt.TrackDistance = fp.DisplayRoute[preInsertCount - 1].Position.DistanceTo(apprWpt.Position);
                        if (fp.DisplayRoute.Count > preInsertCount + 1)
                            apprWpt.NextWaypoint = fp.DisplayRoute[preInsertCount + 1];
                    }


                    // Same splice for the full route, using the approach's full waypoints.
                    fp.FullRoute.RemoveAll(x => x.OwnerType == WptOwnerType.ArrAirport || x.OwnerType == WptOwnerType.DepAirport);
                    preInsertCount = fp.FullRoute.Count;
                    fp.FullRoute.AddRange(fp.ActiveApproach.FullWpts);

                    // tag first appr wpt to last displayed wpt
                    if (preInsertCount > 0 && fp.FullRoute.Count > preInsertCount)
                    {
                        Wpt apprWpt = fp.FullRoute[preInsertCount];
                        apprWpt.PreviousWaypoint = fp.FullRoute[preInsertCount - 1];
                        fp.FullRoute[preInsertCount - 1].NextWaypoint = apprWpt;
                        apprWpt.Track = fp.FullRoute[preInsertCount - 1].Position.BearingToMag(
                            apprWpt.Position, fp.ActiveApproach.Airport.MagVar);
                        apprWpt.TrackDistance = fp.FullRoute[preInsertCount - 1].Position.DistanceTo(apprWpt.Position);
                        if (fp.FullRoute.Count > preInsertCount + 1)
                            apprWpt.NextWaypoint = fp.FullRoute[preInsertCount + 1];
                    }
                }
                else if (fp.ApprStartWpt != null && startPoint != null)
                {
                    // Non-vectored case: a synthetic "Start" waypoint is placed at the arrival
                    // start point. Its target speed is the blended approach speed when positive,
                    // else the planned ground speed.
                    Wpt startWpt = new Wpt() { Identifier = "Start", Position = fp.ArrivalStartPoint, Type = WptType.Airport, OwnerType = WptOwnerType.Enroute,
                        TargetSpeed = fp.BlendedApprSpeed > 0 ? fp.BlendedApprSpeed : fp.PlanGS };

                    // With an empty position, the method returns with no events raised and no map
                    // refresh.
                    if (startWpt == null || startWpt.Position == null || startWpt.Position.IsEmpty)
                    {
                        return;
                    }
                    // remove old starts
                    fp.DisplayRoute.RemoveAndRepairWpts(x => x.Identifier == "Start");
                    fp.FullRoute.RemoveAndRepairWpts(x => x.Identifier == "Start");

                    // tag first appr wpt to last displayed wpt
                    Wpt nearestWpt = fp.NearestDisplayFollowingWpt(fp.ArrivalStartPoint, false);
                    if (nearestWpt != null)
                    {
                        if (nearestWpt.Matches(fp.DestinationWpt) && nearestWpt.PreviousWaypoint != null)
                        {
                            nearestWpt = nearestWpt.PreviousWaypoint;
                        }
                        else if (nearestWpt.Matches(fp.DepartureWpt) && nearestWpt.NextWaypoint != null)
                        {
                            nearestWpt = nearestWpt.NextWaypoint;
                        }
                        // Start takes the anchor's magnetic variation.
                        startWpt.MagVar = nearestWpt.MagVar;
                        fp.DisplayRoute.InsertAndRepairWpts(startWpt, x => x.Matches(nearestWpt));
                    }

                    Wpt nearestFullWpt = fp.NearestFullFollowingWpt(fp.ArrivalStartPoint, false);
                    if (nearestFullWpt != null)
                    {
                        if (nearestFullWpt.Matches(fp.DestinationWpt) && nearestFullWpt.PreviousWaypoint != null)
                        {
                            nearestFullWpt = nearestFullWpt.PreviousWaypoint;
                        }
                        else if (nearestFullWpt.Matches(fp.DepartureWpt) && nearestFullWpt.NextWaypoint != null)
                        {
                            nearestFullWpt = nearestFullWpt.NextWaypoint;
                        }
                        // The full-route anchor's variation is used only if the display insertion
                        // left none, or no display anchor was found.
                        if (startWpt.MagVar == 0)
                        {
                            startWpt.MagVar = nearestFullWpt.MagVar;
                        }

                        // A result of 0 counts as a failed insert, and a position-based insert is
                        // tried instead.
                        if (fp.FullRoute.InsertAndRepairWpts(startWpt, x => x.Matches(nearestFullWpt)) == 0)
                        {
                            // If failed then the start wpt may be a leg to a collocated intercept, so try inserting before the found wpt
                            int nearestIndex = fp.FullRoute.IndexOf(nearestFullWpt);
                            if (nearestIndex > -1)
                            {
                                // The insert index moves one past the found waypoint when this
                                // computed bearing differs from the waypoint's track.
                                if (fp.FullRoute[nearestIndex].Position.BearingToMag(nearestFullWpt.Position, nearestFullWpt.MagVar) != nearestFullWpt.Track)
                                {
                                    nearestIndex++;
                                }
                                fp.FullRoute.InsertAndRepairWpts(startWpt, nearestIndex);
                            }
                        }
                    }
                }

                // Bearing/frequency display and events follow either insertion path; a missing
                // start point skips insertion but still reaches here.
                ShowApprBearingAndFreq();
                RaiseNewFltPlanEvents(false, false, true);
            }
            else if (fp != null)
            {
                fp.DeactivateApproach();
                HideApprBearingAndFreq();
                // Deactivation removes "Start" waypoints from fp.route.Wpts rather than from
                // DisplayRoute or FullRoute.
                fp.route.Wpts.RemoveAll(x => x.Identifier == "Start");
                RaiseNewFltPlanEvents(false);
            }
            map.Refresh();
        }

        public bool CanActivateApproach()
        {
            // Only the GPS plan is checked here, though ActivateApproach can fall back to the ATC
            // plan.
            if (DataMgr.GPSFltPlan == null || DataMgr.GPSFltPlan.ActiveApproach == null)
                return false;

            return true;
        }


        #endregion
        #endregion

    }
}
