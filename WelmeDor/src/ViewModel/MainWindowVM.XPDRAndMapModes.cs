/*
 * Connects the main window's radio panel and map mode buttons to the simulator radio stack and the
 * map. Clicks arrive as a button-name string and are routed by switch. They swap COM and NAV
 * frequencies, open shared fly-in entry panels, or step the transponder through its modes. Map
 * commands draw navaids, airspaces and the taxi route onto overlays, or change the GPS flight plan
 * from the last right-click position. Bindable properties skip equal values and raise
 * RaisePropertyChanged otherwise. The entry panels are created once, on first use, and a Height of
 * 0 marks a panel as closed.
 */
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using System.Runtime.CompilerServices;
using P2ADataLinq.Licensing;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using WelmeDor.Forms;
using WelmeDor.Map;
using WelmeDor.Panels;
using WelmeDor.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Path = System.Windows.Shapes.Path;

namespace WelmeDor.ViewModel
{
    public partial class MainWindowVM : VMBase
    {
        private void ComNavXPDRBtnsClicked(object param)
        {
            // The parameter is cast to string, so anything other than a string or null throws an
            // InvalidCastException. Names that match no case fall through without doing anything.
            switch ((string)param)
            {
                case "btnComActive":
                    radioStack.SwapComFreq();
                    // The tone plays only after the swap, and only when the app setting is on.
                    if (AppSettings.PlayComRadioSwapTone)
                        SoundMgr.PlayRadioSwapTone();
                    break;
                case "btnMonComActive":
                    radioStack.SwapMonitorComFreq();
                    if (AppSettings.PlayComRadioSwapTone)
                        SoundMgr.PlayRadioSwapTone();
                    break;
                case "btnComMonitor":
                    // Passes null rather than a pressed state.
                    MonitorBtnIsPressed(null);
                    break;
                case "btnNavActive":
                    radioStack.SwapNavFreq();
                    break;
                case "btnComChannel":
                    radioStack.SwapComChannel();
                    break;
                case "btnMonComChannel":
                    radioStack.SwapComChannel();
                    break;
                case "btnNavChannel":
                    radioStack.SwapNavChannel();
                    break;
                case "btnComStby":
                    // One panel serves the COM, monitor COM and NAV standby buttons. Its click
                    // handlers are attached only inside this null check, so they are never
                    // attached twice.
                    if (comNavPanel == null)
                    {
                        comNavPanel = new ComNavPanel();
                        comNavPanel.btnBack.Click += onComNavPanelBackBtn_Clicked;
                        comNavPanel.btnAccept.Click += onComNavPanelAcceptBtn_Clicked;
                        comNavPanel.Height = 0;
                        comNavPanel.Margin = new Thickness(80, 140, 0, 0);
                        comNavPanel.HorizontalAlignment = HorizontalAlignment.Left;
                        comNavPanel.VerticalAlignment = VerticalAlignment.Top;
                        comNavFlyIn = new ControlFlyIn();
                        gridMain.Children.Add(comNavPanel);
                    }
                    // Mode and target are set on every click, before the open or close toggle. The
                    // accept handler reads them later to decide which frequency to write.
                    comNavPanel.PanelMode = "COM";
                    comNavPanel.TargetChannel = "COMActive";
                    // A height of 0 means the panel is closed, so it is cleared and flown in from
                    // the left. Otherwise the click flies it out, which lets the same button open
                    // and close the panel.
                    if (comNavPanel.Height == 0)
                    {
                        comNavPanel.Clear();
                        comNavFlyIn.FlyIn(mnWindow, comNavPanel, FlyInFromLocation.LEFT, 425, 250);
                    }
                    else
                    {
                        comNavFlyIn.FlyOut();
                    }
                    break;
                case "btnMonComStby":
                    if (comNavPanel == null)
                    {
                        comNavPanel = new ComNavPanel();
                        comNavPanel.btnBack.Click += onComNavPanelBackBtn_Clicked;
                        comNavPanel.btnAccept.Click += onComNavPanelAcceptBtn_Clicked;
                        comNavPanel.Height = 0;
                        comNavPanel.Margin = new Thickness(80, 140, 0, 0);
                        comNavPanel.HorizontalAlignment = HorizontalAlignment.Left;
                        comNavPanel.VerticalAlignment = VerticalAlignment.Top;
                        comNavFlyIn = new ControlFlyIn();
                        gridMain.Children.Add(comNavPanel);
                    }
                    comNavPanel.PanelMode = "COM";
                    // The target "COMStby" sends the accepted text to SetMonitorStbyComFreq, not
                    // to the normal standby COM.
                    comNavPanel.TargetChannel = "COMStby";
                    if (comNavPanel.Height == 0)
                    {
                        comNavPanel.Clear();
                        comNavFlyIn.FlyIn(mnWindow, comNavPanel, FlyInFromLocation.LEFT, 425, 250);
                    }
                    else
                    {
                        comNavFlyIn.FlyOut();
                    }
                    break;
                case "btnNavStby":
                    if (comNavPanel == null)
                    {
                        comNavPanel = new ComNavPanel();
                        comNavPanel.btnBack.Click += onComNavPanelBackBtn_Clicked;
                        comNavPanel.btnAccept.Click += onComNavPanelAcceptBtn_Clicked;
                        comNavPanel.Height = 0;
                        comNavPanel.Margin = new Thickness(80, 140, 0, 0);
                        comNavPanel.HorizontalAlignment = HorizontalAlignment.Left;
                        comNavPanel.VerticalAlignment = VerticalAlignment.Top;
                        comNavFlyIn = new ControlFlyIn();
                        gridMain.Children.Add(comNavPanel);
                    }
                    // In NAV mode the accept handler writes only the NAV standby frequency, so
                    // TargetChannel is not read for it.
                    comNavPanel.PanelMode = "NAV";
                    comNavPanel.TargetChannel = "NAVActive";
                    if (comNavPanel.Height == 0)
                    {
                        comNavPanel.Clear();
                        // The fly-in size arguments differ from the COM cases, 450 and 150 against
                        // 425 and 250.
                        comNavFlyIn.FlyIn(mnWindow, comNavPanel, FlyInFromLocation.LEFT, 450, 150);
                    }
                    else
                    {
                        comNavFlyIn.FlyOut();
                    }
                    break;
                case "btnXPDRCode":
                    // The transponder panel follows the same lazy pattern, with its own fly-in
                    // instance.
                    if (_XPDRPanel == null)
                    {
                        _XPDRPanel = new XPDRPanel();
                        _XPDRPanel.btnBack.Click += onXPDRPanelBackBtn_Clicked;
                        // Accept is wired to the back handler, so both buttons only fly the panel
                        // out. Nothing here reads a code from the panel.
                        _XPDRPanel.btnAccept.Click += onXPDRPanelBackBtn_Clicked;
                        _XPDRPanel.Height = 0;
                        _XPDRPanel.Margin = new Thickness(80, 140, 0, 0);
                        _XPDRPanel.HorizontalAlignment = HorizontalAlignment.Left;
                        _XPDRPanel.VerticalAlignment = VerticalAlignment.Top;
                        XPDRFlyIn = new ControlFlyIn();
                        gridMain.Children.Add(_XPDRPanel);
                    }
                    if (_XPDRPanel.Height == 0)
                    {
                        _XPDRPanel.Clear();
                        XPDRFlyIn.FlyIn(mnWindow, _XPDRPanel, FlyInFromLocation.LEFT, 281, 150);
                    }
                    else
                    {
                        XPDRFlyIn.FlyOut();
                    }
                    break;
                case "btnXPDRMode":
                    // Steps through the modes. OFF goes to STBY, STBY to TEST, TEST to ON (or to
                    // OFF on "XP"), ON to ALT, ALT to OFF, and GND to OFF. For example, from STBY
                    // outside XP, three clicks give TEST, ON, then ALT. A mode with no case stays
                    // unchanged.
                    switch (radioStack.XPDRMode)
                    {
                        case XPDRMode.OFF:
                            radioStack.XPDRMode = XPDRMode.STBY;
                            break;
                        case XPDRMode.STBY:
                            radioStack.XPDRMode = XPDRMode.TEST;
                            break;
                        case XPDRMode.ON:
                            radioStack.XPDRMode = XPDRMode.ALT;
                            break;
                        case XPDRMode.ALT:
                            radioStack.XPDRMode = XPDRMode.OFF;
                            break;
                        case XPDRMode.TEST:
                            // Compares the simulator version string exactly against "XP".
                            if (P2ASIM.SIMVersion == "XP")
                                radioStack.XPDRMode = XPDRMode.OFF;
                            else
                                radioStack.XPDRMode = XPDRMode.ON;
                            break;
                        case XPDRMode.GND:
                            radioStack.XPDRMode = XPDRMode.OFF;
                            break;
                    }
                    break;
            }
        }
        public VMCommandT IdentBtnPressedCommand
        {
            get { return _IdentBtnPressedCommand; }
            set
            {
                if (Equals(_IdentBtnPressedCommand, value))
                    return;
                _IdentBtnPressedCommand = value;
                RaisePropertyChanged("IdentBtnPressedCommand");
            }
        }
        public ClickMode IdentBtnClickMode
        {
            get { return _IdentBtnClickMode; }
            set
            {
                if (_IdentBtnClickMode == value)
                    return;
                _IdentBtnClickMode = value;
                RaisePropertyChanged("IdentBtnClickMode");
            }
        }
        /// <summary>
        /// The parameter is cast to bool. A true value shows the button as pressed and sends an
        /// ident. Switching ClickMode to Release makes the button's next click fire on release, and
        /// false restores Press, so a press and its release come in as separate calls.
        /// </summary>
        private void IdentBtnIsPressed(object param)
        {
            if ((bool)param)
            {
                IdentBtnClickMode = ClickMode.Release;
                IdentBtnForecolor = Brushes.Gold;
                // SquawkIdent sends an ident only when the transponder is ON or ALT.
                SquawkIdent(null, null);
            }
            else
            {
                IdentBtnForecolor = Brushes.LightGray;
                IdentBtnClickMode = ClickMode.Press;
            }
        }
        private bool CanIdentBtnBePressed()
        {
            // Ident, like the other radio buttons, can run only while connected to the simulator.
            return isConnectedToSIM;
        }

        public Brush IdentBtnForecolor
        {
            get
            {
                return _IdentBtnForecolor;
            }
            set
            {
                if (Equals(_IdentBtnForecolor, value)) return;

                _IdentBtnForecolor = value;
                RaisePropertyChanged("IdentBtnForecolor");
            }
        }
        public void onIdentBtnPressed(object sender, EventArgs e)
        {
            // The IdentBtnPressed flag stops repeated press events from sending more idents before
            // a release. This path calls radioStack.SquawkIdent directly and does not check the
            // transponder mode.
            if (IdentBtnPressed == false)
            {
                IdentBtnPressed = true;
                IdentBtnForecolor = Brushes.Gold;
                RaisePropertyChanged("IdentBtnForecolor");
                radioStack.SquawkIdent();
            }
        }
        public void onIdentBtnReleased(object sender, EventArgs e)
        {
            // A release counts only after a press, and it resets the flag so the next press can
            // ident again.
            if (IdentBtnPressed == true)
            {
                IdentBtnPressed = false;
                IdentBtnForecolor = Brushes.AliceBlue;
                RaisePropertyChanged("IdentBtnForecolor");
            }
        }
        public Brush XPDRIdentBtnForeground
        {
            get
            {
                return _XPDRIdentBtnForeground;
            }
            set
            {
                if (Equals(_XPDRIdentBtnForeground, value))
                    return;
                _XPDRIdentBtnForeground = value;
                RaisePropertyChanged("XPDRIdentBtnForeground");
            }
        }
        private Brush _XPDRIdentBtnForeground;
        private async void SquawkIdent(object sender, EventArgs args)
        {
            // Other modes, including STBY, TEST and GND, send no ident.
            if (new[] { XPDRMode.ON, XPDRMode.ALT }.Contains(radioStack.XPDRMode))
            {
                SpeechExchange spCleared = null;
                // The active channel's controller receives a null SpeechExchange by ref and may
                // assign it. This method does not use the result.
                ComChannelMgr.ActiveChannel.controller.HandleXPDRIdent(ref spCleared);
            }
        }
        async void EndSquawkIdent()
        {
        }

        private bool CanComNavXPDRBtnsBeClicked()
        {
            return isConnectedToSIM;
        }

        public RadioStack ActiveRadioStack
        {
            get
            {
                // Reads the simulator's radio stack on every get rather than returning the
                // radioStack field.
                return P2ASIM.radioStack;
            }
        }
        void onComNavPanelBackBtn_Clicked(object sender, EventArgs e)
        {
            // Only closes the panel. Nothing entered is applied.
            comNavFlyIn.FlyOut();
        }
        void onComNavPanelAcceptBtn_Clicked(object sender, EventArgs e)
        {
            // The text goes to the radio stack as typed, with no parsing here. The panel stays
            // open after accept.
            if (comNavPanel.PanelMode == "COM")
            {
                // "COMStby" is set only by the monitor COM standby button. COMActive and any other
                // COM target write the normal standby frequency.
                if (comNavPanel.TargetChannel == "COMStby")
                    radioStack.SetMonitorStbyComFreq(comNavPanel.txtFreq.Text);
                else
                    radioStack.SetStbyComFreq(comNavPanel.txtFreq.Text);

            }
            else
            {
                radioStack.SetStbyNavFreq(comNavPanel.txtFreq.Text);
            }
        }

        void onXPDRPanelBackBtn_Clicked(object sender, EventArgs e)
        {
            // Serves as the handler for both the Back and Accept buttons of the transponder panel.
            XPDRFlyIn.FlyOut();
        }
        public VMCommandT MapDisplayCommand
        {
            get { return _MapDisplayCommand; }
            set
            {
                if (Equals(_MapDisplayCommand, value))
                    return;
                _MapDisplayCommand = value;
                RaisePropertyChanged("MapDisplayCommand");
            }
        }
        private void MapDisplayClicked(object param)
        {
            // Button names that match no case leave the map unchanged.
            switch ((string)param)
            {
                case "btnApts":
                    ShowAirports();
                    break;
                case "btnVORs":
                    ShowVORs();
                    break;
                case "btnNDBs":
                    ShowNDBs();
                    break;
                case "btnNavFixes":
                    ShowNavFixes();
                    break;
            }
        }
        private bool CanMapDisplayBeClicked()
        {
            return true;
        }
        /// <summary>
        /// The three map context commands below use this stored position: the nearest airport for
        /// departure or destination, and the location of a user waypoint.
        /// </summary>
        public GeoPoint RightMouseMapPos
        {
            get { return _RightMouseMapPos; }
            set
            {
                if (Equals(_RightMouseMapPos, value))
                    return;
                _RightMouseMapPos = value;
                RaisePropertyChanged("RightMouseMapPos");
            }
        }
        private GeoPoint _RightMouseMapPos;
        public VMCommand MapAddDepAptCommand
        {
            get { return _MapAddDepAptCommand; }
            set
            {
                if (Equals(_MapAddDepAptCommand, value))
                    return;
                _MapAddDepAptCommand = value;
                RaisePropertyChanged("MapAddDepAptCommand");
            }
        }
        /// <summary>
        /// The airport nearest the right-click position becomes the GPS plan's departure, and the
        /// route is redrawn, as the airport marker's menu does.
        /// </summary>
        void AddDepApt()
        {
            // Sent through the same modification handler as a flight plan property change, with
            // the nearest airport as the new value.
            onFltPlan_Modified(this, new P2A_PropertyChangedEventArgs("DepartureAirport", DataMgr.GetNearestAirport(RightMouseMapPos)));
        }
        bool CanAddDepApt()
        {
            return true;
        }

        public VMCommand MapAddDestAptCommand
        {
            get { return _MapAddDestAptCommand; }
            set
            {
                if (Equals(_MapAddDestAptCommand, value))
                    return;
                _MapAddDestAptCommand = value;
                RaisePropertyChanged("MapAddDestAptCommand");
            }
        }
        void AddDestApt()
        {
            // Same path as AddDepApt, under the property name "DestinationAirport".
            onFltPlan_Modified(this, new P2A_PropertyChangedEventArgs("DestinationAirport", DataMgr.GetNearestAirport(RightMouseMapPos)));
        }
        bool CanAddDestApt()
        {
            return true;
        }

        public VMCommand MapAddUserDefinedWptCommand
        {
            get { return _MapAddUserDefinedWptCommand; }
            set
            {
                if (Equals(_MapAddUserDefinedWptCommand, value))
                    return;
                _MapAddUserDefinedWptCommand = value;
                RaisePropertyChanged("MapAddUserDefinedWptCommand");
            }
        }
        private void AddUserDefinedWpt()
        {
            // Shows a message and stops for any plan type except VFR. CanAddUserDefinedWpt already
            // requires a plan with a departure airport, so the plan is not null when this runs
            // through the command.
            if (DataMgr.GPSFltPlan.Type != FltPlanType.VFR) { MessageBox.Show("User Defined Waypoints are only allowed in a VFR Flight Plan"); return; }

            this.CreateAlphaNumKbd();
            // Limits the keyboard entry to 7 characters, which becomes the waypoint identifier.
            alphaNumKbd.MaxTextLength = 7;
            // ShowDialog returns a nullable bool, so both cancel and null leave the plan
            // unchanged.
            if (alphaNumKbd.ShowDialog() == true)
            {
                Wpt newWpt = new Wpt()
                {
                    Identifier = this.alphaNumKbd.Value,
                    Position = RightMouseMapPos,
                    Type = WptType.User
                };

                // The waypoint is added with the User airway type, then the route is rebuilt and
                // redrawn with all four flags false.
                DataMgr.GPSFltPlan.AddWpt(newWpt, AirwayType.User);
                mnWindow.fltPlanPanel.fltPlanVM.BuildAndDisplayRoute(false, false, false, false);
            }
        }
        private bool CanAddUserDefinedWpt()
        {
            return (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null);
        }
        public string MapModeText
        {
            get { return _MapModeText; }
            set
            {
                // Uses an ordinal comparison, so a change in letter case alone still raises a
                // notification.
                if (string.Equals(_MapModeText, value, StringComparison.Ordinal))
                    return;
                _MapModeText = value;
                RaisePropertyChanged("MapModeText");
            }
        }
        public bool IsInfoModeOn
        {
            get { return _IsInfoModeOn; }
            set
            {
                if (_IsInfoModeOn == value)
                    return;
                _IsInfoModeOn = value;
                RaisePropertyChanged("IsInfoModeOn");
            }
        }
        private bool _IsInfoModeOn;
        public VMCommand TaxiDisplayCommand
        {
            get { return _TaxiDisplayCommand; }
            set
            {
                if (Equals(_TaxiDisplayCommand, value))
                    return;
                _TaxiDisplayCommand = value;
                RaisePropertyChanged("TaxiDisplayCommand");
            }
        }
        public bool TaxiBtnIsChecked
        {
            get { return _TaxiBtnIsChecked; }
            set
            {
                if (_TaxiBtnIsChecked == value)
                    return;
                _TaxiBtnIsChecked = value;
                RaisePropertyChanged("TaxiBtnIsChecked");
            }
        }
        private bool _TaxiBtnIsChecked;
        private void TaxiDisplay()
        {
            // Reads the toggle button's IsChecked directly, not the TaxiBtnIsChecked property.
            if (mnWindow.btnTaxiRte.IsChecked == true)
            {
                //Setup the selected Gate
                if (new[] { "Gate","CargoRamp", "MilitaryRamp", "Ramp" }.Contains(userAcft.TaxiRoute.ToLocationType))
                    DataMgr.SelectedGate = (Gate)userAcft.TaxiRoute.ToLocationObj;

                //Display the Taxi Route
                overlayTaxiRoute.ClearOverlay();
                // The overlay is cleared first so that redraws replace the old route instead of
                // stacking on it.
                mainMap.DisplayTaxiRoute(userAcft.TaxiRoute.Paths,overlayTaxiRoute, userAcft.ComingHoldPoints, DataMgr.SelectedGate);

                // Raises the zoom to at least 13 and recenters on the aircraft only when the zoom
                // had to change. At zoom 11 it becomes 13 and recenters; at zoom 15 nothing moves.
                if (mainMap.Zoom < 13)
                {
                    mainMap.Zoom = 13;
                    mainMap.Position = DataMgr.userAcft.Position.GMapPos;
                }

                // Removing the handler before adding it leaves exactly one subscription, however
                // many times the display is turned on.
                DataMgr.globalEvents.gTaxiRouteChanged -= OnTaxiPathChanged;
                DataMgr.globalEvents.gTaxiRouteChanged += OnTaxiPathChanged;
            }
            else
            {
                // Turning off clears the drawing, optionally recenters, and unsubscribes, so later
                // route changes no longer redraw.
                overlayTaxiRoute.ClearOverlay();

                if (AppSettings.MapCenterOnAcft)
                    mainMap.Position = DataMgr.userAcft.Position.GMapPos;

                DataMgr.globalEvents.gTaxiRouteChanged -= OnTaxiPathChanged;
            }
        }
        private void OnTaxiPathChanged(TaxiRoute NewTaxiRoute)
        {
            // Redraws only when the new route has paths and its last path id differs from the one
            // last handled, so a repeated event for the same route end does nothing.
            if (NewTaxiRoute != null && NewTaxiRoute.Paths.Count > 0 && LastPathUsedId != NewTaxiRoute.Paths.Last().Id)
            {
                LastPathUsedId = NewTaxiRoute.Paths.Last().Id;
                // The button is checked before the call because TaxiDisplay decides between
                // drawing and clearing from IsChecked.
                mnWindow.btnTaxiRte.IsChecked = true;
                this.TaxiDisplay();
            }
        }
        private bool CanTaxiDisplay()
        {
            // The taxi button is enabled only for an aircraft on the ground with a non-empty taxi
            // route.
            bool grndStatus = false;
            if (DataMgr.userAcft != null)
                grndStatus = DataMgr.userAcft.OnGround && DataMgr.userAcft.TaxiRoute != null && DataMgr.userAcft.TaxiRoute.Paths.Count > 0;

            // Has a side effect: whenever the command is re-queried and the conditions fail, any
            // drawn taxi route is cleared.
            if (!grndStatus && overlayTaxiRoute != null)
                overlayTaxiRoute.ClearOverlay();

            return grndStatus;
        }
        public VMCommand AirspacesDisplayCommand
        {
            get { return _AirspacesDisplayCommand; }
            set
            {
                if (Equals(_AirspacesDisplayCommand, value))
                    return;
                _AirspacesDisplayCommand = value;
                RaisePropertyChanged("AirspacesDisplayCommand");
            }
        }
        public bool AirspacesBtnIsChecked
        {
            get { return _AirspacesBtnIsChecked; }
            set
            {
                if (_AirspacesBtnIsChecked == value)
                    return;
                _AirspacesBtnIsChecked = value;
                RaisePropertyChanged("AirspacesBtnIsChecked");
            }
        }
        private bool _AirspacesBtnIsChecked;
        public bool AirspaceBtnRightClicked
        {
            get { return _AirspaceBtnRightClicked; }
            set
            {
                if (_AirspaceBtnRightClicked == value)
                    return;
                _AirspaceBtnRightClicked = value;
                RaisePropertyChanged("AirspaceBtnRightClicked");
            }
        }
        private bool _AirspaceBtnRightClicked;
        internal void DisplayAirspaces()
        {
            List<Airport> airportsList = new List<Airport>();
            // DisplayAirspaceType counts steps, with 3 meaning nothing shown. A value above 6, or
            // a pending right-click, clears the overlay and resets the counter to 3 and both flags
            // instead of stepping.
            if (DisplayAirspaceType > 6 || AirspaceBtnRightClicked)
            {
                ClearDisplayedAirspaces();
                DisplayAirspaceType = 3;
                AirspacesBtnIsChecked = false;
                AirspaceBtnRightClicked = false;
                return;
            }

            var viewArea = mnWindow.MainMap.ViewArea;
            // The radius is the larger of the view's latitude height and longitude width, times
            // 30, truncated. A view 2.0 wide and 1.5 high gives 60.
            var radius = (int)(Math.Max(viewArea.HeightLat, viewArea.WidthLng) * 30);
            GeoPoint centerPt = new GeoPoint(viewArea.LocationMiddle.Lat, viewArea.LocationMiddle.Lng);
            // Each click moves one class further: 4 shows Class B, 5 Class C and 6 Class D.
            // Another click after 6 is caught by the check above.
            DisplayAirspaceType++;
            switch (DisplayAirspaceType)
            {
                case 4:
                    airportsList = DataMgr.GetAirportsWithClassBAirspaceInRange(centerPt, radius, false);
                    break;
                case 5:
                    airportsList = DataMgr.GetAirportsWithClassCAirspaceInRange(centerPt, radius, false);
                    break;
                case 6:
                    airportsList = DataMgr.GetAirportsWithClassDAirspaceInRange(centerPt, radius, false);
                    break;
                // Reached only when the counter started below 3. It clears and then falls through
                // with an empty list, so the fallback below shows all airspaces.
                default:
                    ClearDisplayedAirspaces();
                    DisplayAirspaceType = 3;
                    AirspacesBtnIsChecked = false;
                    airportsList = new List<Airport>();
                    break;
            }

            // When a class has no airports in range, the counter jumps to 7 and every airport with
            // airspace is loaded instead. The next click then clears. For example, from 3 with no
            // Class B nearby, one click shows all airspaces and the next clears them.
            if (airportsList == null || airportsList.Count == 0)
            {
                DisplayAirspaceType = 7;
                airportsList = DataMgr.GetAirportsWithAirspaceInRange(centerPt, radius, false);
            }

            if (airportsList != null && airportsList.Count > 0)
            {
                AirspacesBtnIsChecked = true;
                foreach (var apt in airportsList)
                {
                    // The style comes only from the first airspace of each airport, so Airspaces
                    // must not be empty. B and C are solid, D and E are dashed 6 on and 2 off, and
                    // any other type is not drawn.
                    switch ((AirspaceType)apt.Airspaces[0].Type)
                    {
                        case AirspaceType.ClassB:
                            Path pathClassB = new Path { Stroke = System.Windows.Media.Brushes.DarkBlue, StrokeThickness = 2 };
                            mnWindow.MainMap.ShowAirportAirspace(apt, overlayAirspaces, pathClassB);
                            break;
                        case AirspaceType.ClassC:
                            Path pathClassC = new Path { Stroke = System.Windows.Media.Brushes.Maroon, StrokeThickness = 2 };
                            mnWindow.MainMap.ShowAirportAirspace(apt, overlayAirspaces, pathClassC);
                            break;
                        case AirspaceType.ClassD:
                            Path pathClassD = new Path
                            {
                                Stroke = System.Windows.Media.Brushes.DarkBlue,
                                StrokeThickness = 2,
                                StrokeDashArray = new DoubleCollection(new double[] { 6, 2 })
                            };
                            mnWindow.MainMap.ShowAirportAirspace(apt, overlayAirspaces, pathClassD);
                            break;
                        case AirspaceType.ClassE:
                            Path pathClassE = new Path
                            {
                                Stroke = System.Windows.Media.Brushes.Maroon,
                                StrokeThickness = 2,
                                StrokeDashArray = new DoubleCollection(new double[] { 6, 2 })
                            };
                            mnWindow.MainMap.ShowAirportAirspace(apt, overlayAirspaces, pathClassE);
                            break;
                    }
                }
            }
            else
            {
                // Nothing was found even in the fallback, so the display resets to its unchecked
                // start state.
                ClearDisplayedAirspaces();
                DisplayAirspaceType = 3;
                AirspacesBtnIsChecked = false;
                AirspaceBtnRightClicked = false;
            }
        }
        public void ClearDisplayedAirspaces()
        {
            // Clears only the airspace overlay. DisplayAirspaceType and the button flags are left
            // as they are.
            overlayAirspaces.ClearOverlay();
        }
        internal bool CanDisplayAirspaces()
        {
            return true;
        }

        public VMCommand ApproachDisplayCommand
        {
            get { return _ApproachDisplayCommand; }
            set
            {
                if (Equals(_ApproachDisplayCommand, value))
                    return;
                _ApproachDisplayCommand = value;
                RaisePropertyChanged("ApproachDisplayCommand");
            }
        }
        /// <summary>
        /// Bindable checked state for the approach button, with the same skip-on-equal notification
        /// as the other button flags.
        /// </summary>
        public bool ApprBtnIsChecked
        {
            get { return aab; }
            set
            {
                if (aab == value)
                    return;
                aab = value;
                RaisePropertyChanged("ApprBtnIsChecked");
            }
        }
        private bool aab;
    }
}
