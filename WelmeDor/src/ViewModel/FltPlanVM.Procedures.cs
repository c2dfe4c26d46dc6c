/*
 * Builds and drives the airport procedure panel and the procedure detail fly-in, and keeps the GPS
 * flight plan and the ATC manager's planned and assigned runways and procedures in step with what
 * the user picks there. EditProcedures creates the panel once, wires its buttons and property
 * changes to the handlers below, and toggles it open or closed. Opening it picks an airport and
 * runway from the flight plan. The load, unload, force-runway and runway-change handlers then
 * write the chosen SID, STAR or approach and runway back into DataMgr.GPSFltPlan and ATCMgr, mark
 * the plan invalid, and finish by calling RaiseNewFltPlanEvents.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using TAlex.WPF.Controls;
using WelmeDor.Panels.AptInfo;
using WelmeDor.Panels.FltPlanPanels;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using WelmeDor.Utilities;

namespace WelmeDor.ViewModel
{
    public partial class FltPlanVM : VMBase
    {
        #region EditProcedures
        /// <summary>
        /// Toggles the procedure panel: if it is collapsed, this fills it from the flight plan and
        /// shows it; otherwise it hides it. The panel is built on the first call only, so its event
        /// handlers are attached exactly once and later calls reuse the same instance.
        /// </summary>
        private void EditProcedures()
        {
            // Both airports and a non-empty route are required, even when only departure
            // procedures will be edited; CanEditDepProcedures and CanEditArrProcedures apply the
            // same test.
            if (DisplayRoute.Count == 0 || DataMgr.GPSFltPlan == null || DataMgr.GPSFltPlan.DepartureAirport == null || DataMgr.GPSFltPlan.DestinationAirport == null)
                return;

            // The creation and wiring below run once, because the panel is kept in a field.
            // Attaching the handlers again would make each click run its handler twice.
            if (aptProcPanel == null)
            {
                // The panel starts collapsed so that the visibility test further down treats this
                // first call as an opening.
                aptProcPanel = new AptProcPanel { VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Left, Visibility = Visibility.Collapsed };
                // The panel is added to the main window grid, not to the flight plan panel, so it
                // is laid out over the whole window.
                MainWindowVM.mnWindow.gridMain.Children.Add(aptProcPanel);
                aptProcPanel.Height = 460.0;
                aptProcPanel.VerticalAlignment = VerticalAlignment.Bottom;
                aptProcPanel.Margin = new Thickness(0, 0, 0, 70);
                aptProcPanel.btnForceRwy.Click += new RoutedEventHandler(onAptProcPanelForceRwyBtn_Clicked);
                aptProcPanel.btnBack.Click += new RoutedEventHandler(onAptProcPanelBackBtn_Clicked);
                aptProcPanel.btnClose.Click += new RoutedEventHandler(onAptProcPanelCloseBtn_Clicked);
                aptProcPanel.PropertyChanged += new PropertyChangedEventHandler(onAptProcPanel_PropertyChanged);
                aptProcPanel.btnLoad.Click += new RoutedEventHandler(OnAptProcPanel_LoadBtnClicked);
                aptProcPanel.btnUnload.Click += new RoutedEventHandler(onAptProcUnloadBtn_Clicked);

                // Starting with the "ALL" type sends the first opening into the SID branch below.
                // That branch turns the type into "SID", so on the first opening the departure
                // airport is shown.
                aptProcPanel.SetProcedureType("ALL");
                aptProcPanel.Init(SelectedApt);
            }

            // An activated approach is handled before the panel opens: the view-model flag is set
            // false first, so ActivateApproach runs with the flag already cleared.
            if (DataMgr.GPSFltPlan.ActiveApproach != null && DataMgr.GPSFltPlan.ActiveApproach.IsActivated)
            {
                ApproachIsActivated = false;
                ActivateApproach();
            }
            
            // The choice of airport depends on the panel's current procedure type. SID (or the
            // first-time ALL) uses the departure airport, STAR and APPR use the destination
            // airport, and any other type falls to the last branch.
            if (aptProcPanel.Visibility == Visibility.Collapsed)
            {
                // Holds the flight plan's IFR runway for the chosen airport. If it stays empty,
                // the runway chosen inside the branches is kept.
                string fltPlanRwy = "";
                if (aptProcPanel.activeProcType == "SID" || aptProcPanel.activeProcType == "ALL")
                {
                    // After this the panel is in SID mode, so the next opening, without a type
                    // change in between, takes this branch again.
                    aptProcPanel.activeProcType = "SID";
                    SelectedApt = DataMgr.GPSFltPlan.DepartureAirport;
                    
                    if (DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DepartureAirport.IFRDepartureRunway != null)
                        fltPlanRwy = DataMgr.GPSFltPlan.DepartureAirport.IFRDepartureRunway.Name;
                }
                else if (aptProcPanel.activeProcType == "STAR" || aptProcPanel.activeProcType == "APPR")
                {
                    // The destination airport is reused for both STAR and APPR, so switching
                    // between those two keeps the airport and changes only the procedure list.
                    SelectedApt = DataMgr.GPSFltPlan.DestinationAirport;

                    // Redraw Airport
                    if (aptProcPanel.airport == null || aptProcPanel.airport.IcaoCode != SelectedApt.IcaoCode)
                        aptProcPanel.airport = SelectedApt;

                    if (DataMgr.GPSFltPlan.DestinationAirport != null && DataMgr.GPSFltPlan.DestinationAirport.IFRArrivalRunway != null)
                        fltPlanRwy = DataMgr.GPSFltPlan.DestinationAirport.IFRArrivalRunway.Name;
                }
                else
                {
                    // Reached only for a type string other than SID, ALL, STAR or APPR. It sets
                    // the runway and procedures from the ATC manager instead of from the plan's
                    // IFR runway.
                    SelectedApt = DataMgr.GPSFltPlan.DestinationAirport;

                    // Redraw Airport
                    if (aptProcPanel.airport.IcaoCode != SelectedApt.IcaoCode)
                        aptProcPanel.airport = SelectedApt;

                    aptProcPanel.MapProviderName = AppSettings.MapProvider;

                    // The plan's arrival runway wins when the ATC manager has no planned arrival
                    // runway or has one at a different airport. Otherwise the ATC planned runway
                    // is shown.
                    if (DataMgr.GPSFltPlan.ArrivalRwy != null && (ATCMgr.PlannedArrivalRunway == null || ATCMgr.PlannedArrivalRunway.Airport.IcaoCode != SelectedApt.IcaoCode))
                        aptProcPanel.SelectedRwyName = DataMgr.GPSFltPlan.ArrivalRwy.Name;
                    else
                        aptProcPanel.SelectedRwyName = ATCMgr.PlannedArrivalRunway.Name;

                    aptProcPanel.activeSTAR = ATCMgr.PlannedSTAR;
                    aptProcPanel.activeAPPR = ATCMgr.PlannedApproach;
                }

                // These assignments run for every branch. The procedure fields end up holding the
                // flight plan's active SID, STAR and approach whatever was set inside the
                // branches.
                aptProcPanel.MapProviderName = AppSettings.MapProvider;
                aptProcPanel.activeSID = DataMgr.GPSFltPlan.ActiveSID;
                // Example: with departure runway "27" in the plan, the SID branch sets fltPlanRwy
                // to "27", so the panel opens on runway 27. In the fallback branch fltPlanRwy
                // stays empty, so the runway picked there is kept.
                if (!String.IsNullOrEmpty(fltPlanRwy)) aptProcPanel.SelectedRwyName = fltPlanRwy;
                if (SelectedApt != null) aptProcPanel.airport = SelectedApt;
                aptProcPanel.activeSTAR = DataMgr.GPSFltPlan.ActiveSTAR;
                aptProcPanel.activeAPPR = DataMgr.GPSFltPlan.ActiveApproach;

                aptProcPanel.Visibility = Visibility.Visible;
            }
            else
            {
                aptProcPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns true only when there is a non-empty route and the GPS plan has both a departure
        /// and a destination airport.
        /// </summary>
        private bool CanEditDepProcedures()
        {
            if (DisplayRoute.Count == 0 || DataMgr.GPSFltPlan == null || DataMgr.GPSFltPlan.DepartureAirport == null || DataMgr.GPSFltPlan.DestinationAirport == null)
                return false;

            return true;
        }

        /// <summary>
        /// Applies the same test as CanEditDepProcedures, so arrival editing also needs a departure
        /// airport.
        /// </summary>
        private bool CanEditArrProcedures()
        {
            if (DisplayRoute.Count == 0 || DataMgr.GPSFltPlan == null || DataMgr.GPSFltPlan.DepartureAirport == null || DataMgr.GPSFltPlan.DestinationAirport == null)
                return false;

            return true;
        }

        /// <summary>
        /// Routes the panel's property-change notifications. Runway-forcing changes re-run the
        /// force-runway logic, a runway selection is copied into the plan, and a type switch moves
        /// the panel to the matching airport.
        /// </summary>
        private void onAptProcPanel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // ForceRwy and the two assigned-runway strings all go through the same handler,
                // which reads the runway from the combo box and not from the event arguments.
                case "ForceRwy":
                    onAptProcPanelForceRwyBtn_Clicked(sender, new RoutedEventArgs());
                    break;

                case "AssignedDepRwyStr":
                    onAptProcPanelForceRwyBtn_Clicked(sender, new RoutedEventArgs());
                    break;

                case "AssignedArrRwyStr":
                    onAptProcPanelForceRwyBtn_Clicked(sender, new RoutedEventArgs());
                    break;

                // The panel's airport decides which end of the flight is updated by comparing ICAO
                // codes. The departure is tested first, so when departure and destination are the
                // same airport, a runway change updates the departure side only.
                case "SelectedRunway":
                    if (aptProcPanel.airport != null && DataMgr.GPSFltPlan.DepartureAirportICAO == aptProcPanel.airport.IcaoCode)
                    {
                        DataMgr.GPSFltPlan.ActiveSID = aptProcPanel.activeSID;
                        // The runway is looked up by the panel's selected name on the departure
                        // airport, and that result becomes both the plan runway and the ATC
                        // planned runway. It is also assigned when the ForceDepRwy setting is on.
                        DataMgr.GPSFltPlan.DepartureRwy = DataMgr.GPSFltPlan.DepartureAirport.GetRunway(aptProcPanel.SelectedRwyName);
                        ATCMgr.PlannedDepRunway = DataMgr.GPSFltPlan.DepartureRwy;
                        if (AppSettings.ForceDepRwy) ATCMgr.AssignedDepartureRunway = DataMgr.GPSFltPlan.DepartureRwy;
                    }
                    else if (aptProcPanel.airport != null && DataMgr.GPSFltPlan.DestinationAirportICAO == aptProcPanel.airport.IcaoCode)
                    {
                        // The panel's STAR and approach are copied into the plan together with the
                        // runway. They should already match the new runway before this
                        // notification arrives.
                        DataMgr.GPSFltPlan.ActiveSTAR = aptProcPanel.activeSTAR;
                        DataMgr.GPSFltPlan.ActiveApproach = aptProcPanel.activeAPPR;
                        DataMgr.GPSFltPlan.ArrivalRwy = DataMgr.GPSFltPlan.DestinationAirport.GetRunway(aptProcPanel.SelectedRwyName);
                        ATCMgr.PlannedArrivalRunway = DataMgr.GPSFltPlan.ArrivalRwy;
                        if (AppSettings.ForceArrRwy) ATCMgr.AssignedArrivalRunway = ATCMgr.PlannedArrivalRunway;
                    }
                    // This runs even when the panel's airport matches neither end of the plan, so
                    // listeners are notified whether or not anything changed.
                    RaiseNewFltPlanEvents(false, true, true);
                    break;

                case "activeProcType":
                    // A type switch shows the airport, and its plan runway, that opening the panel
                    // gives the type: SID the departure, STAR and APPR the destination.
                    Airport apt = aptProcPanel.activeProcType == "SID" ? DataMgr.GPSFltPlan.DepartureAirport : DataMgr.GPSFltPlan.DestinationAirport;
                    // Nothing happens for ALL, for a plan with no such airport, or when the panel
                    // already shows that airport object. This keeps a runway the user picked from
                    // being reset by a redundant switch.
                    if (aptProcPanel.activeProcType == "ALL" || apt == null || apt == aptProcPanel.airport) break;
                    // Setting SelectedApt too keeps the view model's selected airport the same as
                    // the panel's airport.
                    aptProcPanel.airport = SelectedApt = apt;
                    Runway rwy = aptProcPanel.activeProcType == "SID" ? apt.IFRDepartureRunway : apt.IFRArrivalRunway;
                    if (rwy != null) aptProcPanel.SelectedRwyName = rwy.Name;
                    break;
            }
        }

        /// <summary>
        /// Commits the panel's selected procedure for its current type into the GPS plan and the
        /// ATC manager. The plan is marked invalid first, and the approach overlay and
        /// approach-route button are cleared on the UI dispatcher before any procedure is written.
        /// </summary>
        private void OnAptProcPanel_LoadBtnClicked(object sender, RoutedEventArgs e)
        {
            DataMgr.GPSFltPlan.State = FltPlanState.INVALID;
            // Dispatcher.Invoke is synchronous, so the overlay is cleared before the switch below
            // changes the plan.
            Application.Current.Dispatcher.Invoke(new Action(() => { mainWindowVM.ClearApprOverlay(); MainWindowVM.mnWindow.btnApprRte.IsChecked = false; }));

            switch (aptProcPanel.activeProcType)
            {
                case "SID":
                    // With no SID selected, the load acts as an unload, so an earlier SID does not
                    // stay in the plan.
                    if (aptProcPanel.activeSID != null)
                    {
                        // Update GPSFltPlan
                        if (DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DepartureAirportICAO == aptProcPanel.airport.IcaoCode)
                        {
                            DataMgr.GPSFltPlan.ActiveSID = aptProcPanel.activeSID;
                            // The runway comes from the SID's own active runway, not from the
                            // panel's runway list.
                            DataMgr.GPSFltPlan.DepartureRwy = aptProcPanel.activeSID.ActiveRunway;

                            // Update ATC if changed
                            if (ATCMgr.PlannedSID != aptProcPanel.activeSID || ATCMgr.PlannedDepRunway.Name != aptProcPanel.SelectedRwyName)
                            {
                                ATCMgr.PlannedSID = aptProcPanel.activeSID;
                                ATCMgr.PlannedDepRunway = aptProcPanel.activeSID.ActiveRunway;

                                // Reset Fltplan status
                                DataMgr.GPSFltPlan.State = FltPlanState.INVALID;
                                FileBtnIsChecked = false;
                                IsValidated = false;
                            }

                            // Update ATC Assigned
                            if (aptProcPanel.ForceRwy)
                            {
                                ATCMgr.AssignedSID = ATCMgr.PlannedSID;
                                ATCMgr.AssignedDepartureRunway = ATCMgr.PlannedDepRunway;
                            }
                            else
                            {
                                ATCMgr.AssignedDepartureRunway = null; ATCMgr.AssignedSID = null;
                            }
                        }
                    }
                    else // something went wrong - do not load and unload procedure
                    {
                        onAptProcUnloadBtn_Clicked(sender, e);
                    }
                    break;
                case "STAR":
                    // Unlike the SID case, a missing STAR does nothing here, so the earlier STAR
                    // is kept.
                    if (aptProcPanel.activeSTAR != null)
                    {
                        // Update GPSFltPlan
                        if (DataMgr.GPSFltPlan.DestinationAirport != null && DataMgr.GPSFltPlan.DestinationAirportICAO == aptProcPanel.airport.IcaoCode)
                        {
                            DataMgr.GPSFltPlan.ArrivalRwy = aptProcPanel.activeSTAR.ActiveRunway;
                            // The arrival runway is also stored as the destination airport's user
                            // choice, so later arrival setup on that airport sees it.
                            DataMgr.GPSFltPlan.DestinationAirport.UserSelectedArrRwy = DataMgr.GPSFltPlan.ArrivalRwy;
                            DataMgr.GPSFltPlan.ActiveSTAR = aptProcPanel.activeSTAR;

                            // Update ATC if changed
                            if (ATCMgr.PlannedSTAR != aptProcPanel.activeSTAR || ATCMgr.PlannedArrivalRunway != aptProcPanel.activeSTAR.ActiveRunway)
                            {
                                ATCMgr.PlannedArrivalRunway = aptProcPanel.activeSTAR.ActiveRunway;
                                ATCMgr.PlannedSTAR = aptProcPanel.activeSTAR;

                                // Reset Fltplan status
                                DataMgr.GPSFltPlan.State = FltPlanState.INVALID;
                                FileBtnIsChecked = false;
                                IsValidated = false;
                            }
                        }

                        // Update ATC Assigned
                        if (aptProcPanel.ForceRwy)
                        {
                            ATCMgr.AssignedArrivalRunway = ATCMgr.PlannedArrivalRunway;
                            ATCMgr.AssignedSTAR = ATCMgr.PlannedSTAR;
                        }
                        else
                        {
                            ATCMgr.AssignedArrivalRunway = null; ATCMgr.AssignedSTAR = null;
                        }
                    }
                    break;
                case "APPR":
                    if (aptProcPanel.activeAPPR != null)
                    {
                        // Update GPSFltPlan
                        if (aptProcPanel.activeAPPR != null && DataMgr.GPSFltPlan.DestinationAirport != null && DataMgr.GPSFltPlan.DestinationAirportICAO == aptProcPanel.airport.IcaoCode)
                        {
                            DataMgr.GPSFltPlan.ArrivalRwy = aptProcPanel.activeAPPR.Runway;
                            DataMgr.GPSFltPlan.DestinationAirport.UserSelectedArrRwy = DataMgr.GPSFltPlan.ArrivalRwy;
                            DataMgr.GPSFltPlan.ActiveApproach = aptProcPanel.activeAPPR;

                            // Set Destination WPT
                            DataMgr.GPSFltPlan.DestinationWpt = DataMgr.GPSFltPlan.ActiveApproach.NamedWpts.Last();

                            // Update ATC if changed
                            if (ATCMgr.PlannedApproach != aptProcPanel.activeAPPR || ATCMgr.PlannedArrivalRunway != aptProcPanel.activeAPPR.Runway)
                            {
                                ATCMgr.PlannedArrivalRunway = aptProcPanel.activeAPPR.Runway;
                                ATCMgr.PlannedApproach = aptProcPanel.activeAPPR;

                                // Reset Fltplan status
                                DataMgr.GPSFltPlan.State = FltPlanState.INVALID;
                                FileBtnIsChecked = false;
                                IsValidated = false;
                            }

                            // Update ATC Assigned
                            if (aptProcPanel.ForceRwy)
                            {
                                ATCMgr.AssignedApproach = ATCMgr.PlannedApproach;
                                ATCMgr.AssignedArrivalRunway = ATCMgr.PlannedArrivalRunway;
                            }
                            else
                            {
                                ATCMgr.AssignedArrivalRunway = null; ATCMgr.AssignedApproach = null;
                            }
                        }
                    }
                    break;

            }
            // The first argument is true only here, after a load. Unload and force-runway pass all
            // false.
            RaiseNewFltPlanEvents(true, false, false);
        }

        /// <summary>
        /// Removes the procedure of the panel's current type from the GPS plan, the ATC flight
        /// plan, and both the planned and assigned ATC values. It then raises the matching
        /// Assigned...Str property so bound text refreshes.
        /// </summary>
        private void onAptProcUnloadBtn_Clicked(object sender, RoutedEventArgs e)
        {
            DataMgr.GPSFltPlan.State = FltPlanState.INVALID;

            // For any type other than SID, STAR or APPR, no procedure is removed. The plan is
            // still marked invalid and the events are still raised.
            switch (aptProcPanel.activeProcType)
            {
                case "SID":
                    if (DataMgr.GPSFltPlan != null) DataMgr.GPSFltPlan.ActiveSID = null;
                    if (DataMgr.ATCFltPlan != null) DataMgr.ATCFltPlan.ActiveSID = null;
                    ATCMgr.PlannedSID = null;
                    ATCMgr.AssignedSID = null;
                    RaisePropertyChanged("AssignedSIDStr");
                    break;
                case "STAR":
                    if (DataMgr.GPSFltPlan != null) DataMgr.GPSFltPlan.ActiveSTAR = null;
                    if (DataMgr.ATCFltPlan != null) DataMgr.ATCFltPlan.ActiveSTAR = null;
                    ATCMgr.PlannedSTAR = null;
                    ATCMgr.AssignedSTAR = null;
                    RaisePropertyChanged("AssignedSTARStr");
                    break;
                case "APPR":
                    if (DataMgr.GPSFltPlan != null) DataMgr.GPSFltPlan.ActiveApproach = null;
                    if (DataMgr.ATCFltPlan != null) DataMgr.ATCFltPlan.ActiveApproach = null;
                    ATCMgr.PlannedApproach = null;
                    ATCMgr.AssignedApproach = null;
                    // Only the approach is also cleared on the panel itself, so the panel no
                    // longer offers the removed approach for loading.
                    aptProcPanel.activeAPPR = null;
                    RaisePropertyChanged("AssignedApproachStr");
                    break;
            }
            RaiseNewFltPlanEvents(false, false, false);
        }

        /// <summary>
        /// Applies the combo box runway to the departure or arrival side, depending on the panel's
        /// type, and updates the ATC planned and assigned runway and procedures to match.
        /// </summary>
        private void onAptProcPanelForceRwyBtn_Clicked(object sender, RoutedEventArgs e)
        {
            // The combo box is expected to hold runway names as strings.
            string selectedRwy = (string)aptProcPanel.cbRwys.SelectedItem;
            if (String.IsNullOrEmpty(selectedRwy)) return;  // could be when dep or dest airport is changed

            if (aptProcPanel.activeProcType == "SID")
            {
                // User might changed departure rwy and suggested ones might not fit the plan
                if (aptProcPanel.ForceRwy)
                {
                    // In forced mode, the chosen runway becomes the departure airport's user
                    // choice and the ATC planned runway before SetUpForDeparture runs. That call
                    // is therefore given the runway name together with the force flag.
                    DataMgr.GPSFltPlan.DepartureAirport.UserSelectedDepRwy = DataMgr.GPSFltPlan.DepartureAirport.GetRunway(selectedRwy);
                    ATCMgr.PlannedDepRunway = DataMgr.GPSFltPlan.DepartureAirport.UserSelectedDepRwy;
                    DataMgr.GPSFltPlan.DepartureAirport.SetUpForDeparture(DataMgr.GPSFltPlan, true, selectedRwy, aptProcPanel.ForceRwy);

                    // ALways reset ATC Planned
                    ATCMgr.PlannedSID = aptProcPanel.activeSID;

                    // Fix ATC Assigned
                    ATCMgr.AssignedDepartureRunway = ATCMgr.PlannedDepRunway;
                    ATCMgr.AssignedSID = ATCMgr.PlannedSID;
                }
                else
                {
                    // Set up ATC RWY in plan (depending on VFR/IFR Fltplan)
                    DataMgr.GPSFltPlan.DepartureAirport.UserSelectedDepRwy = null;
                    ATCMgr.PlannedDepRunway = null;
                    ATCMgr.PlannedSID = null;
                    ATCMgr.AssignedDepartureRunway = null;
                    ATCMgr.AssignedSID = null;

                    DataMgr.GPSFltPlan.DepartureAirport.SetUpForDeparture(DataMgr.GPSFltPlan, true, "", false);

                    // For IFR plans the IFR departure runway is planned but not assigned. For VFR
                    // plans the VFR departure runway is both planned and assigned, and there is no
                    // SID.
                    if (DataMgr.GPSFltPlan.Type == FltPlanType.IFR)
                    {
                        ATCMgr.PlannedDepRunway = DataMgr.GPSFltPlan.DepartureAirport.IFRDepartureRunway;
                        ATCMgr.AssignedDepartureRunway = null;
                        ATCMgr.PlannedSID = ATCMgr.AssignedSID;
                        ATCMgr.AssignedSID = null;
                    }
                    else
                    {
                        ATCMgr.PlannedDepRunway = DataMgr.GPSFltPlan.DepartureAirport.VFRDepartureRunway;
                        ATCMgr.AssignedDepartureRunway = ATCMgr.PlannedDepRunway;
                        ATCMgr.PlannedSID = null;
                        ATCMgr.AssignedSID = null;
                    }
                }
                if (ATCMgr.PlannedDepRunway != null) aptProcPanel.SelectedRwyName = ATCMgr.PlannedDepRunway.Name;  // will raise an event

            }
            else if (aptProcPanel.activeProcType == "STAR" || aptProcPanel.activeProcType == "APPR")
            {
                // User might changed arrival rwy and suggested ones might not fit the plan
                if (!String.IsNullOrEmpty(selectedRwy))
                {
                    // The arrival runway is stored as the user's choice whether or not ForceRwy is
                    // on. Only the assigned values below depend on the flag.
                    DataMgr.GPSFltPlan.DestinationAirport.UserSelectedArrRwy = DataMgr.GPSFltPlan.DestinationAirport.GetRunway(selectedRwy);
                    ATCMgr.PlannedArrivalRunway = DataMgr.GPSFltPlan.DestinationAirport.UserSelectedArrRwy;
                    DataMgr.GPSFltPlan.DestinationAirport.SetUpForArrival(DataMgr.GPSFltPlan, true, selectedRwy, aptProcPanel.ForceRwy);  // Recalculate this rwy transitions etc. and update TABs

                    // The STAR and approach are kept only if one of them uses the chosen runway.
                    // Example: with an approach to runway "27" and a STAR ending on "27", picking
                    // "09" clears both; picking "27" keeps both in the ATC plan.
                    if (DataMgr.GPSFltPlan.DestinationAirport.UserSelectedArrRwy != null &&
                        ((aptProcPanel.activeAPPR != null && DataMgr.GPSFltPlan.DestinationAirport.UserSelectedArrRwy.Name == aptProcPanel.activeAPPR.Runway.Name) ||
                        (aptProcPanel.activeSTAR != null && DataMgr.GPSFltPlan.DestinationAirport.UserSelectedArrRwy.Name == aptProcPanel.activeSTAR.ActiveRunway.Name)))
                    {
                        ATCMgr.PlannedSTAR = aptProcPanel.activeSTAR;
                        ATCMgr.PlannedApproach = aptProcPanel.activeAPPR;
                    }
                    else
                    {
                        // Reset procedures unless ActiveRwy fits them!
                        DataMgr.GPSFltPlan.ActiveApproach = null;
                        DataMgr.GPSFltPlan.ActiveSTAR = null;
                        ATCMgr.PlannedSTAR = null;
                        ATCMgr.PlannedApproach = null;
                        ATCMgr.AssignedSTAR = null;
                        ATCMgr.AssignedApproach = null;
                    }

                    // Fix ATC Assigned
                    if (aptProcPanel.ForceRwy)
                    {
                        ATCMgr.AssignedArrivalRunway = ATCMgr.PlannedArrivalRunway;
                        ATCMgr.AssignedSTAR = ATCMgr.PlannedSTAR;
                        ATCMgr.AssignedApproach = ATCMgr.PlannedApproach;
                    }
                    else
                    {
                        ATCMgr.AssignedArrivalRunway = null;
                        ATCMgr.AssignedSTAR = null;
                        ATCMgr.AssignedApproach = null;
                    }
                }
            }

            RaiseNewFltPlanEvents(false, false, false);
        }

        /// <summary>
        /// Back and Close both only hide the panel; nothing already written to the plan is undone.
        /// </summary>
        private void onAptProcPanelBackBtn_Clicked(object sender, RoutedEventArgs e)
        {
            aptProcPanel.Visibility = Visibility.Collapsed;
        }

        private void onAptProcPanelCloseBtn_Clicked(object sender, RoutedEventArgs e)
        {
            aptProcPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the procedure detail fly-in without loading anything.
        /// </summary>
        private void onAptProcDetailBackBtn_Clicked(object sender, RoutedEventArgs e) // back button in Procedure TAB
        {
            aptProcDetailPanelFlyIn.FlyOut();
        }

        /// <summary>
        /// Loads the procedure shown in the detail panel into the GPS plan, together with the
        /// chosen transition and, for SID and STAR, the runway. The selections are also kept in
        /// fields.
        /// </summary>
        private void onAptProcDetailLoadBtn_Clicked(object sender, RoutedEventArgs e)  // load button in Procedure TAB
        {
            selectedTransitionName = aptProcDetailPanel.SelectedTransitionName;
            selectedRwyName = aptProcDetailPanel.SelectedRunwayName;

            switch (aptProcDetailPanel.ProcedureType)
            {
                // Approaches take only the transition name; their runway is not set here. The
                // destination waypoint becomes the approach's last named waypoint, as in the panel
                // load.
                case "APPR":
                    DataMgr.GPSFltPlan.ActiveApproach = aptProcDetailPanel.approach;
                    DataMgr.GPSFltPlan.ActiveApproach.ActiveTransitionName = selectedTransitionName;
                    DataMgr.GPSFltPlan.DestinationWpt = DataMgr.GPSFltPlan.ActiveApproach.NamedWpts.Last();
                    break;

                case "STAR":
                    DataMgr.GPSFltPlan.ActiveSTAR = aptProcDetailPanel.star;
                    DataMgr.GPSFltPlan.ActiveSTAR.ActiveTransitionName = selectedTransitionName;
                    DataMgr.GPSFltPlan.ActiveSTAR.ActiveRunwayName = selectedRwyName;
                    break;

                case "SID":
                    DataMgr.GPSFltPlan.ActiveSID = aptProcDetailPanel.sid;
                    DataMgr.GPSFltPlan.ActiveSID.ActiveTransitionName = selectedTransitionName;
                    DataMgr.GPSFltPlan.ActiveSID.ActiveRunwayName = selectedRwyName;
                    break;
            }

            // The detail panel flies out after loading, whichever type was loaded.
            aptProcDetailPanelFlyIn.FlyOut();
        }
        #endregion EditProcedures

        /// <summary>
        /// Only marks the plan invalid.
        /// </summary>
        private void btnFltPlanAutoRoute_Click(object sender, RoutedEventArgs e)
        {
            DataMgr.GPSFltPlan.State = FltPlanState.INVALID;
        }

        #region BtnClicked
        /// <summary>
        /// Toggles the approach detail fly-in for the approach passed as sender, so the sender must
        /// be an Approach. The panel is created once, with zero width, inside the flight plan
        /// panel's grid.
        /// </summary>
        private void OnApproachBtn_Clicked(object sender, EventArgs e)
        {
            if (aptProcDetailPanel == null)
            {
                aptProcDetailPanel = new AptProcDetailPanel(this.SelectedApt);
                aptProcDetailPanelFlyIn = new ControlFlyIn();
                aptProcDetailPanel.btnBack.Click += new RoutedEventHandler(onAptProcDetailBackBtn_Clicked);
                aptProcDetailPanel.btnLoad.Click += new RoutedEventHandler(onAptProcDetailLoadBtn_Clicked);

                // A zero width is the closed marker used by the toggle below, so the new panel
                // counts as closed.
                aptProcDetailPanel.Width = 0;
                aptProcDetailPanel.Margin = new Thickness(0, 0, 0, 0);
                aptProcDetailPanel.HorizontalAlignment = HorizontalAlignment.Left;
                aptProcDetailPanel.VerticalAlignment = VerticalAlignment.Top;
                fltPlanPanel.gridMain.Children.Add(aptProcDetailPanel);
            }

            // The type is set before the width test, so the detail panel is in APPR mode even when
            // the click closes it.
            aptProcDetailPanel.ProcedureType = "APPR";

            // A zero width means the panel is hidden: the selected airport and approach are loaded
            // and it flies in. Any other width makes this click close it.
            if (aptProcDetailPanel.Width == 0)
            {    
                aptProcDetailPanel.airport = this.SelectedApt;
                aptProcDetailPanel.approach = (Approach)sender;
                this.selectedAppr = aptProcDetailPanel.approach;
                aptProcDetailPanelFlyIn.FlyIn(fltPlanPanel, aptProcDetailPanel, FlyInFromLocation.CENTER, 475, 250);
            }
            else
            {
                aptProcDetailPanelFlyIn.FlyOut();
            }
        }
        #endregion
    }
}
