/*
 * Connects the main window view model to the sim link, the app settings, the user aircraft feed
 * and the map. Property-change events from AppSettings, P2ASIM (through the global PropertyChanged
 * hook) and userAcft come into handlers here. These handlers either raise the names of derived
 * display properties or move control updates onto the UI dispatcher. Connection state lives in
 * isConnectedToSIM, and DisconnectFromSIM is the single teardown path that closing the window and
 * starting a new flight both go through. Flight-state browsing shares CurrentFltState,
 * FlightStateHistory and ptrState, and InitATCInteractions must run before the pilot commands are
 * bound.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using WelmeDor.ViewModel;
using WelmeDor;
using WelmeDor.Utilities;
using WelmeDor.Forms;
using WelmeDor.Map;
using WelmeDor.Panels;

using P2ADataLinq;
using P2AEnums = P2ADataLinq.P2AEnums;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using P2ADataLinq.Licensing;
using P2ADataLinq.Speech;
using P2ADataLinq.Utilities;
using GMap.NET.WindowsPresentation;
using NAudio.Wave;
using NLog;
using p2adata = P2ADataLinq.Data.DataMgr;

namespace WelmeDor.ViewModel
{
    public partial class MainWindowVM : VMBase
    {
        /// <summary>
        /// Chooses its reaction by the setting's name and ignores names it does not list.
        /// Dispatcher.Invoke runs each control update synchronously on the UI thread, so the
        /// handler returns only after the controls have changed.
        /// </summary>
        public void onAppSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ShowATCAssignments":
                    // Turning the option on calls DisplayStaticATCInfos with an empty list, while
                    // turning it off empties the button panel directly.
                    if (AppSettings.ShowATCAssignments)
                    {
                        DisplayStaticATCInfos(new List<ATCInfo>());
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(
                             new Action(() =>
                             {
                                 mnWindow.panelStaticInfoBtns.Children.Clear(); //no display
                             }));
                    }
                    break;
                case "EnableXPDRIdent":
                    // XPDRIdentEnabled is derived from this setting, so bindings on it must be
                    // told to re-read it.
                    RaisePropertyChanged("XPDRIdentEnabled");
                    break;
                case "ZoomCentersMapOnMouse":
                    Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            // MousePositionAndCenter moves the map centre to the cursor when the
                            // wheel zooms, and MousePositionWithoutCenter zooms about the cursor
                            // but leaves the centre where it is.
                            if (AppSettings.ZoomCentersMapOnMouse)
                                mainMap.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.MousePositionAndCenter;
                            else
                                mainMap.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.MousePositionWithoutCenter;
                        }));
                    break;
                case "ChatterEnabled":
                    // The setting, the view model flag and both check boxes are kept equal. The
                    // settings panel may not exist yet, so its check box is updated only when the
                    // panel is non-null.
                    PlayChatterIsChecked = AppSettings.ChatterEnabled;
                    Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            if (settingsPanel != null)
                                settingsPanel.chkChatterEnabled.IsChecked = PlayChatterIsChecked;

                            mnWindow.btnPlayChatter.IsChecked = PlayChatterIsChecked;
                        }));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Replaces any existing NLog configuration with one that has a single file target at
        /// DataMgr.LogFileName. Only Info through Fatal are written, so Debug and Trace messages
        /// are dropped. The method is static and needs no view model instance.
        /// </summary>
        public static void InitLogging()
        {
            var config = new NLog.Config.LoggingConfiguration();

            var logfile = new NLog.Targets.FileTarget("logfile")
            {
                FileName = DataMgr.LogFileName,
            };

            config.AddRule(LogLevel.Info, LogLevel.Fatal, logfile);
            LogManager.Configuration = config;
        }

        /// <summary>
        /// A read-only pass-through to the user aircraft held by DataMgr, so bindings and the map
        /// code all see the same instance.
        /// </summary>
        public P2ADataLinq.UserAcft userAcft { get { return p2adata.userAcft; } }

        /// <summary>
        /// Setting Owner to the main window ties the dialog's lifetime and minimising to that
        /// window, and Topmost keeps it above other windows.
        /// </summary>
        private void CreateNumEntryPanel()
        {
            frmNumEntryPanel = new FrmNumericEntryPanel();
            frmNumEntryPanel.Topmost = true;
            frmNumEntryPanel.Owner = mnWindow;
        }

        private void CreateAlphaNumKbd()
        {
            alphaNumKbd = new AlphaNumKeyboard();
            alphaNumKbd.Topmost = true;
            alphaNumKbd.Owner = mnWindow;
            // Starts the keyboard with an empty value so that no earlier entry shows.
            alphaNumKbd.txtValue.Text = "";
        }

        /// <summary>
        /// Shutdown order: window geometry is saved before AppSettings.SaveSettings, so the
        /// geometry goes into the same save. Then the autopilot form is closed, the data layer and
        /// the radio stack are closed, and last the sim is torn down, but only if a connection is
        /// up.
        /// </summary>
        public void WindowClosing()
        {
            SaveMainWindowSize();

            AppSettings.SaveSettings();
            if (frmAutoPilot != null)
            {
                frmAutoPilot.Close();
            }
            Log.Info("P2A Closing.");

            p2adata.Close();
            radioStack.Disconnect();
            if (isConnectedToSIM)
                DisconnectFromSIM();
        }

        private void SaveMainWindowSize()
        {
            if (mnWindow != null)
            {
                // Sizes and splitter widths are floored at zero before being stored. The window
                // position is stored unclamped, so a negative Left or Top is kept.
                AppSettings.MainWindowHeight = Math.Max(0, mnWindow.Height);
                AppSettings.MainWindowWidth = Math.Max(0, mnWindow.Width);
                AppSettings.MainWindowX = mnWindow.Left;
                AppSettings.MainWindowY = mnWindow.Top;
                // GridLength.Value is the number held by the length: pixels for an absolute
                // column, or the star factor for a star-sized column.
                AppSettings.MainWinSplitCol1 = Math.Max(0, mnWindow.splitCol1.Width.Value);
                AppSettings.MainWinSplitCol2 = Math.Max(0, mnWindow.splitCol2.Width.Value);
            }
        }
        /// <summary>
        /// Applies the stored height, width and position to the window. The first splitter column
        /// is rebuilt as an absolute-pixel GridLength from the stored number.
        /// </summary>
        private void RestoreMainWindowSize()
        {
            if (mnWindow != null)
            {
                mnWindow.Height = AppSettings.MainWindowHeight;
                mnWindow.Width = AppSettings.MainWindowWidth;
                mnWindow.Left = AppSettings.MainWindowX;
                mnWindow.Top = AppSettings.MainWindowY;

                mnWindow.splitCol1.Width = new GridLength(AppSettings.MainWinSplitCol1);
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged only when a different command object is assigned, and
        /// the other command properties below follow the same pattern.
        /// </summary>
        private VMCommand _ConnectToSIMCommand;
        public VMCommand ConnectToSIMCommand
        {
            get
            {
                return _ConnectToSIMCommand;
            }
            set
            {
                if (object.Equals(_ConnectToSIMCommand, value))
                    return;
                _ConnectToSIMCommand = value;
                RaisePropertyChanged("ConnectToSIMCommand");
            }
        }

        /// <summary>
        /// A re-entry guard used by onP2ASIMPropertyChanged, so that a lost-connection notification
        /// does not start a second teardown while one is running.
        /// </summary>
        bool DisconnectingFromSIM
        {
            get { return _DisconnectingFromSIM; }
            set
            {
                if (_DisconnectingFromSIM == value)
                    return;
                _DisconnectingFromSIM = value;
                RaisePropertyChanged("DisconnectingFromSIM");
            }
        }
        bool _DisconnectingFromSIM;
        /// <summary>
        /// Subscribed through NotifyPropertyChangedBase.GlobalPropertyChanged, so it sees property
        /// changes from any notifier and filters for IsConnected going false. The guard is set
        /// before the Invoke and cleared after it. Because Invoke is synchronous, the guard covers
        /// the whole teardown, including any IsConnected notification raised by P2ASIM.Disconnect
        /// inside DisconnectFromSIM. The taxi route and the ATC info buttons are then reset.
        /// </summary>
        private void onP2ASIMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == "IsConnected") && (P2ASIM.IsConnected == false) && (DisconnectingFromSIM == false))
            {
                DisconnectingFromSIM = true;
                Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        DisconnectFromSIM();
                        mnWindow.btnTaxiRte.IsChecked = false;
                        p2adata.userAcft.TaxiRoute = null;
                        DisplayStaticATCInfos(new List<ATCInfo>());
                    }));
                DisconnectingFromSIM = false;
            }
        }

        /// <summary>
        /// Polls once a second for at most 30 tries, about 30 seconds, until the user aircraft has
        /// a non-empty position. The map is centred after the loop in either case, so if the
        /// position is still empty after 30 tries the map moves to that empty position's GMapPos.
        /// Being async void, callers cannot await it.
        /// </summary>
        public async void CenterOnAcftAsync()
        {
            //need to wait for userAcft.Position to be set before can center
            int counter = 0;
            while (p2adata.userAcft.Position.IsEmpty && counter < 30)
            {
                await Task.Delay(1000);
                counter++;
            }

            mainMap.Position = p2adata.userAcft.Position.GMapPos;
        }

        /// <summary>
        /// Only writes a debug trace and takes no other action when the push-to-talk key is
        /// released.
        /// </summary>
        private void HotKeyMgr_PTTKeyReleased(object sender, EventArgs e)
        {
            Debug.WriteLine("hotKeyMgr_PTTKeyReleased fired ");
        }

        /// <summary>
        /// Connecting requires a current aircraft profile; with none selected the connect command
        /// is disabled.
        /// </summary>
        bool CanConnectToSIM()
        {
            return (AircraftProfileMgr.CurrentAcftProfile != null);
        }

        bool _isConnectedToSIM = false;
        /// <summary>
        /// The connect button's text, image and colour are all derived from this flag, so a real
        /// change raises all three as well as the flag itself.
        /// </summary>
        public bool isConnectedToSIM
        {
            get
            {
                return _isConnectedToSIM;
            }
            set
            {
                if (value != _isConnectedToSIM)
                {
                    _isConnectedToSIM = value;
                    RaisePropertyChanged("isConnectedToSIM");
                    RaisePropertyChanged("ConnectBtnText");
                    RaisePropertyChanged("ConnectBtnImage");
                    RaisePropertyChanged("ConnectBtnForecolor");
                }
            }
        }
        public Brush ConnectBtnForecolor
        {
            get
            {
                if (isConnectedToSIM)
                    return Brushes.Green;
                else
                    return Brushes.AliceBlue;
            }
        }
        /// <summary>
        /// A new BitmapImage is built from a pack URI in the application's Resources on every read.
        /// </summary>
        public BitmapImage ConnectBtnImage
        {
            get
            {
                BitmapImage img;
                if (isConnectedToSIM)
                    img = new BitmapImage(new Uri("pack://application:,,,/Resources/connect321.png"));
                else
                    img = new BitmapImage(new Uri("pack://application:,,,/Resources/disconnect32.png"));

                return img;
            }
        }
        public string ConnectBtnText
        {
            get
            {
                if (isConnectedToSIM)
                    return "Connected";
                else
                    return "Connect";
            }
        }

        /// <summary>
        /// Tears down in order: the sim link, the user aircraft, the autopilot, ATC, the one-second
        /// timer and the flight-state manager, then every map overlay. overlayUserAcft is cleared
        /// without a null check, so it must already exist before this runs. The handlers hooked at
        /// connect time are removed next, followed by the comm channels, the GPS flight plan UI and
        /// AI traffic.
        /// </summary>
        void DisconnectFromSIM()
        {
            P2ASIM.Disconnect();

            p2adata.userAcft.Disconnect();

            if (frmAutoPilot != null)
                frmAutoPilot.autoPilotVM.Disconnect();

            ATCMgr.Disconnect();
            secTimer.Stop();
            isConnectedToSIM = false;
            DataMgr.FltStateMgr.Clear();

            overlayUserAcft.ClearOverlay();
            overlayAIGround?.ClearOverlay();
            overlayAIAirborne?.ClearOverlay();
            overlayApproach?.ClearOverlay();
            overlayAIAirborne?.ClearOverlay();
            overlayAIGround?.ClearOverlay();
            overlayAirspaces?.ClearOverlay();
            overlayHiAirways?.ClearOverlay();
            overlayLoAirways?.ClearOverlay();
            overlayTaxiRoute?.ClearOverlay();

            ApprBtnIsChecked = false;
            // Writes the backing field directly, so no PropertyChanged is raised and none of the
            // setter's other effects run.
            _PlayChatterIsChecked = false;

            // Removing a newly built delegate works because delegate equality compares the target
            // object and the method, not the delegate instance.
            NotifyPropertyChangedBase.GlobalPropertyChanged -= new PropertyChangedEventHandler(onP2ASIMPropertyChanged);

            SpeechExchangeMgr.SpeechExchangeEvent -= new SpeechExchangeMgr.SpeechExchangeEventHandler(onSpeechExchangeEventFired);

            ComChannelMgr.Disconnect();

            // The flight-plan buttons, the options area and the connect button are reset only when
            // a GPS flight plan exists; the plan's state is set to NA first.
            if (DataMgr.GPSFltPlan != null)
            {
                DataMgr.GPSFltPlan.State = P2AEnums.FltPlanState.NA;

                Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        mnWindow.fltPlanPanel.btnFltPlanFile.IsChecked = false;
                        mnWindow.fltPlanPanel.btnValidate.IsChecked = false;
                        mnWindow.scrollOptions.Content = null;
                        mnWindow.btnConnect.IsChecked = false;
                    }));
            }

            DataMgr.AITrafficMgr.Close();
            // The property setter above already cleared the flag and raised notifications; this
            // second write to the field raises nothing.
            _isConnectedToSIM = false;
        }

        private VMCommand _NewFlightCommand;
        public VMCommand NewFlightCommand
        {
            get
            {
                return _NewFlightCommand;
            }
            set
            {
                if (object.Equals(_NewFlightCommand, value))
                    return;
                _NewFlightCommand = value;
                RaisePropertyChanged("NewFlightCommand");
            }
        }

        /// <summary>
        /// Runs the full disconnect first, then wipes the per-flight data: the taxi route, the ATC
        /// flight plan, any pending readback, the speech exchange and the ATC state. The active
        /// comm channel must be non-null here, because it is dereferenced without a check.
        /// </summary>
        void StartNewFlight()
        {
            DisconnectFromSIM();

            Application.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    mnWindow.btnTaxiRte.IsChecked = false;
                }));

            DisplayStaticATCInfos(new List<ATCInfo>());
            p2adata.userAcft.TaxiRoute = null;
            p2adata.ATCFltPlan = null;
            ComChannelMgr.ActiveChannel.speechExchangeMgr.ClearReadbackPending();
            ComChannelMgr.ActiveChannel.speechExchangeMgr.Clear();
            ATCMgr.Clear();
            Log.Info("New Flight Initiated by pilot.");
        }
        /// <summary>
        /// A new flight can only be started while connected, since starting one begins by
        /// disconnecting.
        /// </summary>
        bool CanStartNewFlight()
        {
            return isConnectedToSIM;
        }

        /// <summary>
        /// Black, Blue and Magenta symbols have a matching image on a blue background. The suffix
        /// is inserted before the first dot. Example: "AcftAirlineBlue.png" becomes
        /// "pack://application:,,,/Resources/AcftAirlineBlueBlueBkgnd.png".
        /// </summary>
        public string UserAcftImageName
        {
            get
            {
                // With no call-sign profile, the blue-background airline symbol is used.
                if (CallSignMgr.currentProfile == null)
                    return "pack://application:,,,/Resources/AcftAirlineBlueBlueBkgnd.png";

                string currentProfileFile = CallSignMgr.currentProfile.AcftSymbolFileName;
                if (currentProfileFile.EndsWith("Black.png") ||
                    currentProfileFile.EndsWith("Blue.png") ||
                    currentProfileFile.EndsWith("Magenta.png"))
                {
                    // Takes the text up to the first dot. For example, "AcftGABlack.png" becomes
                    // "AcftGABlackBlueBkgnd.png".
                    string newName = currentProfileFile.Insert(currentProfileFile.IndexOf("."), "BlueBkgnd");
                    return "pack://application:,,,/Resources/" + newName;
                }

                // Symbols of any other colour are used as named, with no suffix.
                return "pack://application:,,,/Resources/" + currentProfileFile;
            }
        }

        /// <summary>
        /// The map marker is rebuilt only while P2ASIM reports a connection.
        /// ClearMarkersWithZIndex(55) removes the old user markers before AddUserAcftMarker adds
        /// new ones. Call signs are refreshed only when the view model's own flag also says
        /// connected. The two property names are raised in every case, so bindings update even when
        /// disconnected.
        /// </summary>
        void onAircraftProfileChanged(EventArgs e)
        {
            if (P2ASIM.IsConnected)
            {
                Application.Current.Dispatcher.Invoke(
                    new Action(() => 
                    {
                        mainMap.ClearMarkersWithZIndex(55);
                        AddUserAcftMarker();
                        if (isConnectedToSIM)
                        {
                            CallSignMgr.currentProfile = CurrentAcftProfile;
                            CallSignMgr.RefreshCallSigns();
                        }
                    }));
            }

            RaisePropertyChanged("CurrentAcftProfile");
            RaisePropertyChanged("UserAcftImageName");
        }

        /// <summary>
        /// The profile is stored in AircraftProfileMgr, and this property only forwards to it. The
        /// setter compares against the getter, so assigning the current profile again raises
        /// nothing. The dotted names and UserAcftImageName are raised because the call sign, tail
        /// and symbol all depend on the profile.
        /// </summary>
        public P2ADataLinq.AircraftProfile CurrentAcftProfile
        {
            get
            {
                return AircraftProfileMgr.CurrentAcftProfile;
            }
            set
            {
                if (object.Equals(CurrentAcftProfile, value))
                    return;
                AircraftProfileMgr.CurrentAcftProfile = value;
                RaisePropertyChanged("CurrentAcftProfile");
                RaisePropertyChanged("CurrentAcftProfile.DisplayCallsign");
                RaisePropertyChanged("CurrentAcftProfile.DisplayTail");
                RaisePropertyChanged("UserAcftImageName");
            }
        }

        /// <summary>
        /// Maps the aircraft's raw property names to the view model's derived display names. For
        /// example, a change to IASStr raises both AirspeedLabelText and AirspeedValueText, since
        /// the label and value shown depend on which of GS, TAS or IAS is chosen. A TaxiRoute
        /// change re-evaluates the taxi display command's CanExecute.
        /// </summary>
        void onUserAcftPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == "GSStr") ||
                (e.PropertyName == "TASStr") ||
                (e.PropertyName == "IASStr"))
            {
                RaisePropertyChanged("AirspeedLabelText");
                RaisePropertyChanged("AirspeedValueText");
            }
            if ((e.PropertyName == "AltAGLStr") || (e.PropertyName == "AltIndicatedStr"))
            {
                RaisePropertyChanged("AltitudeValueText");
                RaisePropertyChanged("AltitudeLabelText");
            }
            if ((e.PropertyName == "AltimeterSetting") || (e.PropertyName == "QNHSetting"))
            {
                RaisePropertyChanged("AltimeterValueText");
            }
            if (e.PropertyName == "DestDistETEStr")
            {
                RaisePropertyChanged("RemainingDistETEStr");
            }
            if (e.PropertyName == "TaxiRoute")
            {
                TaxiDisplayCommand.RaiseCanExecuteChanged();
            }

            if (e.PropertyName == "NextGPSWpt")
            {
                RaisePropertyChanged("DistETEDisplayValueText");
            }

            if (e.PropertyName == "UserAcftPositionLoaded")
            {
                // The first loaded position recentres the map synchronously on the UI thread.
                Application.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    mainMap.Position = p2adata.userAcft.Position.GMapPos;
                }));
            }
        }

        /// <summary>
        /// Handles the aircraft's P2A-specific change events, which carry the new value.
        /// BeginInvoke queues the map move without blocking the thread that raised the event. The
        /// map follows the aircraft when centring or track-up is on, or while IsConnecting is still
        /// true.
        /// </summary>
        private void onUserAcftPropertyChanged(object sender, P2A_PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Position")
            {
                if (AppSettings.MapCenterOnAcft || AppSettings.MapTrackUp || IsConnecting == true)
                {
                    Application.Current.Dispatcher.BeginInvoke(
                        (Action)(() => 
                            {
                                mainMap.Position = p2adata.userAcft.Position.GMapPos;
                            }));

                    // IsConnecting stays set until a position arrives with both latitude and
                    // longitude non-zero. A first fix at latitude 0, longitude 10 therefore leaves
                    // it true, and the map keeps following.
                    if (p2adata.userAcft.Position.Latitude != 0 && p2adata.userAcft.Position.Longitude != 0)
                        IsConnecting = false;
                }
                RaisePropertyChanged("DistDisplayValueText");
                RaisePropertyChanged("ETEDisplayValueText");
                RaisePropertyChanged("TrackDisplayStr");
            }
            if (e.PropertyName == "TrueHeading")
            {
                // In track-up mode the map itself is rotated to the heading, which is why
                // AddUserAcftMarker draws the icon at heading 0.
                if (AppSettings.MapTrackUp)
                {
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        mainMap.Bearing = (int)e.NewValue;
                    }));
                }
            }
            if (e.PropertyName == "NextGPSWpt")
            {
                RaisePropertyChanged("NextWaypoint");

            }
        }

        /// <summary>
        /// Rebuilds the user aircraft display from scratch: it clears the overlay, then adds an
        /// icon marker and a scale-ring marker, both at the current position. Both shapes subscribe
        /// to userAcft's P2A_PropertyChanged, so they track the aircraft's later updates
        /// themselves.
        /// </summary>
        void AddUserAcftMarker()
        {
            overlayUserAcft.ClearOverlay();

            GMapMarker markerUser = new GMapMarker(p2adata.userAcft.Position.GMapPos);
            GMapMarker markerUserScale;

            RingMarker scaleMarker;
            string iconName = @"airplaneGold321.png";
            decimal size = 24;

            // The default gold icon at size 24 is replaced only when the profile names a symbol
            // file. The profile's symbol size then replaces 24 and is truncated to whole pixels,
            // so 24.9 becomes 24.
            if ((AircraftProfileMgr.CurrentAcftProfile != null) && (string.IsNullOrEmpty(AircraftProfileMgr.CurrentAcftProfile.AcftSymbolFileName) == false))
            {
                iconName = AircraftProfileMgr.CurrentAcftProfile.AcftSymbolFileName;
                size = AircraftProfileMgr.CurrentAcftProfile.userAcftSymbolSize;
            }
            userAcftMapMarker = new AcftMarker(mainMap, markerUser, iconName, null);
            userAcftMapMarker.size = new Size((int)size, (int)size);
            p2adata.userAcft.P2A_PropertyChanged += userAcftMapMarker.onUserAcft_PropertyChanged;
            if (AppSettings.MapTrackUp)
                userAcftMapMarker.heading =  0;
            else
                userAcftMapMarker.heading = p2adata.userAcft.TrueHeading;
            markerUser.Shape = userAcftMapMarker;
            overlayUserAcft.AddMarker(markerUser);

            markerUserScale = new GMapMarker(p2adata.userAcft.Position.GMapPos);
            if (AircraftProfileMgr.CurrentAcftProfile != null)
            {
                // Ring colours are profile strings parsed by ColorConverter, which throws on text
                // it cannot read. The ring distances are cast to decimal for the marker.
                scaleMarker = new RingMarker(mainMap, markerUserScale,
                    (Color)ColorConverter.ConvertFromString(AircraftProfileMgr.CurrentAcftProfile.Ring1_Color), 
                    (Color)ColorConverter.ConvertFromString(AircraftProfileMgr.CurrentAcftProfile.Ring2_Color),
                    (decimal)AircraftProfileMgr.CurrentAcftProfile.DistRing1_NM, 
                    (decimal)AircraftProfileMgr.CurrentAcftProfile.DistRing2_NM);
            }
            else
            {
                // Without a profile, two blue rings are drawn at 5 and 10.
                scaleMarker = new RingMarker(mainMap, markerUserScale,
                    System.Windows.Media.Colors.Blue,
                     System.Windows.Media.Colors.Blue,
                     5,
                     10);
            }
            p2adata.userAcft.P2A_PropertyChanged += scaleMarker.onUserAcft_PropertyChanged;
            //add user acft scale rings
            markerUserScale.Shape = scaleMarker;
            overlayUserAcft.AddMarker(markerUserScale);
        }

        #region Pilot Interaction
        /// <summary>
        /// Creates the four pilot-interaction commands with their CanExecute checks. The initial
        /// GroundParked state goes through the CurrentFltState setter, so if it differs from the
        /// current value it becomes the first history entry and the flight-state triggers are set
        /// up.
        /// </summary>
        void InitATCInteractions()
        {
            VMCPilotOptionsStateNext = new VMCommand(PilotOptionsStateNextBtn_Clicked, CanClickPilotOptionsStateNext);
            VMCPilotOptionsStatePrev = new VMCommand(PilotOptionsStatePrevBtn_Clicked, CanClickPilotOptionsStatePrev);
            VMCPilotOptionsStateAll = new VMCommand(PilotOptionsStateAllBtn_Clicked, CanClickPilotOptionsStateAll);

            VMPilotSpeak_BtnClicked = new VMCommand(PilotSpeak_BtnClicked, CanClickPilotSpeak);
            CurrentFltState = P2AEnums.FlightState.GroundParked;
        }

        private ObservableCollection<ATCInteractionOption> _PilotInteractionOptions;
        public ObservableCollection<ATCInteractionOption> PilotInteractionOptions
        {
            get { return _PilotInteractionOptions; }
            set
            {
                if (object.Equals(_PilotInteractionOptions, value))
                {
                    return;
                }
                _PilotInteractionOptions = value;
                RaisePropertyChanged("PilotInteractionOptions");
            }
        }

        P2AEnums.FlightState _CurrentFltState;
        /// <summary>
        /// A new state is appended to the history only when it differs from the last entry, and
        /// ptrState then points at the newest entry. The history is never cut: with [A,B,C] browsed
        /// back to index 0, a new state D gives [A,B,C,D] with ptrState 3. The flight-state
        /// triggers are then rebuilt, and the label is updated only while it is visible.
        /// </summary>
        internal P2AEnums.FlightState CurrentFltState
        {
            get { return _CurrentFltState; }
            set
            {
                if (_CurrentFltState != value)
                {
                    _CurrentFltState = value;
                    RaisePropertyChanged("CurrentFltStateStr");
                    RaisePropertyChanged("CurrentFltState");

                    if (FlightStateHistory.Count == 0)
                    {
                        FlightStateHistory.Add(CurrentFltState);
                        ptrState = FlightStateHistory.Count - 1;
                    }
                    else
                    {
                        if (FlightStateHistory.Count > 0)
                        {
                            if (value != FlightStateHistory.Last())
                            {
                                FlightStateHistory.Add(CurrentFltState);
                                ptrState = FlightStateHistory.Count - 1;
                            }
                        }
                    }

                    if (DataMgr.FltStateMgr != null)
                        DataMgr.FltStateMgr.SetUpFlightStateTriggers();

                    Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            if (mnWindow != null && mnWindow.lblFltState.Visibility == Visibility.Visible)
                                mnWindow.lblFltState.Content = CurrentFltStateStr;
                        }));
                }
            }
        }

        /// <summary>
        /// Ignores notifications where the state did not change. Otherwise it records the state
        /// through the setter and rebuilds the options list on the UI thread.
        /// </summary>
        private void onFltStateChanged(P2AEnums.FlightState OldState, P2AEnums.FlightState NewState)
        {
            if (NewState != OldState)
            {
                CurrentFltState = NewState;
                Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        DisplayPilotInteractionOptions();
                    }));
            }
        }

        private List<P2AEnums.FlightState> _FlightStateHistory = new List<P2AEnums.FlightState>();
        private List<P2AEnums.FlightState> FlightStateHistory
        {
            get { return _FlightStateHistory; }
            set
            {
                if (object.Equals(_FlightStateHistory, value))
                {
                    return;
                }
                _FlightStateHistory = value;
                RaisePropertyChanged("FlightStateHistory");
            }
        }

        private VMCommand _VMCPilotOptionsStateNext;
        public VMCommand VMCPilotOptionsStateNext
        {
            get
            {
                return _VMCPilotOptionsStateNext;
            }
            set
            {
                if (object.Equals(_VMCPilotOptionsStateNext, value))
                {
                    return;
                }
                _VMCPilotOptionsStateNext = value;
                RaisePropertyChanged("VMCPilotOptionsStateNext");
            }
        }
        /// <summary>
        /// Steps forward through the history, stopping at the last entry: with 3 entries and
        /// ptrState 2, it stays at 2. The backing field is written directly, so browsing adds no
        /// history, raises no PropertyChanged and leaves the triggers alone; only the label and the
        /// options list are refreshed.
        /// </summary>
        void PilotOptionsStateNextBtn_Clicked()
        {
            if (ptrState < FlightStateHistory.Count - 1)
                ptrState++;

            if (FlightStateHistory.Count > ptrState)
            {
                _CurrentFltState = FlightStateHistory[ptrState];
                Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        if (mnWindow != null)
                            mnWindow.lblFltState.Content = CurrentFltStateStr;
                        DisplayPilotInteractionOptions();
                    }));
            }
        }
        bool CanClickPilotOptionsStateNext()
        {
            return ConnectedToSIM();
        }

        private VMCommand _VMCPilotOptionsStatePrev;
        public VMCommand VMCPilotOptionsStatePrev
        {
            get
            {
                return _VMCPilotOptionsStatePrev;
            }
            set
            {
                if (object.Equals(_VMCPilotOptionsStatePrev, value))
                {
                    return;
                }
                _VMCPilotOptionsStatePrev = value;
                RaisePropertyChanged("VMCPilotOptionsStatePrev");
            }
        }
        /// <summary>
        /// Steps back through the history, stopping at index 0, and refreshes the display the same
        /// way as the forward step.
        /// </summary>
        void PilotOptionsStatePrevBtn_Clicked()
        {
            if (ptrState > 0)
                ptrState--;

            if (FlightStateHistory.Count > ptrState)
            {
                _CurrentFltState = FlightStateHistory[ptrState];
                Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        if (mnWindow != null)
                            mnWindow.lblFltState.Content = CurrentFltStateStr;
                        DisplayPilotInteractionOptions();
                    }));
            }
        }
        bool CanClickPilotOptionsStatePrev()
        {
            return ConnectedToSIM();
        }

        private VMCommand _VMCPilotOptionsStateAll;
        public VMCommand VMCPilotOptionsStateAll
        {
            get
            {
                return _VMCPilotOptionsStateAll;
            }
            set
            {
                if (object.Equals(_VMCPilotOptionsStateAll, value))
                {
                    return;
                }
                _VMCPilotOptionsStateAll = value;
                RaisePropertyChanged("VMCPilotOptionsStateAll");
            }
        }
        /// <summary>
        /// Goes through the setter, so All is added to the history like any real state change and
        /// the triggers are set up for it.
        /// </summary>
        void PilotOptionsStateAllBtn_Clicked()
        {
            CurrentFltState = P2AEnums.FlightState.All;
            Application.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    DisplayPilotInteractionOptions();
                }));
        }
        bool CanClickPilotOptionsStateAll()
        {
            return ConnectedToSIM();
        }

        private VMCommand _VMPilotSpeak_BtnClicked;
        public VMCommand VMPilotSpeak_BtnClicked
        {
            get
            {
                return _VMPilotSpeak_BtnClicked;
            }
            set
            {
                if (object.Equals(_VMPilotSpeak_BtnClicked, value))
                {
                    return;
                }
                _VMPilotSpeak_BtnClicked = value;
                RaisePropertyChanged("VMPilotSpeak_BtnClicked");
            }
        }
        /// <summary>
        /// An option coloured AliceBlue is treated as not speakable, so the click does nothing.
        /// Otherwise its phrase is loaded into the active channel's speech manager and spoken.
        /// </summary>
        void PilotSpeak_BtnClicked()
        {
            if (CurrentATCInteraction == null)
                return;

            if (CurrentATCInteraction.DisplayForecolor == "AliceBlue")
            {
                return;
            }

            ComChannelMgr.ActiveChannel.speechMgr.PilotPhrase = CurrentATCInteraction.SpokenPhrase;
            ComChannelMgr.ActiveChannel.speechMgr.SpeakPilotPhrase();
        }
        /// <summary>
        /// Enabled when the active channel already holds a pilot phrase, or when a speakable
        /// interaction with a non-empty phrase is selected. With no active channel, it is always
        /// disabled.
        /// </summary>
        bool CanClickPilotSpeak()
        {
            if ((ComChannelMgr.ActiveChannel != null) && (!string.IsNullOrEmpty(ComChannelMgr.ActiveChannel.speechMgr.PilotPhrase)))
                return true;

            if ((ComChannelMgr.ActiveChannel != null) && (CurrentATCInteraction != null) && (!string.IsNullOrEmpty(CurrentATCInteraction.SpokenPhrase)) && (CurrentATCInteraction.DisplayForecolor != "AliceBlue"))
                return true;

            return false;
        }

        /// <summary>
        /// A readback is possible only after the active channel has recorded a say-it phrase.
        /// </summary>
        bool CanClickPilotReadback()
        {
            if ((ComChannelMgr.ActiveChannel != null) && !string.IsNullOrEmpty(ComChannelMgr.ActiveChannel.speechMgr.LastSayItPhrase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The value is stored in AppSettings and the speech settings are saved at once, so a
        /// change survives a restart without a general settings save.
        /// </summary>
        public bool UseAdvancedPilotInteractions
        {
            get { return AppSettings.UseAdvancedPilotInteractions; }
            set
            {
                if (UseAdvancedPilotInteractions != value)
                {
                    AppSettings.UseAdvancedPilotInteractions = value;
                    AppSettings.SaveSpeechSettings();
                    RaisePropertyChanged("UseAdvancedPilotInteractions");
                }
            }
        }

        /// <summary>
        /// Does nothing for an option with no valid phrases. When there is an active controller and
        /// the first phrase does not already begin with its spoken type name, every phrase's
        /// variables are refreshed and any empty DisplayPhrase falls back to the raw Phrase. The
        /// panel is shown whether or not there is a controller.
        /// </summary>
        private void DisplayAdvancedPilotOptions(ATCInteractionOption option)
        {
            if (option.ValidPhraseOptions.Count > 0)
            {
                ATCController activeATC = P2ASIM.radioStack.ActiveComCtlr;

                if (activeATC != null)
                {
                    if (!(option.ValidPhraseOptions.First().Phrase.StartsWith(activeATC.SpokenTypeName)))
                    {
                        foreach (PhraseOption po in option.ValidPhraseOptions)
                        {
                            po.RefreshPhraseVariables();
                            if (string.IsNullOrEmpty(po.DisplayPhrase))
                            {
                                po.DisplayPhrase = po.Phrase;
                            }
                        }
                    }
                }

                DisplayAdvancedPilotPhraseOptionsPanel(option);
            }

        }

        /// <summary>
        /// The panel is created once, on first use, and added to the main grid at height 0. A
        /// height of 0 means hidden, so each call toggles the panel: a hidden panel receives the
        /// option and flies in from the right, and a shown panel flies out.
        /// </summary>
        internal void DisplayAdvancedPilotPhraseOptionsPanel(ATCInteractionOption phraseOption)
        {
            if (pilotPhraseOptionsPanel == null)
            {
                pilotPhraseOptionsPanel = new PilotPhraseOptionsPanel(this);
                pilotPhraseOptionsPanel.btnBack.Click += new RoutedEventHandler(onpilotPhraseOptionsPanelBackBtn_Clicked);
                pilotPhraseOptionsPanel.Height = 0;
                pilotPhraseOptionsPanel.Margin = new Thickness(0, 60, 30, 0);
                pilotPhraseOptionsPanel.Width = 550;
                pilotPhraseOptionsPanel.HorizontalAlignment = HorizontalAlignment.Right;
                pilotPhraseOptionsPanel.VerticalAlignment = VerticalAlignment.Top;
                pilotPhraseOptionsFlyIn = new ControlFlyIn();
                gridMain.Children.Add(pilotPhraseOptionsPanel);

            }

            if (pilotPhraseOptionsPanel.Height == 0)
            {
                pilotPhraseOptionsPanel.PilotOption = phraseOption;

                pilotPhraseOptionsFlyIn.FlyIn(mnWindow, pilotPhraseOptionsPanel, P2AEnums.FlyInFromLocation.RIGHT,
                    250, 250, false, false);
            }
            else
            {
                pilotPhraseOptionsFlyIn.FlyOut();
            }

        }
        /// <summary>
        /// Once speech is recognised, the advanced options are hidden.
        /// </summary>
        private void onATCListenerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SpeechRecognized")
            {
                HideAdvancedPilotOptions();
            }
        }

        #endregion  Pilot interaction

    }
}
