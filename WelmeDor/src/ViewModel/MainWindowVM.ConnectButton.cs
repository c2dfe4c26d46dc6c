/*
 * Connects the view model to the simulator when the connect button is pressed, or disconnects if
 * it is already connected. On connect it waits for the simulator link, checks that the user
 * aircraft has a position, resets waypoint progress, and re-attaches input, speech, radio and
 * flight-state handlers. It then starts flight tracking, the com channels, ATC and AI traffic, and
 * refreshes the bound button and channel properties. Two flags are shared with the rest of the
 * class: isConnectedToSIM and ComChannelMgr.ConnectingToSIM. The one-second timer starts only
 * after every handler it could trigger is attached. Last, it picks a default assigned altitude
 * when airborne.
 */
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using WelmeDor.Panels;
using P2ADataLinq.Speech;
using P2ADataLinq.P2AEnums;

namespace WelmeDor.ViewModel
{
    public partial class MainWindowVM : VMBase
    {

        /// <summary>
        /// Toggle handler. As async void, any exception thrown before the try block, in the
        /// disconnect path or in the settings and rule setup, reaches the caller's context rather
        /// than this method's catch.
        /// </summary>
        private async void ConnectBtnPressed()
        {
            // Pressing the button while connected disconnects and skips all of the connect steps
            // below.
            if (isConnectedToSIM)
            {
                DisconnectFromSIM();
                return;
            }

            // Settings and controller rules are loaded only while no interaction subjects exist,
            // so on a reconnect they are not loaded again.
            if (ATCMgr.ControllerInteractionSubjects.Count == 0)
            {
                AppSettings.LoadSettings();
                ATCMgr.SetUpControllerRules();
            }

            ComChannelMgr.ConnectingToSIM = true;
            // Removing before adding keeps exactly one subscription across repeated connects;
            // removing a handler that is not attached does nothing, and a second add would make
            // the handler run twice.
            ComChannelMgr.ActiveComChannelChanged -= onActiveComChannelChanged;
            ComChannelMgr.ActiveComChannelChanged += onActiveComChannelChanged;

            // Chatter is muted while connecting. The finally block puts the saved value back, and
            // clears the connecting flag, on every exit, including the early returns.
            bool tmpChatterEnabled = AppSettings.ChatterEnabled;
            AppSettings.ChatterEnabled = false;

            try
            {
                IsConnecting = true;

                // A false result means no link was made. Unchecking the button puts the toggle
                // back to the disconnected look.
                bool ok = await P2ASIM.Connect();

                if (!ok) //Cannot connect to SIM
                {
                    mnWindow.btnConnect.IsChecked = false;
                    IsConnecting = false;
                    return;
                }

                // The map, weather and altitude steps below all read the aircraft position, so
                // connecting stops here without one. isConnectedToSIM is still false at this
                // point, so the catch logic does not apply.
                if (DataMgr.userAcft == null || DataMgr.userAcft.Position == null || DataMgr.userAcft.Position.IsEmpty)
                {
                    MessageBox.Show("Unable to connect to SIM.");
                    Log.Error("Unable to connect to SIM.  userAcft is null or position unknown.");
                    IsConnecting = false;
                    return;
                }
                // Dispatcher.Invoke runs the map update on the UI thread and blocks until it
                // finishes.
                Application.Current.Dispatcher.Invoke(() => mainMap.Position = DataMgr.userAcft.Position.GMapPos);

                if (frmAutoPilot == null)
                {
                    // The autopilot window is built on the UI thread, and only the first time.
                    Application.Current.Dispatcher.Invoke(() => frmAutoPilot = new FrmAutoPilot());
                }

                // The second version string is appended with a space only when it is not empty.
                Log.Info("SIM version: " + P2ASIM.SIMVersion + (!string.IsNullOrEmpty(P2ASIM.XPVersion) ? " " + P2ASIM.XPVersion : ""));

                // Connecting to SIM event hooks (the user aircraft's PropertyChanged is hooked at start)
                //Set event listener on property changed for every property on every object
                NotifyPropertyChangedBase.GlobalPropertyChanged -= onP2ASIMPropertyChanged;
                NotifyPropertyChangedBase.GlobalPropertyChanged += new PropertyChangedEventHandler(onP2ASIMPropertyChanged);

                // ChatterEnabled still holds the muted false set above, so this writes false. The
                // saved value is put back only in the finally block.
                PlayChatterIsChecked = AppSettings.ChatterEnabled;

                SpeechExchangeMgr.SpeechExchangeEvent -= onSpeechExchangeEventFired;
                SpeechExchangeMgr.SpeechExchangeEvent += new SpeechExchangeMgr.SpeechExchangeEventHandler(onSpeechExchangeEventFired);

                // Weather is requested for the nearest airport's ICAO code.
                if (DataMgr.userAcft != null && !DataMgr.userAcft.Position.IsEmpty) DataMgr.WxMgr.GetWeatherAsync(DataMgr.userAcft.NearestAirport.IcaoCode);

                if (DataMgr.ATCFltPlan != null)
                {
                    // Clears the Passed marks on the route and on each active procedure, so
                    // waypoint progress starts fresh for this connection. Procedures that are null
                    // are skipped.
                    DataMgr.ATCFltPlan.route.Wpts.ForEach(w => w.Passed = false);
                    if (DataMgr.ATCFltPlan.ActiveSID != null) DataMgr.ATCFltPlan.ActiveSID.NamedWpts.ForEach(w => w.Passed = false);
                    if (DataMgr.ATCFltPlan.ActiveSTAR != null) DataMgr.ATCFltPlan.ActiveSTAR.NamedWpts.ForEach(w => w.Passed = false);
                    if (DataMgr.ATCFltPlan.ActiveApproach != null) DataMgr.ATCFltPlan.ActiveApproach.NamedWpts.ForEach(w => w.Passed = false);
                }
                if (DataMgr.GPSFltPlan != null)
                {
                    DataMgr.GPSFltPlan.route.Wpts.ForEach(w => w.Passed = false);
                    if (DataMgr.GPSFltPlan.ActiveSID != null) DataMgr.GPSFltPlan.ActiveSID.NamedWpts.ForEach(w => w.Passed = false);
                    if (DataMgr.GPSFltPlan.ActiveSTAR != null) DataMgr.GPSFltPlan.ActiveSTAR.NamedWpts.ForEach(w => w.Passed = false);
                    if (DataMgr.GPSFltPlan.ActiveApproach != null) DataMgr.GPSFltPlan.ActiveApproach.NamedWpts.ForEach(w => w.Passed = false);
                }

                // Both input managers are initialized before the press and release handlers are
                // attached below.
                SIMMgr.JoyStickMgr.Init();

                //Init hot keys
                SIMMgr.HotKeyMgr.Init();

                // Every input handler is detached first and then attached again below, so
                // connecting more than once never leaves a duplicate subscription.
                radioStack.Ident -= SquawkIdent;
                SIMMgr.HotKeyMgr.IdentKeyPressed -= onIdentBtnPressed;
                SIMMgr.HotKeyMgr.IdentKeyReleased -= onIdentBtnReleased;
                SIMMgr.JoyStickMgr.IdentButtonPressed -= onIdentBtnPressed;
                SIMMgr.JoyStickMgr.IdentButtonReleased -= onIdentBtnReleased;

                SIMMgr.HotKeyMgr.PTTKeyPressed -= onPTTBtnPressed;
                SIMMgr.HotKeyMgr.PTTKeyReleased -= onPTTBtnReleased;
                SIMMgr.JoyStickMgr.PTTButtonPressed -= onPTTBtnPressed;
                SIMMgr.JoyStickMgr.PTTButtonReleased -= onPTTBtnReleased;

                SIMMgr.HotKeyMgr.XPDRModeKeyPressed -= OnXPDRModeKeyPressed;
                SIMMgr.JoyStickMgr.XPDRButtonPressed -= OnXPDRModeKeyPressed;

                SIMMgr.HotKeyMgr.PlayChatterHotKeyPressed -= OnPlayChatterKeyPressed;
                SIMMgr.JoyStickMgr.PlayChatterButtonPressed -= OnPlayChatterKeyPressed;

                SIMMgr.HotKeyMgr.MinimizeHotKeyPressed -= OnMinimizeKeyPressed;
                SIMMgr.JoyStickMgr.MinimizeButtonPressed -= OnMinimizeKeyPressed;

                SIMMgr.JoyStickMgr.CopilotSpeakButtonPressed -= OnCopilotSpeakKeyPressed;
                SIMMgr.HotKeyMgr.CopilotSpeakKeyPressed -= OnCopilotSpeakKeyPressed;

                SIMMgr.HotKeyMgr.IdentKeyPressed -= onIdentBtnPressed;

                // A new delegate built on the same target and method compares equal to the
                // attached one, so this removal works.
                DataMgr.userAcft.P2A_PropertyChanged -= new P2A_PropertyChangedEventHandler(onUserAcftPropertyChanged);

                radioStack.Ident += SquawkIdent;
                SIMMgr.JoyStickMgr.IdentButtonPressed += onIdentBtnPressed;
                SIMMgr.JoyStickMgr.IdentButtonReleased += onIdentBtnReleased;
                SIMMgr.HotKeyMgr.IdentKeyPressed += onIdentBtnPressed;
                SIMMgr.HotKeyMgr.IdentKeyReleased += onIdentBtnReleased;

                SIMMgr.HotKeyMgr.PTTKeyPressed += onPTTBtnPressed;
                SIMMgr.HotKeyMgr.PTTKeyReleased += onPTTBtnReleased;
                SIMMgr.JoyStickMgr.PTTButtonPressed += onPTTBtnPressed;
                SIMMgr.JoyStickMgr.PTTButtonReleased += onPTTBtnReleased;

                SIMMgr.HotKeyMgr.XPDRModeKeyPressed += OnXPDRModeKeyPressed;
                SIMMgr.JoyStickMgr.XPDRButtonPressed += OnXPDRModeKeyPressed;

                SIMMgr.HotKeyMgr.PlayChatterHotKeyPressed += OnPlayChatterKeyPressed;
                SIMMgr.JoyStickMgr.PlayChatterButtonPressed += OnPlayChatterKeyPressed;

                SIMMgr.HotKeyMgr.MinimizeHotKeyPressed += OnMinimizeKeyPressed;
                SIMMgr.JoyStickMgr.MinimizeButtonPressed += OnMinimizeKeyPressed;

                SIMMgr.JoyStickMgr.CopilotSpeakButtonPressed += OnCopilotSpeakKeyPressed;
                SIMMgr.HotKeyMgr.CopilotSpeakKeyPressed += OnCopilotSpeakKeyPressed;

                DataMgr.userAcft.P2A_PropertyChanged += new P2A_PropertyChangedEventHandler(onUserAcftPropertyChanged);

                // From here the catch block treats a failure as a half-finished connection, until
                // the timer starts.
                isConnectedToSIM = true;
                ComChannelMgr.ConnectingToSIM = false;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    CenterOnAcftAsync();
                    AddUserAcftMarker();
                });

                // StateChanged is subscribed before tracking starts and the state is set to AtGate
                // on the ground, so the handler sees those changes. Then the channels take the
                // radios and ATC is readied; the active channel may still be unset, so it is checked
                // before use.
                DataMgr.FltStateMgr.StateChanged -= onFltStateChanged;
                DataMgr.FltStateMgr.StateChanged += onFltStateChanged;
                DataMgr.FltStateMgr.Start();
                DataMgr.FltStateMgr.Evaluate();
                ComChannelMgr.Connect();
                ATCMgr.Initialize();

                //Set event listener to detect when speech ends
                if (ComChannelMgr.ActiveChannel != null && ComChannelMgr.ActiveChannel.speechMgr != null)
                {
                    ComChannelMgr.ActiveChannel.speechMgr.PhrasePlayStopped -= onActiveChannelSpeechEnded;
                    ComChannelMgr.ActiveChannel.speechMgr.PhrasePlayStopped += new SpeechMgr.SpeechMgrEvent(onActiveChannelSpeechEnded);
                }

                if (ComChannelMgr.ActiveChannel != null)
                {
                    ComChannelMgr.ActiveChannel.PropertyChanged -= onActiveComChannelPropertyChanged;
                    ComChannelMgr.ActiveChannel.PropertyChanged += onActiveComChannelPropertyChanged;

                    ComChannelMgr.ActiveChannel.controller.P2A_PropertyChanged -= onControllerPropertyChanged;
                    ComChannelMgr.ActiveChannel.controller.P2A_PropertyChanged += onControllerPropertyChanged;
                }

                if (ComChannelMgr.speechRecognizer.UserNames.Count == 0) ComChannelMgr.speechRecognizer.Init();

                // To show monitor (8.33) button pressed state
                P2ASIM.radioStack.PropertyChanged -= onRadioStackPropertyChanged;
                P2ASIM.radioStack.PropertyChanged += new PropertyChangedEventHandler(onRadioStackPropertyChanged);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The flight-state label and the pilot options are set on the UI thread after
                    // FltStateMgr.Evaluate has run, so they show the evaluated state.
                    mnWindow.lblFltState.Content = CurrentFltStateStr;

                    DisplayPilotInteractionOptions();

                    // GetValueOrDefault counts a null check state as unchecked, so the button ends
                    // up checked.
                    if (!mnWindow.btnConnect.IsChecked.GetValueOrDefault())    // To make sure it's pressed
                    {
                        mnWindow.btnConnect.IsChecked = true;
                    }
                });

                DataMgr.AITrafficMgr.Open();

                // These notifications make bound controls re-read their values now that the
                // connected flag and the channels have changed.
                RaisePropertyChanged("ConnectBtnText");
                RaisePropertyChanged("ConnectBtnImage");
                RaisePropertyChanged("ConnectBtnForecolor");
                RaisePropertyChanged("ActiveComChannelName");
                RaisePropertyChanged("MonitorComChannelName");
                RaisePropertyChanged("PlayChatterIsChecked");
                RaisePropertyChanged("CanAIAirTrafficBeVisible");
                RaisePropertyChanged("CanAIGndTrafficBeVisible");

                Log.Info("ConnectToSIM events fired.");

                // Show monitor button depressed if known
                ComMonitorIsChecked = P2ASIM.radioStack.MonitorInactiveComChannel;
                // Calls the monitor-button handler with a null argument, after ComMonitorIsChecked
                // was set from the radio stack's stored monitor setting.
                MonitorBtnIsPressed(null);

                ShowAirborneTraffic();
                ShowGroundTraffic();

                // On the ground, the map zoom is set to 12 only when the chart weather display is
                // in use. Initial radio frequencies are set only when the copilot changes
                // frequencies and the simulator version is not "XP".
                if (DataMgr.userAcft.OnGround)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (wxDisplayType == WxDisplayType.Chart)
                        {
                            mainMap.Zoom = 12;
                        }

                        if (AppSettings.CopilotChangesFreq && P2ASIM.SIMVersion != "XP")
                        {
                            radioStack.SetInitialRadioFrequencies();
                        }
                    });
                }

                // The timer starts last, once every handler it could trigger has been attached.
                secTimer.Start();

                // Set initial pilot assigned value
                FltPlan activePlan = null;
                // The ATC plan takes priority. The GPS plan is used only when the ATC plan is null
                // or its display route is empty.
                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DisplayRoute.Count > 0) activePlan = DataMgr.ATCFltPlan;
                else if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DisplayRoute.Count > 0) activePlan = DataMgr.GPSFltPlan;

                // A default is set only when no altitude is assigned yet (the value is 0), the
                // aircraft is airborne, and a next ATC waypoint exists. On the ground, or when an
                // altitude is already set, nothing changes.
                if (activePlan != null && ATCMgr.AssignedAltitude == 0 && !DataMgr.userAcft.OnGround && DataMgr.userAcft.NextATCWpt != null)
                {
                    // In flight we need some reasonable default
                    Wpt previous = DataMgr.userAcft.NextATCWpt.PreviousWaypoint;

                    // With no previous waypoint, or a previous leg flown via Departure or SID, the
                    // aircraft is taken to still be climbing, so the cruise altitude is assigned.
                    if (previous == null || new RouteVia[] { RouteVia.Departure, RouteVia.SID }.Contains(previous.ViaType))
                    {
                        ATCMgr.AssignedAltitude = activePlan.CruiseAltitude;
                    }
                    else if (activePlan.ActiveSTAR != null && previous.ViaType == RouteVia.STAR)
                    {
                        // When the STAR's last fix identifier contains the destination ICAO code,
                        // the assigned altitude comes from the fix before it; otherwise it comes
                        // from the last fix. An empty STAR fix list makes Last() throw, which the
                        // catch below logs; the connection is already complete by then.
                        if (activePlan.ActiveSTAR.NamedWpts.Last().Identifier.Contains(activePlan.DestinationAirportICAO))
                        {
                            // NextToLast is used when the last fix names the destination airport,
                            // for example a STAR ending in a fix whose identifier contains the
                            // destination ICAO code.
                            ATCMgr.AssignedAltitude = activePlan.ActiveSTAR.NamedWpts.NextToLast().TargetAltitude;
                        }
                        else
                        {
                            ATCMgr.AssignedAltitude = activePlan.ActiveSTAR.NamedWpts.Last().TargetAltitude;
                        }
                    }
                    else if (previous.ViaType == RouteVia.Approach && activePlan.ActiveApproach != null)
                    {
                        // On an approach leg, the first approach fix's target altitude is
                        // assigned. An empty fix list makes First() throw, and the catch below
                        // logs it.
                        ATCMgr.AssignedAltitude = activePlan.ActiveApproach.NamedWpts.First().TargetAltitude;
                    }
                    else
                    {
                        // Reached for any other leg type, and also for a STAR or Approach leg
                        // whose matching procedure is null.
                        ATCMgr.AssignedAltitude = activePlan.CruiseAltitude;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged. A failure after the connected flag is set but before the timer
                // starts leaves the connection half set up, so it is undone through the disconnect
                // path and the user is told. A failure after the timer start only leaves the
                // default altitude unset, and the connection stays.
                Log.Error("Error in MainWindow.ConnectToSIM: " + ex.ToString());
                // secTimer.Enabled tells the two failure cases apart, because the timer is started
                // only after the last handler is attached.
                if (isConnectedToSIM && !secTimer.Enabled)
                {
                    DisconnectFromSIM();
                    MessageBox.Show("Unable to connect to SIM.");
                }
            }
            finally
            {
                // Runs on every exit, including a failed link and a missing position.
                Log.Info("ConnectToSIM complete.");
                AppSettings.ChatterEnabled = tmpChatterEnabled;
                ComChannelMgr.ConnectingToSIM = false;
            }

        }
    }
}
