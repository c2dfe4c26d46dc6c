/*
 * Handles the flight plan screen's waypoint editing and file commands. It opens a keyboard panel
 * to enter waypoints, moves the selected waypoint up or down, deletes it, and shows the export,
 * import and print panels. Each panel is built on first use, added to the main window's grid and
 * then toggled: a Height of 0 is read as hidden, so the next call flies it in, and otherwise it
 * flies out. Edits go to DataMgr.GPSFltPlan, set its State to Changed and call
 * RaiseNewFltPlanEvents. Waypoints named "TOD Pt" are cleared before reordering, and CanMoveWpt
 * excludes them from being moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using WelmeDor.Panels.FltPlanPanels;
using WelmeDor.Panels.Keyboards;
using WelmeDor.Map;
using WelmeDor.Utilities;

using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.ViewModel
{
    public partial class FltPlanVM : VMBase
    {
        #region Waypoint Entry Panel

        /// <summary>
        /// Toggles the waypoint keyboard. The first call makes sure a flight plan exists, sets its
        /// type from the VFR check box, builds the panel at Height 0 and wires its Back and Accept
        /// buttons. The panel and its fly-in helper are then reused, so the plan type is set only
        /// on that first call.
        /// </summary>
        private void AddWpt()
        {
            P2ADataLinq.Data.GeoPoint pt = null;

            if (wptEntryPanel == null)
            {
                if (DataMgr.GPSFltPlan == null)
                    CreateNewGPSFltPlan();

                DataMgr.GPSFltPlan.Type = (VFRisChecked == true) ? FltPlanType.VFR : FltPlanType.IFR;

                wptEntryPanel = new WptKeyboard { Height = 0, Margin = new Thickness(10, 10, 10, 10) };
                wptEntryPanel.HorizontalAlignment = HorizontalAlignment.Right;
                wptEntryPanel.VerticalAlignment = VerticalAlignment.Bottom;
                wptEntryPanel.btnBack.Click += onWptEntryPanelBackBtnClicked;
                wptEntryPanel.btnAccept.Click += onWptEntryPanelAcceptBtnClicked;
                MainWindowVM.mnWindow.gridMain.Children.Add(wptEntryPanel);
                wptEntryFlyIn = new ControlFlyIn();
            }

            // Zero height means the panel is hidden, so it is opened. Its Position is seeded with
            // the last route point if the route has any, otherwise the aircraft position when
            // known, otherwise the map centre.
            if (wptEntryPanel.Height == 0)
            {
                if (DataMgr.GPSFltPlan.route.Count() > 0)
                    pt = DataMgr.GPSFltPlan.route.Last().Position;
                else if (DataMgr.userAcft != null && !DataMgr.userAcft.Position.IsEmpty)
                    pt = DataMgr.userAcft.Position;
                else
                    pt = new P2ADataLinq.Data.GeoPoint(map.Position.Lat, map.Position.Lng);

                wptEntryPanel.Visibility = Visibility.Visible;
                wptEntryPanel.Position = pt;
                wptEntryPanel.txtValue.Clear();
                wptEntryPanel.txtValue.Focus();

                double width = 380;
                // Flies in from the bottom middle of the flight plan panel at 380 wide by 150
                // high.
                wptEntryFlyIn.FlyIn(fltPlanPanel, wptEntryPanel, FlyInFromLocation.BottomMiddle, width, 150, false, false);
            }
            else
            {
                wptEntryFlyIn.FlyOut();
                wptEntryPanel.Visibility = Visibility.Collapsed;
            }

            return;
        }

        /// <summary>
        /// The command is enabled only once a flight plan exists, even though AddWpt itself can
        /// create one.
        /// </summary>
        private bool CanAddWpt()
        {
            return (P2ADataLinq.Data.DataMgr.GPSFltPlan != null);
        }
        #endregion
        #region Up/down route commands

        /// <summary>
        /// Moves the selected waypoint one place earlier. TOD points are cleared from the route,
        /// and from DisplayRoute on the UI thread, before the index is taken. For example, a
        /// waypoint at index 3 is removed and reinserted at 2, and NextWpt is then set to the entry
        /// now at index 2.
        /// </summary>
        private void WptUp()
        {
            if (SelectedWpt.PreviousWaypoint != null)
            {
                DataMgr.GPSFltPlan.route.RemoveTOD();

                // Dispatcher.Invoke runs the removal synchronously on the UI thread. ToList copies
                // the matches so removing them does not change the sequence being enumerated.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (Wpt wpt in DisplayRoute.Where(w => w.Identifier == "TOD Pt").ToList())
                        DisplayRoute.Remove(wpt);
                });

                int pos = DataMgr.GPSFltPlan.route.Wpts.IndexOf(SelectedWpt);
                // A pos of 0 means the waypoint is already first, and -1 means it is not in
                // route.Wpts. In either case nothing moves, but the plan is still marked changed
                // and events are raised.
                bool moved = pos > 0;
                if (moved)
                {
                    DataMgr.GPSFltPlan.route.Remove(SelectedWpt);
                    DataMgr.GPSFltPlan.route.Insert(pos - 1, SelectedWpt);
                }
                DataMgr.GPSFltPlan.State = FltPlanState.Changed;
                RaiseNewFltPlanEvents(false, false, false);
                if (moved)
                    NextWpt = DataMgr.GPSFltPlan.route.Wpts[pos - 1];
            }
        }
        /// <summary>
        /// Moves the selected waypoint one place later. Like WptUp, it calls RemoveTOD, and it also
        /// unlinks a following TOD point by hand.
        /// </summary>
        private void WptDown()
        {
            if (SelectedWpt.NextWaypoint != null)
            {
                DataMgr.GPSFltPlan.route.RemoveTOD();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (Wpt wpt in DisplayRoute.Where(w => w.Identifier == "TOD Pt").ToList())
                        DisplayRoute.Remove(wpt);
                });

                // When the next entry is a TOD point, the selected waypoint's forward link skips
                // to the entry after it. That entry's back link is pointed at the selected
                // waypoint if it still refers to a TOD point.
                if (SelectedWpt.NextWaypoint.Identifier == "TOD Pt")
                {
                    SelectedWpt.NextWaypoint = SelectedWpt.NextWaypoint.NextWaypoint;
                    if (SelectedWpt.NextWaypoint.PreviousWaypoint.Identifier == "TOD Pt")
                        SelectedWpt.NextWaypoint.PreviousWaypoint = SelectedWpt;
                }

                int pos = DataMgr.GPSFltPlan.route.Wpts.IndexOf(SelectedWpt);
                // Moves only when the waypoint was found and is not last. In a 5-entry route, pos
                // 4 or -1 leaves the order alone, while pos 2 is removed and reinserted at 3, and
                // NextWpt becomes the entry at 3.
                bool movedDown = pos < (DataMgr.GPSFltPlan.route.Count() - 1) && pos > -1;
                if (movedDown)
                {
                    DataMgr.GPSFltPlan.route.Remove(SelectedWpt);
                    DataMgr.GPSFltPlan.route.Insert(pos + 1, SelectedWpt);
                }
                DataMgr.GPSFltPlan.State = FltPlanState.Changed;
                RaiseNewFltPlanEvents(false, false, false);
                if (movedDown)
                    NextWpt = DataMgr.GPSFltPlan.route.Wpts[pos + 1];
            }
        }

        /// <summary>
        /// Up/down is enabled only for a non-TOD waypoint owned by the main route or a SID/STAR.
        /// Waypoints with any other owner type are excluded.
        /// </summary>
        private bool CanMoveWpt()
        {
            return (DataMgr.GPSFltPlan != null &&
                SelectedWpt != null &&
                SelectedWpt.Identifier != "TOD Pt" &&
                (SelectedWpt.OwnerType == WptOwnerType.MainRoute || SelectedWpt.OwnerType == WptOwnerType.SidOrStar));
        }
        #endregion
        #region Waypoint Entry Panel

        /// <summary>
        /// Unlike the toggle in AddWpt, Back only calls FlyOut and leaves Visibility unchanged.
        /// </summary>
        private void onWptEntryPanelBackBtnClicked(object sender, RoutedEventArgs e)
        {
            wptEntryFlyIn.FlyOut();
        }

        /// <summary>
        /// Resolves the entry into a Wpt and hands it to the plan. A waypoint picked from the
        /// panel's list is used as is. Otherwise the typed text is read as a 7-character
        /// coordinate, a 4-character airport code, or a navaid or fix identifier. The panel is not
        /// flown out here, so several waypoints can be entered in a row.
        /// </summary>
        private void onWptEntryPanelAcceptBtnClicked(object sender, RoutedEventArgs e)
        {
            // With neither a list selection nor typed text there is nothing to add.
            if (wptEntryPanel.selectedWpt == null && String.IsNullOrEmpty(wptEntryPanel.txtValue.Text))
                return;

            if (DataMgr.GPSFltPlan == null)
                CreateNewGPSFltPlan();

            // The plan is marked changed and given the current aircraft profile before the input
            // is checked, so this happens even when the entry turns out to be invalid.
            DataMgr.GPSFltPlan.State = FltPlanState.Changed;
            DataMgr.GPSFltPlan.acftProfile = P2ADataLinq.AircraftProfileMgr.CurrentAcftProfile;

            Wpt newWpt = null;

            if (wptEntryPanel.selectedWpt == null)
            {
                string input = wptEntryPanel.txtValue.Text;

                if (input.Length == 7)      // XXN/SXXXE/W format lat/lon, includes global coordinates
                {
                    bool validCoordinates = true;
                    string latString = "";
                    string lonString = "";

                    // For input 45N075W, index 2 is N, so latString is "45". The last character W
                    // makes lonString "-075". These parse to 45 and -75. Any other letter at index
                    // 2 or at the end marks the input invalid.
                    if (input[2] == 'N')    // Do Lat
                        latString = input.Substring(0, 2);
                    else if (input[2] == 'S')
                        latString = "-" + input.Substring(0, 2);
                    else
                        validCoordinates = false;

                    if (input.Last() == 'E') // Do Lon
                        lonString = input.Substring(3, 3);
                    else if (input.Last() == 'W')
                        lonString = "-" + input.Substring(3, 3);
                    else
                        validCoordinates = false;

                    // Parsing runs even after a bad hemisphere letter. An empty string fails
                    // TryParse, so the result stays invalid, and non-numeric digits fail the same
                    // way.
                    bool latParsed = int.TryParse(latString, out int latValue);
                    bool lonParsed = int.TryParse(lonString, out int lonValue);
                    if (!latParsed || !lonParsed)
                        validCoordinates = false;

                    // Invalid coordinates leave newWpt null, so nothing is added and no message is
                    // shown.
                    if (validCoordinates)
                    {
                        // Could be an actual Fix, with extended version of coordinates
                        P2ADataLinq.DataModel.NavFix target = DataMgr.GetNavFix(new GeoPoint(latValue, lonValue));
                        // A nav fix found at the whole-degree point becomes the waypoint.
                        // Otherwise a Coordinate waypoint is made with the raw input as identifier
                        // and name. Either way it is joined Direct.
                        if (target == null)
                            newWpt = new Wpt() { Type = P2ADataLinq.P2AEnums.WptType.Coordinate, Identifier = input, Name = input, Position = new GeoPoint(latValue, lonValue) };
                        else
                            newWpt = new Wpt(target);
                        newWpt.ViaType = RouteVia.Direct;
                    }
                }
                else if (input.Length == 4 && DataMgr.GetAirport(input) != null) // This is an airport
                    newWpt = new Wpt(DataMgr.GetAirport(input));
                else // This is not an airport, could be an intersection or Vor
                {
                    // Reference point for looking up the identifier: the last route point, then
                    // the aircraft position, then the departure airport, then the map centre.
                    GeoPoint pt = null;
                    if (DataMgr.GPSFltPlan.route.Count() > 0)
                        pt = DataMgr.GPSFltPlan.route.Last().Position;
                    else if (DataMgr.userAcft != null && !DataMgr.userAcft.Position.IsEmpty)
                        pt = DataMgr.userAcft.Position;
                    else if (DataMgr.GPSFltPlan.DepartureAirport != null)
                        pt = DataMgr.GPSFltPlan.DepartureAirport.Position;
                    else
                        pt = new P2ADataLinq.Data.GeoPoint(map.Position.Lat, map.Position.Lng);

                    P2ADataLinq.DataModel.NavFix target = null;

                    // Three-character input is matched by prefix around pt. More than one match is
                    // treated as ambiguous, and the handler returns without adding anything or
                    // showing a message. Inputs of any other length use the nearest fix with that
                    // identifier.
                    if (input.Length == 3)
                    {
                        List<P2ADataLinq.DataModel.NavFix> navfixes = DataMgr.GetNavFixesStartingWith(input, pt, 4);
                        if (navfixes.Count > 1)
                            return;
                        else if (navfixes.Count == 1)
                            target = navfixes[0];
                    }
                    else
                        target = DataMgr.GetNearestNavFix(input, pt);

                    if (target != null)
                        newWpt = new Wpt(target);
                    else // Invalid code entered.
                    {
                        MessageBox.Show("The waypoint you entered does not exist in the database.  Please check the identifier and try again.", "Invalid Identifier entered.", MessageBoxButton.OK);
                        return;
                    }
                }
            }
            else
                newWpt = wptEntryPanel.selectedWpt; // We selected a navfix, airport or user waypoint from the list

            // The waypoint goes to the plan's AddWpt with AirwayType.None. Clearing selectedWpt
            // matters because the check above uses it, so a stale pick would otherwise be added
            // again on the next Accept regardless of the typed text.
            if (newWpt != null)
            {
                DataMgr.GPSFltPlan.AddWpt(newWpt, AirwayType.None);
                wptEntryPanel.selectedWpt = null;
                RaiseNewFltPlanEvents(true, true, false);
            }
        }
        #endregion
        #region Delete waypoint
        /// <summary>
        /// This method deletes the waypoint from both the Route and the DisplayRoute collections
        /// It checks to see if the waypoint is an airport and resets the appropriate departure or 
        /// destination airport values
        /// </summary>
        private void DeleteWpt()
        {
            // Returns when the selection index is outside DisplayRoute. If the selected row is a
            // TOD point, the row after it is deleted instead.
            if (SelectedDisplayRteIndex < 0 || SelectedDisplayRteIndex > DisplayRoute.Count - 1)
                return;

            int index = SelectedDisplayRteIndex;
            SelectedWpt = DisplayRoute[index];
            if (SelectedWpt.Identifier.ToUpper() == "TOD PT")
            {
                index++;
                SelectedWpt = DisplayRoute[index];
            }
            DeleteWpt(SelectedWpt);
            RaiseNewFltPlanEvents(false, false, false);
        }
        /// <summary>
        /// An airport or outer marker clears the destination when its identifier starts with the
        /// destination ICAO and its first DisplayRoute match is the last row. It clears the
        /// departure when it starts with the departure ICAO and its first match is row 0. Otherwise
        /// both airports stay set. The waypoint leaves route only for main-route or SID/STAR
        /// owners, but is always removed from DisplayRoute and FullRoute.
        /// </summary>
        private void DeleteWpt(Wpt w)
        {
            if (w.Type == WptType.Airport || w.Type == WptType.OutermarkerWithElevation)
            {
                if (w.Identifier.StartsWith(DataMgr.GPSFltPlan.DestinationAirportICAO)
                    && DataMgr.GPSFltPlan.DisplayRoute.ToList().FindIndex(x => x.Identifier == w.Identifier) == DataMgr.GPSFltPlan.DisplayRoute.Count - 1)
                {
                    DataMgr.GPSFltPlan.DestinationAirport = null;
                }
                else if (w.Identifier.StartsWith(DataMgr.GPSFltPlan.DepartureAirportICAO)
                    && DataMgr.GPSFltPlan.DisplayRoute.ToList().FindIndex(x => x.Identifier == w.Identifier) == 0)
                {
                    DataMgr.GPSFltPlan.DepartureAirport = null;
                }
            }

            if (w != null)
                if (w.OwnerType == WptOwnerType.MainRoute || w.OwnerType == WptOwnerType.SidOrStar)
                    DataMgr.GPSFltPlan.route.Remove(w);

            DataMgr.GPSFltPlan.DisplayRoute.Remove(w);
            DataMgr.GPSFltPlan.FullRoute.Remove(w);
            DataMgr.GPSFltPlan.State = FltPlanState.Changed;
        }

        /// <summary>
        /// Enabled when a plan exists, DisplayRoute has rows and a waypoint is selected. The delete
        /// itself works from SelectedDisplayRteIndex.
        /// </summary>
        private bool CanDeleteWpt()
        {
            return (DataMgr.GPSFltPlan != null && DisplayRoute.Count > 0 && SelectedWpt != null);
        }
        #endregion


        #region Export/Import/Print commands



        #region Export Commands
        /// <summary>
        /// The setter ignores an equal value, so PropertyChanged fires only on a real change. The
        /// import and print command properties below follow the same pattern.
        /// </summary>
        public VMCommand ExportFltPlanCommand
        {
            get
            {
                return _ExportFltPlanCommand;
            }

            set
            {
                if (Equals(_ExportFltPlanCommand, value))
                    return;

                _ExportFltPlanCommand = value;
                RaisePropertyChanged("ExportFltPlanCommand");
            }
        }

        /// <summary>
        /// Toggles the export panel, which is built once with its saved folder names loaded. On
        /// opening, the base file name is the departure and destination ICAO codes joined with no
        /// separator, so ABCD and WXYZ give ABCDWXYZ. On closing, folder names are saved before the
        /// panel flies out.
        /// </summary>
        private void ExportFltPlan()
        {
            if (fltPlanExportPanel == null)
            {
                fltPlanExportPanel = new FltPlanExportPanel();
                fltPlanExportPanel.Height = 0;
                fltPlanExportPanel.Width = 600;
                fltPlanExportPanel.HorizontalAlignment = HorizontalAlignment.Right;
                fltPlanExportPanel.VerticalAlignment = VerticalAlignment.Bottom;
                fltPlanExportPanel.Margin = new Thickness(0, 0, 50, 10);
                fltPlanExportPanel.btnBack.Click += onExportPanelBackBtnClicked;
                fltPlanExportPanel.btnExportFile.Click += onExportPanelExportBtnClicked;
                fltPlanExportPanel.LoadFolderNames();

                MainWindowVM.mnWindow.gridMain.Children.Add(fltPlanExportPanel);
                fltPlanExportFlyIn = new ControlFlyIn();
            }

            if (fltPlanExportPanel.Height == 0)
            {
                fltPlanExportPanel.Visibility = Visibility.Visible;
                fltPlanExportPanel.txtBaseFileName.Text = DataMgr.GPSFltPlan.DepartureAirportICAO + DataMgr.GPSFltPlan.DestinationAirportICAO;

                double height = 250;
                double width = 325;
                fltPlanExportFlyIn.FlyIn(fltPlanPanel, fltPlanExportPanel, FlyInFromLocation.BottomMiddle, width, height, false, false);
            }
            else
            {
                fltPlanExportPanel.SaveFolderNames();
                fltPlanExportFlyIn.FlyOut();
                fltPlanExportPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Export is offered only when both departure and destination airports are set.
        /// </summary>
        private bool CanExportFltPlan()
        {
            return (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DestinationAirport != null);
        }
        #endregion
        #region Import Commands
        public VMCommand ImportFltPlanCommand
        {
            get
            {
                return _ImportFltPlanCommand;
            }

            set
            {
                if (Equals(_ImportFltPlanCommand, value))
                    return;

                _ImportFltPlanCommand = value;
                RaisePropertyChanged("ImportFltPlanCommand");
            }
        }

        /// <summary>
        /// Marks any current plan as changed, then toggles the import panel. The panel is built
        /// once with the main window VM and this VM, and its file and SIMBrief buttons are wired.
        /// Import messages are cleared on every call, whether opening or closing.
        /// </summary>
        private void ImportFltPlan()
        {
            if (DataMgr.GPSFltPlan != null)
                DataMgr.GPSFltPlan.State = FltPlanState.Changed;

            if (fltPlanImportPanel == null)
            {
                fltPlanImportPanel = new FltPlanImportPanel(mainWindowVM, this);
                fltPlanImportPanel.Width = 600;
                fltPlanImportPanel.Height = 0;
                fltPlanImportPanel.HorizontalAlignment = HorizontalAlignment.Right;
                fltPlanImportPanel.VerticalAlignment = VerticalAlignment.Bottom;
                fltPlanImportPanel.Margin = new Thickness(0, 0, 50, 10);
                fltPlanImportPanel.btnBack.Click += onImportPanelBackBtnClicked;
                fltPlanImportPanel.btnImportFile.Click += onImportPanelImportBtnClicked;
                fltPlanImportPanel.btnImportSIMBrief.Click += onImportSIMBriefBtnClicked;
                MainWindowVM.mnWindow.gridMain.Children.Add(fltPlanImportPanel);
                fltPlanImportFlyIn = new ControlFlyIn();
            }
            fltPlanImportPanel.lblImportMessages.Text = null;

            if (fltPlanImportPanel.Height == 0)
            {
                fltPlanImportPanel.Visibility = Visibility.Visible;

                // HidePilotId is refreshed from AppSettings each time the panel opens.
                HidePilotId = P2ADataLinq.AppSettings.HidePilotId;

                double height = 250;
                double width = 450;
                fltPlanImportFlyIn.FlyIn(fltPlanPanel, fltPlanImportPanel, FlyInFromLocation.BottomMiddle, width, height, false, false);
            }
            else
            {
                fltPlanImportFlyIn.FlyOut();
                // Height is reset to 0 here because the toggle test above reads it, so the next
                // call opens the panel again.
                fltPlanImportPanel.Height = 0;
                fltPlanImportPanel.Visibility = Visibility.Collapsed;
            }
        } 
        private bool CanImportFltPlan()
        {
            // Always allow importing
            return true;
        }
        #endregion
        #region Print Commands
        public VMCommand PrintFltPlanCommand
        {
            get
            {
                return _PrintFltPlanCommand;
            }

            set
            {
                if (Equals(_PrintFltPlanCommand, value))
                    return;

                _PrintFltPlanCommand = value;
                RaisePropertyChanged("PrintFltPlanCommand");
            }
        }
        /// <summary>
        /// Prints the full route without Leg entries, and prints nothing if fewer than two remain.
        /// CanPrintFltPlan counts FullRoute including legs, so the command can be enabled yet print
        /// nothing.
        /// </summary>
        private void PrintFltPlan()
        {
            var data = DataMgr.GPSFltPlan.FullRoute.Where(w => w.Type != P2ADataLinq.P2AEnums.WptType.Leg).ToList();
            if (data.Count < 2)
                return;

            List<string> title = new List<string>();
            // The first title line is the ICAO pair. The second holds the airport names, with an
            // empty name for a missing airport.
            title.Add(DataMgr.GPSFltPlan.DepartureAirportICAO + " - " + DataMgr.GPSFltPlan.DestinationAirportICAO);
            title.Add((DataMgr.GPSFltPlan.DepartureAirport != null ? DataMgr.GPSFltPlan.DepartureAirport.Name : "") + " - " + (DataMgr.GPSFltPlan.DestinationAirport != null ? DataMgr.GPSFltPlan.DestinationAirport.Name : ""));

            PrintDataGrid.PrintFPL(data, title, new List<string> { "Waypoint", "Via", "Track", "Dist", "Spd Rest", "Plan GS", "ETE", "Alt Rest", "Plan ALt" });
            return;
        }
        private bool CanPrintFltPlan()
        {
            return (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.FullRoute != null && DataMgr.GPSFltPlan.FullRoute.Count() > 1);
        }
        #endregion
        #region Helper methods
        #region Export Flt Plan Panel
        /// <summary>
        /// Same steps as the closing branch of ExportFltPlan: folder names are saved, then the
        /// panel flies out and is collapsed.
        /// </summary>
        private void onExportPanelBackBtnClicked(object sender, RoutedEventArgs e)
        {
            fltPlanExportPanel.SaveFolderNames();
            fltPlanExportFlyIn.FlyOut();
            fltPlanExportPanel.Visibility = Visibility.Collapsed;
        }
        #endregion

        #endregion

        #endregion
    }
}
