/*
 * Builds the clearance and taxi summaries shown to the pilot, and binds the radio-panel controls
 * (chatter, transmit, monitor, copilot options) to the channel manager, the simulator radio stack
 * and saved settings. Each Display method gathers a list of ATCInfo rows from flight-plan,
 * aircraft and ATC-manager state and passes it to DisplayATCInfos. Most option setters write the
 * value into AppSettings, save it, sync the matching settings-panel checkbox and raise a change
 * notification. The radio-stack and active-channel handlers marshal UI work onto the dispatcher
 * thread. Map-marker handlers turn clicked airports and navaids into flight-plan edits or info
 * popups.
 */
using P2ADataLinq;
using P2AEnums = P2ADataLinq.P2AEnums;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using GMap.NET.WindowsPresentation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WelmeDor.ViewModel {
    public partial class MainWindowVM : VMBase
    {
        /// <summary>
        /// Builds the IFR clearance rows in a fixed order: destination, then SID with optional
        /// transition and the first fix after it, then departure runway while on the ground,
        /// altitude, expected climb time, departure contact and squawk.
        /// </summary>
        private void DisplayIFRClearanceInfo() {
            Airport dptApt = null;
            List<ATCInfo> ifrInfo = new List<ATCInfo>();
            
            // When airborne, dptApt stays null, so the departure-contact block further down adds
            // no row.
            if (DataMgr.userAcft.OnGround) {
                dptApt = DataMgr.userAcft.NearestAirport;
            }

            ifrInfo.Add(new ATCInfo() { Title = "Dest Apt", Info = DataMgr.ATCFltPlan.DestinationAirportICAO, Type = ATCInfoType.Airport });
            if (ATCMgr.AssignedSID != null) {
                ifrInfo.Add(new ATCInfo() { Title = "SID", Info = ATCMgr.AssignedSID.Name, Type = ATCInfoType.Procedure });
                string SIDTrans = ATCMgr.AssignedSID.ActiveTransitionName;
                // Transition names beginning with "RW" get no row; only other non-empty names are
                // listed.
                if (!string.IsNullOrEmpty(SIDTrans) && !SIDTrans.StartsWith("RW")) {
                    ifrInfo.Add(new ATCInfo() { Title = "SID Trans", Info = SIDTrans, Type = ATCInfoType.Procedure });
                }

                // Finds the SID's last waypoint in the displayed route so that the next route
                // entry can be shown as the "Direct" fix. No row is added when that waypoint is
                // the route's final entry.
                int SIDEndIndex = DataMgr.ATCFltPlan.DisplayRoute.IndexOf(ATCMgr.AssignedSID.FullWpts.Last());
                if (SIDEndIndex < (DataMgr.ATCFltPlan.DisplayRoute.Count - 1)) {
                    ifrInfo.Add(new ATCInfo() { Title = "Direct", Info = DataMgr.ATCFltPlan.DisplayRoute[SIDEndIndex + 1].Identifier, Type = ATCInfoType.Navaid });
                }
            } 
            if ((DataMgr.userAcft.OnGround) && (ATCMgr.AssignedRunway != null)) {
                ifrInfo.Add(new ATCInfo() { Title = "Dep Rwy", Info = ATCMgr.AssignedDepartureRunway.RwyName, Type = ATCInfoType.Runway });
            }

            // The altitude goes through Helper.RoundAltitude with a step of 100 and the aircraft's
            // current transition altitude before it is shown.
            ifrInfo.Add(new ATCInfo() { Title = "Alt", Info = Helper.RoundAltitude(ATCMgr.AssignedAltitude,100, DataMgr.userAcft.CurrentTransitionAltitude).ToString(), Type = ATCInfoType.Altitude });
            
            // Adds the "Expect Higher" row only when the assigned altitude is below the filed
            // cruise altitude.
            if (ATCMgr.AssignedAltitude < DataMgr.ATCFltPlan.CruiseAltitude) {
                var expectedAltitude = ATCMgr.AssignedAltitude;
                var altDiff = expectedAltitude - DataMgr.ATCFltPlan.DepartureAirport.Elevation;
                // Climb time is the gap between the assigned altitude and the departure elevation
                // divided by the profile climb rate. For example, assigned 5000, elevation 1000
                // and rate 500 give 8.
                var timeToClimb = altDiff / DataMgr.userAcft.acftProfile.ClimbRate;
                double expectedMinutes = (int)Math.Round((double)timeToClimb,0);
                // Rounds to the nearest multiple of 5 with a floor of 2. Tracing: 8 gives 8/5 =
                // 1.6, which rounds to 2, so 10; 1 gives 0.2, which rounds to 0, so the floor
                // gives 2. Math.Round rounds halves to even, so 12.5 becomes 10.
                expectedMinutes = Math.Max(2, Math.Round(expectedMinutes / 5.0,0) * 5);

                SpeechGenerator.GenerateNumberPhonetic((int)expectedMinutes);
                ifrInfo.Add(new ATCInfo() { Title = "Expect Higher", Info = ((int)expectedMinutes).ToString() + " mins", Type = ATCInfoType.Altitude });
            }

            // Display contact by, if applicable
            ATCController firstDepCtlr = null;
            // The contact is the airport's first departure controller. If there is none, it falls
            // back to the nearest center controller, but only when the active channel's controller
            // is not CTAF-equivalent.
            if (dptApt != null) {
                if (dptApt.DepartureControllers.Count > 0) {
                    firstDepCtlr = dptApt.DepartureControllers[0];
                } else if (!ComChannelMgr.ActiveChannel.controller.ATC.IsEquivalentType(P2AEnums.ATCCtlrType.CTAF, false)) {
                    firstDepCtlr = dptApt.NearestCenterController;
                }
            }
            if (firstDepCtlr != null) { ifrInfo.Add(new ATCInfo(firstDepCtlr.ShortName, firstDepCtlr.FrequencyStr, ATCInfoType.ATC)); 
            }

            ifrInfo.Add(new ATCInfo() { Title = "Squawk", Info = ATCMgr.AssignedSquawkCode, Type = ATCInfoType.Squawk });

            DisplayATCInfos(ifrInfo);
        }

        /// <summary>
        /// The VFR summary lists the destination only when one is known and the altitude only when
        /// one is assigned (above 0). The squawk row is always added.
        /// </summary>
        private void DisplayVFRClearanceInfo() {
            List<ATCInfo> vfrInfo = new List<ATCInfo>();
            var arr = DataMgr.ATCFltPlan.DestinationAirport;

            if (arr != null) {
                vfrInfo.Add(new ATCInfo() { Title = "Destination", Info = arr.IcaoCode + " - " + arr.Name, Type = ATCInfoType.Airport });
            }
            if (ATCMgr.AssignedAltitude > 0) {
                vfrInfo.Add(new ATCInfo() { Title = "Altitude", Info = Helper.RoundAltitude(ATCMgr.AssignedAltitude,100, DataMgr.userAcft.CurrentTransitionAltitude).ToString(), Type = ATCInfoType.Altitude });
            }
            vfrInfo.Add(new ATCInfo() { Title = "Squawk", Info = ATCMgr.AssignedSquawkCode, Type = ATCInfoType.Squawk });
            DisplayATCInfos(vfrInfo);
        }

        /// <summary>
        /// Builds the taxi rows: named taxiway segments, then hold-short runways, then one final
        /// row picked by keywords in Destination.
        /// </summary>
        private void DisplayTaxiPathInfo(string Destination)
        {
            List<TaxiPath> consolidatedPaths = new List<TaxiPath>();
            // An empty route returns before anything is displayed, so the previous info list stays
            // on screen.
            if (DataMgr.userAcft.TaxiRoute.Paths.Count == 0) {
                return;
            }
            consolidatedPaths.Add(DataMgr.userAcft.TaxiRoute.Paths[0]);
            // Only adjacent repeats are merged: paths named A, A, B, A become A, B, A.
            for (int i = 1; i < DataMgr.userAcft.TaxiRoute.Paths.Count; i++) {
                if (DataMgr.userAcft.TaxiRoute.Paths[i].Name != DataMgr.userAcft.TaxiRoute.Paths[i-1].Name) {
                    consolidatedPaths.Add(DataMgr.userAcft.TaxiRoute.Paths[i]);
                }
            }

            var taxiInfo = new List<ATCInfo>();
            foreach (TaxiPath path in consolidatedPaths) {
                // Skips a taxiway row whose name equals the row just before it.
                if ((taxiInfo.Count == 0) || (taxiInfo.Last().Info != path.Name)) {
                    taxiInfo.Add(new ATCInfo(title: "Taxiway", info: path.Name, type: ATCInfoType.Taxiway));
                }
            }
            foreach (var hldPt in DataMgr.userAcft.ComingHoldPoints) {
                // Re-points each hold point at whichever runway end is closer to it, so the row
                // names that end. This changes the hold point's Runway in place on the aircraft's
                // list.
                if (hldPt.Position.DistanceTo(hldPt.Runway.Position) > hldPt.Position.DistanceTo(hldPt.Runway.OppositeRunway.Position)) {
                    hldPt.Runway = hldPt.Runway.OppositeRunway;
                }
                // The "RW" prefix is removed, so a runway named with that prefix shows only the
                // number part.
                taxiInfo.Add(new ATCInfo(title: "Hold Rwy", info: hldPt.RunwayName.Replace("RW", ""), type: ATCInfoType.Runway));
            }

            // The keyword checks run in the order Runway, Parking, Ramp, Gate. A destination
            // string containing several keywords takes the first one that matches.
            if (Destination.Contains("Runway")) {
                // If the last row already names the assigned runway, that row is retitled instead
                // of being duplicated.
                if (taxiInfo.Last().Info != ATCMgr.AssignedRunway.RwyName) {
                    taxiInfo.Add(new ATCInfo(title: "Depart Rwy", info: ATCMgr.AssignedRunway.RwyName, type: ATCInfoType.Runway));
                }
                else {
                    taxiInfo.Last().Title = "Depart Rwy";
                }
            }
            else if (Destination.Contains("Parking")) {
                // The text before "Parking" becomes the row's info. For example, "GA Parking"
                // yields "GA " with its trailing space.
                taxiInfo.Add(new ATCInfo("Parking", Destination.Substring(0, Destination.IndexOf("Parking")), ATCInfoType.Destination));
            }
            else if (Destination.Contains("Ramp")) {
                taxiInfo.Add(new ATCInfo("Ramp", Destination.Substring(0, Destination.IndexOf("Ramp")), ATCInfoType.Destination));
            }
            else if (Destination.Contains("Gate")) {
                // The gate name comes from the taxi route's destination object cast to Gate, not
                // from the Destination string.
                taxiInfo.Add(new ATCInfo("Gate", (DataMgr.userAcft.TaxiRoute.ToLocationObj as Gate).GateName, ATCInfoType.Destination));
            } else {
                // A destination with no known keyword becomes the row title, with empty info.
                taxiInfo.Add(new ATCInfo(Destination, "", ATCInfoType.Destination));
            }

            DisplayATCInfos(taxiInfo);
        }

        public VMCommandT PlayChatterBtnPressedCommand {
            get { return _PlayChatterBtnPressedCommand; }
            // The setter ignores an equal value, so no change notification is raised for it.
            set { if (Equals(_PlayChatterBtnPressedCommand, value)) { return; } _PlayChatterBtnPressedCommand = value; RaisePropertyChanged("PlayChatterBtnPressedCommand"); }
        }
        private void PlayChatterBtnIsPressed(object param) {
        }
        private bool CanPlayChatterBtnBePressed()
        {
            // The chatter command is available only while connected to the simulator.
            return isConnectedToSIM;
        }

        /// <summary>
        /// The setter stores the toggle in AppSettings.ChatterEnabled even when there is no active
        /// channel. Channel chatter is started or stopped only when an active channel exists.
        /// </summary>
        public bool PlayChatterIsChecked
        {
            get { return _PlayChatterIsChecked; }
            set {
                if (_PlayChatterIsChecked != value) {
                    _PlayChatterIsChecked = value;
                    AppSettings.ChatterEnabled = value;
                    if (ComChannelMgr.ActiveChannel != null) {
                        // When chatter is turned on, the monitor channel starts only if it is
                        // activated. When chatter is turned off, both channels are stopped
                        // unconditionally.
                        if (_PlayChatterIsChecked) {
                            ComChannelMgr.ActiveChannel.StartChatter();
                            if (ComChannelMgr.MonitorChannel.isActivated) {
                                ComChannelMgr.MonitorChannel.StartChatter();
                            }
                        } else {
                            ComChannelMgr.ActiveChannel.StopChatter();
                            ComChannelMgr.MonitorChannel.StopChatter();
                        }
                    }
                    RaisePropertyChanged("PlayChatterIsChecked");
                }
            }
        }
        public VMCommandT XMTBtnPressedCommand {
            get { return _XMTBtnPressedCommand; }
            set { if (Equals(_XMTBtnPressedCommand, value)) { return; } _XMTBtnPressedCommand = value; RaisePropertyChanged("XMTBtnPressedCommand"); }
        }
        public System.Windows.Controls.ClickMode XMTBtnClickMode {
            get { return _XMTBtnClickMode; }
            set { if (_XMTBtnClickMode == value) { return; } _XMTBtnClickMode = value; RaisePropertyChanged("XMTBtnClickMode"); }
        }
        /// <summary>
        /// The param is read as the pressed state. The first press switches ClickMode to Release,
        /// so the next Click fires when the button is let go and comes back as false. That call
        /// restores Press mode, so one press-and-hold gives one Listen call and one StopListening
        /// call.
        /// </summary>
        private void XMTBtnIsPressed(object param)
        {
            if ((bool)param) {
                XMTBtnClickMode = System.Windows.Controls.ClickMode.Release;
                // Listening is started with event args built from null and 0.
                ComChannelMgr.speechRecognizer.Listen(this, new JoystickButtonPressedEventArgs(null, 0));
                ComXMTBtnForecolor = Brushes.Aquamarine;

                // The press tone plays only on the press branch, and only when enabled in
                // settings.
                if (AppSettings.PlayPTTPressedTone) {
                    P2ADataLinq.Speech.SoundMgr.PlayPTTPressedTone();
                };
            } else {
                ComXMTBtnForecolor = Brushes.LightGray;
                XMTBtnClickMode = System.Windows.Controls.ClickMode.Press;
                ComChannelMgr.speechRecognizer.StopListening(this, new JoystickButtonPressedEventArgs(null, 0));
            }
        }
        private bool CanXMTBtnBePressed()
        {
            // Transmitting is allowed only while connected to the simulator.
            return (isConnectedToSIM);
        }

        public Brush ComXMTBtnForecolor
        {
            get { return _ComXMTBtnForecolor; }
            set {
                    if (!Equals(_ComXMTBtnForecolor, value)) {
                        _ComXMTBtnForecolor = value; 
                        RaisePropertyChanged("ComXMTBtnForecolor");
                    }
                }
        }

        /// <summary>
        /// The PTTBtnPressed flag makes repeated pressed events act once, so the colour change and
        /// the tone happen only on the first press of each hold.
        /// </summary>
        public void onPTTBtnPressed(object sender, EventArgs e)
        {
            if (!PTTBtnPressed) {
                PTTBtnPressed = true;
                ComXMTBtnForecolor = Brushes.Aquamarine;
                RaisePropertyChanged("ComXMTBtnForecolor");

                if (AppSettings.PlayPTTPressedTone) {
                    P2ADataLinq.Speech.SoundMgr.PlayPTTPressedTone();
                };
            }
        }
        public void onPTTBtnReleased(object sender, EventArgs e)
        {
            // Release is ignored unless a press was recorded, which keeps the press and release
            // pair balanced.
            if (PTTBtnPressed) {
                PTTBtnPressed = false;
                ComXMTBtnForecolor = Brushes.LightGray;       
                RaisePropertyChanged("ComXMTBtnForecolor");
            }
        }

        public void onSIMConnectBtnPressed(object sender, EventArgs e)
        {
            ConnectBtnPressed();
        }
        /// <summary>
        /// Copies the channel manager's monitor state into the checkbox, then reapplies it through
        /// MonitorBtnIsPressed. That call writes the same state back to the radio stack and the
        /// manager.
        /// </summary>
        private void onComChannelMonitorComChanelIsActiveChanged()
        {
            ComMonitorIsChecked = ComChannelMgr.MonitorComChannelActive;
            MonitorBtnIsPressed(null);
        }
        
        public bool ComMonitorIsChecked { 
            get { return _ComMonitorIsChecked; }
            set { if (_ComMonitorIsChecked == value) { return; } _ComMonitorIsChecked = value; RaisePropertyChanged("ComMonitorIsChecked"); }
        }
        private bool _ComMonitorIsChecked;

        public VMCommandT MonitorBtnPressedCommand {
            get { return _MonitorBtnPressedCommand; }
            set { if (Equals(_MonitorBtnPressedCommand, value)) { return; } _MonitorBtnPressedCommand = value; RaisePropertyChanged("MonitorBtnPressedCommand"); }
        }
        /// <summary>
        /// Acts on ComMonitorIsChecked rather than on param, so callers set the checkbox first.
        /// Enabling updates the simulator radio stack before the manager; disabling updates the
        /// manager before the radio stack.
        /// </summary>
        private void MonitorBtnIsPressed(object param)
        {
            if (ComMonitorIsChecked) {
                P2ASIM.radioStack.SetMonitorInactiveComChannel(true);
                ComChannelMgr.MonitorComChannelActive = true;
                ComMonitorBtnForecolor = Brushes.Aqua;
            }
            else {
                ComMonitorBtnForecolor = Brushes.LightGray;
                ComChannelMgr.MonitorComChannelActive = false;
                P2ASIM.radioStack.SetMonitorInactiveComChannel(false);
            }
        }
        private bool CanMonitorBtnBePressed()
        {
            // Monitoring is available only while connected to the simulator.
            return (isConnectedToSIM);
        }

        public Brush ComMonitorBtnForecolor {
            get { return _ComMonitorBtnForecolor; }
            set {
                if (!Equals(_ComMonitorBtnForecolor, value)) {
                    _ComMonitorBtnForecolor = value; 
                    RaisePropertyChanged("ComMonitorBtnForecolor");
                }
            }
        }

        private void onRadioStackPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Radio-stack notifications arrive from outside the UI thread, so the label update
            // runs through the synchronous Dispatcher.Invoke, which blocks the caller until the UI
            // thread has finished.
            switch (e.PropertyName) {
                case "ActiveComCtlr":
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                        // The controller label shows dashes when there is no controller, when it
                        // is Unicom-equivalent, or when it has no spoken name. The pilot
                        // interaction options are refreshed in every case.
                        if ((P2ASIM.radioStack != null) && 
                            (P2ASIM.radioStack.ActiveComCtlr != null) && 
                            (!P2ASIM.radioStack.ActiveComCtlr.IsEquivalentType(P2AEnums.ATCCtlrType.Unicom, false)) && 
                            (!string.IsNullOrEmpty(P2ASIM.radioStack.ActiveComCtlr.SpokenNameAndFreq))) {
                            mnWindow.btnActiveController.Info = P2ASIM.radioStack.ActiveComCtlr.SpokenNameAndFreq;
                        } else {
                            mnWindow.btnActiveController.Info = "- - - -";
                        }

                        DisplayPilotInteractionOptions();
                    }));
                    break;
                case "MonitorInactiveComChannel":
                    // This case runs on the caller's thread without dispatching and mirrors the
                    // simulator's monitor flag into the checkbox and the channel manager.
                    ComMonitorIsChecked = P2ASIM.radioStack.MonitorInactiveComChannel;
                    MonitorBtnIsPressed(sender);
                    break;
            }
        }
        private void onActiveComChannelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to ActiveChannel that leaves a non-null channel refreshes the pilot
            // options.
            if (e.PropertyName == "ActiveChannel") {
                if (ComChannelMgr.ActiveChannel != null) {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { DisplayPilotInteractionOptions(); }));               
                }
            }
        }

        /// <summary>
        /// Enum.GetName returns null when CurrentFltState is not a defined FlightState value.
        /// </summary>
        internal string CurrentFltStateStr => Enum.GetName(typeof(P2AEnums.FlightState), CurrentFltState);

        private void onATCMgrPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only AssignedApproach (command re-evaluation) and AssignedController (a conversation
            // line) cause any action here; the AssignedAltitude case does nothing.
            switch (e.PropertyName) {
                case "AssignedApproach":
                    ApproachDisplayCommand.RaiseCanExecuteChanged();
                    break;
                case "AssignedController":
                    if (ATCMgr.AssignedController != null) {
                        AddConversationText("Assigned " + ATCMgr.AssignedController.ShortNameAndFreq, Brushes.Aqua);
                    }
                    break;
                case "AssignedAltitude":
                    break;
            }
        }
        public bool DisplayPilotSpeech {
            get { return AppSettings.DisplayPilotSpeech; }
            // The setter compares against the stored setting, then saves the ATC settings and
            // syncs the settings-panel checkbox when that panel exists.
            set { if (DisplayPilotSpeech != value) {
                    AppSettings.DisplayPilotSpeech = value;
                    AppSettings.SaveATCSettings();
                    if (settingsPanel != null) { settingsPanel.chkDisplayPilotSpeech.IsChecked = value; }
                    RaisePropertyChanged("DisplayPilotSpeech");
                }
            }
        }
        public bool DisplayPilotResponses {
            get { return AppSettings.DisplayPilotResponses; }
            set { 
                if (DisplayPilotResponses != value) {
                    AppSettings.DisplayPilotResponses = value;
                    AppSettings.SaveATCSettings();
                    if (settingsPanel != null) { settingsPanel.chkDisplayPilotResponses.IsChecked = value; }
                    RaisePropertyChanged("DisplayPilotResponses");
                }
            }
        }
    
        public bool CopilotTunesRadio {
            get { return AppSettings.CopilotChangesFreq; }
            // Turning off copilot frequency tuning also unchecks "copilot responds". The setter
            // below does the reverse, checking "tunes radio" whenever "responds" is turned on, so
            // responding is never left on without tuning.
            set { if (CopilotTunesRadio != value) {
                    AppSettings.CopilotChangesFreq = value;
                    if (!value) { mnWindow.btnCoPilotRespondsToATC.IsChecked = false; }
                    AppSettings.SaveATCSettings();
                    if (settingsPanel != null) { settingsPanel.chkCopilotChangesFreq.IsChecked = value; }
                    RaisePropertyChanged("CopilotTunesRadio");
                }
            }
        }
        public bool CopilotRespondsToATC
        {
            get { return AppSettings.CopilotRespondsToRadio; }
            set { if (CopilotRespondsToATC != value) {
                    AppSettings.CopilotRespondsToRadio = value;
                    // Only a true value checks the tune-radio button; turning "responds" off
                    // leaves tuning as it is.
                    if (value) { mnWindow.btnCoPilotTuneRadio.IsChecked = value;  }
                    AppSettings.SaveATCSettings();
                    if (settingsPanel != null) { settingsPanel.chkCopilotRespondsToRadio.IsChecked = value; }
                    RaisePropertyChanged("CopilotRespondsToATC");
                }
            }
        }
        public bool CopilotTunesXPDR {
            get { return AppSettings.CopilotChangesXPDR; }
            set {
                if (CopilotTunesXPDR != value) {
                    AppSettings.CopilotChangesXPDR = value;
                    AppSettings.SaveATCSettings();
                    if (settingsPanel != null) { settingsPanel.chkCopilotChangesXPDR.IsChecked = value; }
                    RaisePropertyChanged("CopilotTunesXPDR");
                }
            }
        }
        public bool XPDRIdentEnabled {
            get { return AppSettings.EnableXPDRIdent; }
            // Unlike the neighbouring setters, this one does not call SaveATCSettings or touch the
            // settings panel.
            set { 
                if (XPDRIdentEnabled != value) {
                    AppSettings.EnableXPDRIdent = value;
                    RaisePropertyChanged("XPDRIdentEnabled");
                }
            }
        }
        /// <summary>
        /// Handles the marker context menu. For airports, the clicked item name chooses departure
        /// airport, destination airport or user waypoint. Navaids become waypoints whose airway
        /// type follows the current map provider. The route is rebuilt after any marker action,
        /// even when nothing was added.
        /// </summary>
        internal void onMapMarker_ContextMenuClicked(object sender, RoutedEventArgs e)
        {
            // The exact type is compared, so classes derived from ImageLabelMarker are not
            // handled.
            if (sender.GetType() == (typeof(WelmeDor.Map.ImageLabelMarker))) {
                Map.ImageLabelMarker marker = (Map.ImageLabelMarker)sender;
                Wpt newWpt = null;
                if (marker.Tag is Airport) {
                    switch (marker.ContextMenuItemClickedName) {
                        case "miAddDepApt":
                            onFltPlan_Modified(this, new P2A_PropertyChangedEventArgs("DepartureAirport", (Airport)marker.Tag));
                            break;
                        case "miAddDestApt":
                            onFltPlan_Modified(this, new P2A_PropertyChangedEventArgs("DestinationAirport", (Airport)marker.Tag));
                            break;
                        case "miAddWaypoint":
                            newWpt = new Wpt((Airport)marker.Tag);
                                if (DataMgr.GPSFltPlan != null) {
                                DataMgr.GPSFltPlan.AddWpt(newWpt, P2AEnums.AirwayType.User);
                            }
                            break;
                    }
                }
                else if (marker.Tag is VOR) {
                    newWpt = new Wpt((VOR)marker.Tag);
                }
                else if (marker.Tag is NDB) {
                    newWpt = new Wpt((NDB)marker.Tag);
                }
                else if (marker.Tag is NavFix) {
                    newWpt = new Wpt((NavFix)marker.Tag);
                }
                // Airports are excluded because their waypoint case was already added as User
                // inside the switch.
                if ((newWpt != null) && (DataMgr.GPSFltPlan != null) && !(marker.Tag is Airport)) {
                    // A high-enroute chart adds the waypoint as HighRoute, a low-enroute chart
                    // adds it as LowRoute, and any other provider adds it as User.
                    if (mainMap.MapProvider is Map.FAAIFREnrouteHiGMapProvider) {
                        DataMgr.GPSFltPlan.AddWpt(newWpt, P2AEnums.AirwayType.HighRoute);
                    } else if (mainMap.MapProvider is Map.LowIFREnrouteMapProvider) {
                        DataMgr.GPSFltPlan.AddWpt(newWpt, P2AEnums.AirwayType.LowRoute);
                    } else {
                        DataMgr.GPSFltPlan.AddWpt(newWpt, P2AEnums.AirwayType.User);
                    }
                }

                mnWindow.fltPlanPanel.fltPlanVM.BuildAndDisplayRoute(wxDisplayType == P2AEnums.WxDisplayType.Visual);
            }
        }

        internal void onMapMarker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Records the marker so the later context-menu click can be matched to it.
            selectedMarker = (Map.ImageLabelMarker)sender;

            if (e.ChangedButton == MouseButton.Right) {
                if (sender.GetType() == (typeof(WelmeDor.Map.ImageLabelMarker))) {
                    var cm = selectedMarker.cmImageLabelMarker;
                    if (cm != null) {
                        // Items 0 and 1 are the departure and destination entries, so they are
                        // hidden for anything that is not exactly an Airport, including null tags.
                        if (selectedMarker.Tag?.GetType() != typeof(Airport)) { 
                            // Show only Add Waypoint option for waypoints              
                            ((MenuItem)cm.Items[0]).Visibility = System.Windows.Visibility.Collapsed;
                            ((MenuItem)cm.Items[1]).Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else { 
                            // For Airports, Show all options
                            ((MenuItem)cm.Items[0]).Visibility = System.Windows.Visibility.Visible;
                            ((MenuItem)cm.Items[1]).Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            } 
        }
        /// <summary>
        /// A click toggles airport info for airports and airport-type waypoints. Navaids are
        /// wrapped in a Wpt and shown in the waypoint info panel. Exact type checks are used, so
        /// subclasses of these types fall through without any action.
        /// </summary>
        internal void onMapMarker_Clicked(object sender, MouseButtonEventArgs e)
        {
            if (((Map.ImageLabelMarker)sender).Tag == null) {
                return;
            }

            Wpt infoWpt = null;
            if (((Map.ImageLabelMarker)sender).Tag.GetType() == typeof(Airport)) {
                Airport apt = (Airport)((Map.ImageLabelMarker)sender).Tag;
                ShowHideAptInfo(apt);
                return;
            }
            else if (((Map.ImageLabelMarker)sender).Tag.GetType() == typeof(Wpt) && 
                ((Wpt)((Map.ImageLabelMarker)sender).Tag).Type == P2AEnums.WptType.Airport) {
                Airport apt = (Airport)((Wpt)((Map.ImageLabelMarker)sender).Tag).Tag;
                ShowHideAptInfo(apt);
                return;
            }
            else if (((Map.ImageLabelMarker)sender).Tag.GetType() == typeof(VOR)) {
                infoWpt = new Wpt((VOR)((Map.ImageLabelMarker)sender).Tag);
            }
            else if (((Map.ImageLabelMarker)sender).Tag.GetType() == typeof(NDB)) {
                infoWpt = new Wpt((NDB)((Map.ImageLabelMarker)sender).Tag);
            }
            else if (((Map.ImageLabelMarker)sender).Tag.GetType() == typeof(NavFix)) {
                infoWpt = new Wpt((NavFix)((Map.ImageLabelMarker)sender).Tag);
            } 
            else if (((Map.ImageLabelMarker)sender).Tag.GetType() == typeof(Wpt)) {
                // Existing VOR, NDB and FIX waypoints are rebuilt from a data lookup: VOR and NDB
                // by identifier and country, fixes by identifier and position. Other waypoint
                // types are shown as they are.
                infoWpt = (Wpt)((Map.ImageLabelMarker)sender).Tag;
                if (infoWpt.Type == P2AEnums.WptType.VOR) {
                    infoWpt = new Wpt(DataMgr.GetVOR(infoWpt.Identifier, infoWpt.CountryCode));
                } else if (infoWpt.Type == P2AEnums.WptType.NDB) {
                    infoWpt = new Wpt(DataMgr.GetNDB(infoWpt.Identifier, infoWpt.CountryCode));
                } else if (infoWpt.Type == P2AEnums.WptType.FIX) {
                    infoWpt = new Wpt(DataMgr.GetNavFix(infoWpt.Identifier, infoWpt.Position));
                }  
            }
            if (infoWpt != null) {
                ShowHideWptInfo(infoWpt);
            }
        }
    }
}
