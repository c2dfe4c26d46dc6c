/*
 * Main window view model: it builds the window's commands, tracks map layers, overlays and panels,
 * relays speech and property-change events to the UI, and runs a one-second timer. The constructor
 * loads settings, wires every command to its execute and can-execute pair, subscribes to global
 * property changes and aircraft profile changes, loads voices and creates the timer. Each timer
 * tick refreshes the time display and, while airborne in the Enroute or InTraffic state,
 * periodically refreshes the flight plan on the UI thread. Other members keep the ATC voice label,
 * window-on-top setting and timer cleanup in step with AppSettings and the active com channel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Speech.Recognition;
using System.Speech.Synthesis;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using WelmeDor.Forms;
using WelmeDor.Map;
using WelmeDor.Map.TileOverlay;
using WelmeDor.Panels;
using WelmeDor.Panels.AptInfo;
using WelmeDor.Panels.Controls;
using WelmeDor.Panels.FltPlanPanels;
using WelmeDor.Panels.Settings;
using WelmeDor.Utilities;
using NAudio.Utils;
using NLog;
using P2ADataLinq;
using P2AEnums = P2ADataLinq.P2AEnums;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Licensing;
using P2ADataLinq.Speech;
using GMap.NET;
using GMap.NET.WindowsPresentation;

namespace WelmeDor.ViewModel
{
    [LicenseProvider(typeof(P2ALicenseProvider))]
    public partial class MainWindowVM : VMBase
    {
        /// <summary>
        /// Provider instance kept alongside the class-level LicenseProvider attribute that names
        /// the same provider type.
        /// </summary>
        P2ALicenseProvider p2ALicenseProvider = new P2ALicenseProvider();
        
        #region PROPERTIES

        private SpeechMgr speechMgr;

        /// <summary>
        /// Seconds counted by onSecondTimerFired toward the next flight plan refresh; it keeps its
        /// value while the refresh conditions are not met, so counting resumes rather than
        /// restarting.
        /// </summary>
        int FltPlanRefreshSecs = 0;

        #region init stuff

        /// <summary>
        /// One-second System.Timers.Timer created in the constructor; its Elapsed handler runs off
        /// the UI thread, which is why UI work inside it goes through the dispatcher.
        /// </summary>
        private Timer secTimer;
        private string _CurrentRandomVoice;
        private FrmNumericEntryPanel frmNumEntryPanel;
        private AlphaNumKeyboard alphaNumKbd;

        /// <summary>
        /// Static, so one main window, map and weather overlay set are shared by every instance and
        /// reachable from other classes without a view model reference.
        /// </summary>
        public static MainWindow mnWindow;
        internal static Map.Map mainMap;
        internal static WxOverlayMatrix wxOverlays;
        internal static WxOverlayMatrix wxSatOverlays;
        private Grid gridMain;
        
        /// <summary>
        /// One overlay per map layer, so each category of markers can be shown, hidden or cleared
        /// on its own.
        /// </summary>
        private MapOverlay overlayUserAcft;
        private MapOverlay overlayAIGround;
        private MapOverlay overlayAIAirborne;
        public MapOverlay overlayFltPlanRoute;
        public MapOverlay overlayActiveAppr;
        public MapOverlay overlayTaxiRoute;
        private MapOverlay overlayApproach;
        private MapOverlay overlayNavFix;
        private MapOverlay overlayApt;
        private MapOverlay overlayVOR;
        private MapOverlay overlayNDB;
        private MapOverlay overlayAirspaces;
        private MapOverlay overlayHiAirways;
        private MapOverlay overlayLoAirways;
        #endregion

        private bool _CanConnectToSIM;
        private AcftMarker userAcftMapMarker;
        private int ptrState;
        private VMCommand _FltStateCommand1;
        private VMCommand _FltStateCommand2;
        private VMCommand _FltStateCommand3;
        private VMCommand _FltStateCommand4;
        private PilotPhraseOptionsPanel pilotPhraseOptionsPanel;
        private ControlFlyIn pilotPhraseOptionsFlyIn;
        private EnumListChoicePanel enumList;
        private ControlFlyIn enumListFlyIn;
        internal bool FltStateSelectionChanging;
        private ObservableCollection<ATCInteraction> _ATCInteractions;
        private ATCInteraction _SelectedATCInteraction;
        private ATCInteractionOption _SelectedPilotInteractionOption;
        private VMCommandT _PlayChatterBtnPressedCommand;
        private bool _PlayChatterIsChecked;
        private VMCommandT _XMTBtnPressedCommand;
        private bool PTTBtnPressed;
        private bool MonitorBtnPressed;
        private VMCommandT _MonitorBtnPressedCommand;
        private AptInfoPanel aptInfoPanel;
        private WptInfoPanel wptInfoPanel;
        private WptInfoVM wptInfoVM;
        private ControlFlyIn aptInfoPanelFlyIn;
        private ControlFlyIn wptInfoPanelFlyIn;
        private bool AptAirspaceVisible;
        private ImageLabelMarker selectedMarker;
        private VMCommand _CenterOnRouteCommand;
        private VMCommand _CenterOnAcftCommand;
        private bool _CenterOnAcftIsChecked;
        private VMCommand _MapTrackUpCommand;
        private VMCommand _AirSpdLabelClickedCommand;
        private VMCommand _AltLabelClickedCommand;
        private VMCommand _TimeLabelClickedCommand;
        private VMCommand _AltimeterLeftClickCommand;
        private VMCommand _AltimeterRightClickCommand;
        private VMCommand _DistETEDisplayBtnClickedCommand;
        private VMCommand _AIAirTrafficVisibleCommand;
        private VMCommand _AIGndTrafficVisibleCommand;
        private AptProcedures aptProcPanel;
        private ControlFlyIn aptProceduresFlyIn;
        private VMCommand _ChartsClickedCommand;
        private VMCommand _ChartsRightClickedCommand;
        private bool ChartsBtnChecked;
        private EnRouteCharts enRouteCharts;
        private ControlFlyIn enRouteChartsFlyIn;
        private VMCommand _EnrouteChartsClickedCommand;
        private FrmAutoPilot frmAutoPilot;
        private VMCommand _AutoPilotCommand;
        private VMCommand _SettingsBtnClickCommand;
        private ControlFlyIn settingsPanelFlyIn;
        private SettingsPanel settingsPanel;
        private VMCommand _InfoBtnClickedCommand;
        private VMCommand _ClearReadbackBtnClickedCommand;
        private VMCommand _AircraftProfileBtnClickCommand;
        private AircraftProfilePanel acftProfilePanel;
        private ControlFlyIn acftProfileFlyIn;
        private MapPanel mapPanel;
        private ControlFlyIn mapFlyIn;
        private XPDRPanel _XPDRPanel;
        private ControlFlyIn XPDRFlyIn;
        private VMCommand _ShowHideMapCommand;
        private double MainWindowHeight;
        private VMCommand _VMShowHideCommInteractionAreaCommand;
        private double gridCommAreaHeight;
        private VMCommand _ShowHideCommAreaCommand;
        private double ComAreaWidth;
        private VMCommand _FreqBtnClickedCommand;
        private VMCommand _FreqBtn2ClickedCommand;
        private FreqPanel freqPanel;
        private ControlFlyIn freqPanelFlyIn;
        private WinFreqs winFreqs;
        private VMCommandT _ComNavXPDRBtnsClickedCommand;
        private RadioStack radioStack;
        private ComNavPanel comNavPanel;
        private ControlFlyIn comNavFlyIn;
        private VMCommandT _IdentBtnPressedCommand;
        private bool IdentBtnPressed;
        private VMCommandT _MapDisplayCommand;
        private P2AEnums.AptDisplayType DisplayedAirportType;
        private GeoPoint DisplayCtrPos;
        private int VORDisplayMode;
        private int VORDisplayRange;
        private int NDBDisplayRange;
        private int NavFixDisplayRange;
        private GeoPoint _LastDisplayUpdatePos;
        private VMCommand _MapAddDepAptCommand;
        private VMCommand _MapAddDestAptCommand;
        private VMCommand _MapAddUserDefinedWptCommand;
        private string _MapModeText;
        private bool _MapTrackUpIsChecked;
        private VMCommand _TaxiDisplayCommand;
        private bool _TaxiDisplayIsChecked;
        private long LastPathUsedId;
        private VMCommand _AirspacesDisplayCommand;
        private bool _AirspacesDisplayIsChecked;
        private bool _AirspacesLoaded;
        private VMCommand _ApproachDisplayCommand;
        private bool _ApproachDisplayIsChecked;
        private VMCommand _FltPlanBtnClickedCommand;
        private VMCommand _ShowMapPanelCommand;
        private VMCommand _MapLayerCommand1;
        private VMCommand _MapLayerCommand2;
        private VMCommand _MapLayerCommand3;
        private VMCommand _MapLayerCommand4;
        private VMCommand _MapLayerCommand5;
        private VMCommand _MapLayerCommand6;
        private VMCommand _MapLayerCommand7;
        private VMCommand _MapLayerCommand8;
        private VMCommand _MapLayerCommand9;
        private VMCommand _MapLayerCommand10;
        private VMCommand _MapLayerCommand11;
        private VMCommand _MapLayerCommand12;
        private VMCommand _MapLayerCommand13;
        private VMCommand _MapLayerCommand14;
        private VMCommand _MapLayerCommand15;
        private VMCommand _MapLayerCommand16;
        private bool _MapLayerIsChecked1;
        private bool _MapLayerIsChecked2;
        private bool _MapLayerIsChecked3;
        private bool _MapLayerIsChecked4;
        private bool _MapLayerIsChecked5;
        private bool _MapLayerIsChecked6;
        private bool _MapLayerIsChecked7;
        private bool _MapLayerIsChecked8;
        private bool _MapLayerIsChecked9;
        private bool _MapLayerIsChecked10;
        private bool _MapLayerIsChecked11;
        private bool _MapLayerIsChecked12;
        private bool _MapLayerIsChecked13;
        private bool _MapLayerIsChecked14;
        private bool _MapLayerIsChecked15;
        private int SatMapProv;
        private int TopoMapProviderNdx;
        private bool _AptDisplayIsChecked;
        private bool _VORsDisplayIsChecked;
        private VMCommand _VORsBtnRightClickedCommand;
        private string _WxRadarTimeText;
        private string _WxSatTimeText;
        private bool _WxRadarIsChecked;
        private bool _WxSatIsChecked;
        private P2AEnums.WxDisplayType _WxRadarDisplayType;
        private P2AEnums.WxDisplayType _WxSatDisplayType;
        private int AirwayDisplayRange;
        private string _AirwayDisplayText;
        private string _AirwayDisplayToolTip;

        /// <summary>
        /// Titles of map info items listed here by name, kept apart from the values that change
        /// with each update.
        /// </summary>
        private List<string> staticInfoTitles = new List<string>() { "CallSign", "Altimeter", "Squawk", "AssignedController", "AssignedAltitude" };
        private ClickMode _XMTBtnClickMode = ClickMode.Press;
        private Brush _ComXMTBtnForecolor = Brushes.AliceBlue;
        private Brush _ComMonitorBtnForecolor = Brushes.AliceBlue;
        /// <summary>
        /// Z-index given to route drawing.
        /// </summary>
        private int routeZIndex = 45;
        private Brush _MapInfoTitleColor = Brushes.DarkBlue;
        private Brush _MapInfoValueColor = Brushes.Blue;
        /// <summary>
        /// AI traffic markers are held in separate lists for all, image, ground and airborne
        /// traffic so each group can be removed from its overlay without searching the map.
        /// </summary>
        private List<GMapMarker> AITrafficMarkers = new List<GMapMarker>();
        private List<AcftMarker> AITrafficImageMarkers = new List<AcftMarker>();
        private List<GMapMarker> GndTrafficMarkers = new List<GMapMarker>();
        private List<GMapMarker> AirTrafficMarkers = new List<GMapMarker>();
        private string _ShowHideMapText = "Hide Map";
        private string _ShowHideCommInteractionText = "Hide";
        private string _ShowHideCommAreaText = "Hide Comms";
        private ClickMode _IdentBtnClickMode = ClickMode.Press;
        private Brush _IdentBtnForecolor = Brushes.LightGray;
        private Brush _IdentBtnBackcolor = Brushes.AliceBlue;
        /// <summary>
        /// Airport display range, starting at 100 until changed.
        /// </summary>
        private int AptDisplayRange = 100;
        /// <summary>
        /// Airports shown now and the set computed for the next update are held apart, so one can
        /// be compared with the other before markers change.
        /// </summary>
        private List<Airport> DisplayedAirports = new List<Airport>();
        private List<Airport> NewDisplayedAirports = new List<Airport>();
        /// <summary>
        /// Marker lists run alongside the matching Displayed data lists, so removing an item means
        /// removing its marker too.
        /// </summary>
        private List<ImageLabelMarker> DisplayedAptMarkers = new List<ImageLabelMarker>();
        private List<VOR> DisplayedVORs = new List<VOR>();
        private List<NDB> DisplayedNDBs = new List<NDB>();
        private List<ImageLabelMarker> DisplayedNDBMarkers = new List<ImageLabelMarker>();
        private List<NavFix> DisplayedNavFixes = new List<NavFix>();
        private List<ImageMarker> DisplayedNavFixMarkers = new List<ImageMarker>();
        /// <summary>
        /// Airspace display type, internal so other classes in the assembly can read or set it;
        /// starts at 3.
        /// </summary>
        internal int DisplayAirspaceType = 3;
        private string _AptDisplayToolTip = "Show Airports with ILS Approaches";
        private string _VORDisplayToolTip = "Show VORs";
        private List<AirwaySegment> DisplayedAirwaySegments = new List<AirwaySegment>();
        private List<string> DisplayedNavFixIdentifiers = new List<string>();
        #endregion
        #region INITIALIZATION
        /// <summary>
        /// Builds the view model; every step sits in one try block, so a failure is logged and the
        /// object is still returned, with later fields and commands left null or at their defaults.
        /// </summary>
        public MainWindowVM()
        {
            try
            {
                // Settings must be loaded first because the log line and later steps read
                // AppSettings values.
                AppSettings.LoadSettings();
                // Derives the utterance log name from the trace log name, e.g.
                // "P2A_3_Trace_File.log" becomes "P2A3_UtterenceLog.audiolog"; Replace changes
                // every ".log" in the string, not only the extension.
                AppSettings.UtterenceLogFileName = DataMgr.LogFileName.Replace("P2A_3_Trace_File", "P2A3_UtterenceLog")
                                                                      .Replace(".log", ".audiolog");
                Log.Info("AppSettings Loaded.  PTT Joystick Name: " + AppSettings.PTTJoyName);
                InitATCInteractions();
                // Each command pairs an action with a predicate the UI checks to enable or disable
                // the bound control.
                ConnectToSIMCommand = new VMCommand(ConnectBtnPressed, CanConnectToSIM);
                
                NewFlightCommand = new VMCommand(StartNewFlight, CanStartNewFlight);

                CenterOnRouteCommand = new VMCommand(CenterOnRoute, CanCenterOnRoute);
                CenterOnAcftCommand = new VMCommand(CenterOnAcft, CanCenterOnAcft);
                MapTrackUpCommand = new VMCommand(MapTrackUp, CanMapTrackUp);
                AltLabelClickedCommand = new VMCommand(AltLabelClicked, CanAltLabelBeClicked);
                TimeLabelClickedCommand = new VMCommand(TimeLabelClicked, CanTimeLabelBeClicked);
                AirSpdLabelClickedCommand = new VMCommand(AirSpdLabelClicked, CanAirSpdLabelBeClicked);
                AltimeterLeftClickCommand = new VMCommand(AltimeterLeftClick, CanAltimeterLeftClick);
                AltimeterRightClickCommand = new VMCommand(AltimeterRightClick, CanAltimeterRightClick);

                AIAirTrafficVisibleCommand = new VMCommand(AIAirTrafficVisible, CanAIAirTrafficBeVisible);
                AIGndTrafficVisibleCommand = new VMCommand(AIGndTrafficVisible, CanAIGndTrafficBeVisible);


                SettingsBtnClickCommand = new VMCommand(SettingsBtnClick, CanSettingsBtnClick);
                AircraftProfileBtnClickCommand = new VMCommand(AircraftProfileBtnClicked, CanAircraftProfileBtnBeClicked);
                InfoBtnClickedCommand = new VMCommand(InfoBtnClicked, CanInfoBtnBeClicked);
                ClearReadbackBtnClickedCommand = new VMCommand(ClearReadbackBtnClicked, CanClearReadbackBtnBeClicked);
                AutoPilotCommand = new VMCommand(AutoPilotBtnClick, CanAutoPilotBtnBeClicked);
                ChartsClickedCommand = new VMCommand(ChartsClicked, CanClickCharts);
                ChartsRightClickedCommand = new VMCommand(ChartsRightClicked, CanRightClickCharts);

                MapAddUserDefinedWptCommand = new VMCommand(AddUserDefinedWpt, CanAddUserDefinedWpt);

                // VMCommandT commands take a parameter, which lets one command serve several
                // buttons or report press and release.
                MapDisplayCommand = new VMCommandT(MapDisplayClicked, CanMapDisplayBeClicked);
                VORsBtnRightClickedCommand = new VMCommand(HideVORs, CanHideVORs);
                MapAddDepAptCommand = new VMCommand(AddDepApt, CanAddDepApt);
                MapAddDestAptCommand = new VMCommand(AddDestApt, CanAddDestApt);

                ShowHideMapCommand = new VMCommand(ShowHideMapBtnClicked, CanShowHideMap);
                ShowHideCommAreaCommand = new VMCommand(ShowHideCommArea, CanShowHideCommArea);
                VMShowHideCommInteractionAreaCommand = new VMCommand(ShowHideCommInteractionArea, CanShowHideCommInteractionArea);
                FreqBtnClickedCommand = new VMCommand(FreqsBtnClicked, CanFreqsBtnBeClicked);
                FreqBtn2ClickedCommand = new VMCommand(FreqsBtn2Clicked, CanFreqsBtn2BeClicked);
                ComNavXPDRBtnsClickedCommand = new VMCommandT(ComNavXPDRBtnsClicked, CanComNavXPDRBtnsBeClicked);

                ShowMapPanelCommand = new VMCommand(ShowMapPanelClick, CanShowMapPanel);
                FltPlanBtnClickedCommand = new VMCommand(FltPlanBtnClicked, CanFltPlanBtnBeClicked);

                XMTBtnPressedCommand = new VMCommandT(XMTBtnIsPressed, CanXMTBtnBePressed);
                IdentBtnPressedCommand = new VMCommandT(IdentBtnIsPressed, CanIdentBtnBePressed);
                MonitorBtnPressedCommand = new VMCommandT(MonitorBtnIsPressed, CanMonitorBtnBePressed);
                PlayChatterBtnPressedCommand = new VMCommandT(PlayChatterBtnIsPressed, CanPlayChatterBtnBePressed);
                DistETEDisplayBtnClickedCommand = new VMCommand(DistETEDisplayrBtnClicked, CanDistETEDisplayBtnBeClicked);

                TaxiDisplayCommand = new VMCommand(TaxiDisplay, CanTaxiDisplay);
                ApproachDisplayCommand = new VMCommand(DisplayApproach, CanDisplayApproach);
                AirspacesDisplayCommand = new VMCommand(DisplayAirspaces, CanDisplayAirspaces);
                EnrouteChartsClickedCommand = new VMCommand(EnrouteChartsClicked, CanClickEnrouteCharts);

                // Subscribes to a static event, so this instance stays referenced by the event
                // source until the handler is removed.
                NotifyPropertyChangedBase.P2A_GlobalPropertyChanged +=
                  new P2A_PropertyChangedEventHandler(onATCMgrPropertyChanged);

                // The collections are created after the commands, so anything that reads them
                // before this point sees null.
                ATCInteractions = new ObservableCollection<ATCInteraction>();
                PilotInteractionOptions = new ObservableCollection<ATCInteractionOption>();
                AircraftProfileMgr.AcftProfileChanged += new AircraftProfileMgr.AircraftProfileChanged(onAircraftProfileChanged);
                VoiceMgr.LoadActiveVoices();

                // Interval is in milliseconds, so Elapsed fires once a second; the timer is only
                // created here, and nothing fires until Start is called.
                secTimer = new Timer(1000);  //Used for Time display
                secTimer.Elapsed += onSecondTimerFired;
             
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MainWindowVM Creation Error: \n" + ex.ToString());
            }
        }
      
        /// <summary>
        /// Runs once a second on a timer thread: notifies the time display, then handles the
        /// periodic flight plan refresh.
        /// </summary>
        private void onSecondTimerFired(Object sender, ElapsedEventArgs e)
        {
            // TimeValueText has no stored value to change, so this notification is what makes the
            // bound label read the current time again.
            RaisePropertyChanged(nameof(TimeValueText));
            // Refresh counting only happens while airborne and enroute or in traffic; on the
            // ground or in any other state the counter simply pauses.
            if (!DataMgr.userAcft.OnGround
                && (DataMgr.FltStateMgr.State == P2AEnums.FlightState.Enroute
                    || DataMgr.FltStateMgr.State == P2AEnums.FlightState.InTraffic))
            {

                // The check is strictly greater than 60: starting from 0, sixty-one ticks raise
                // the counter to 61 and the sixty-second tick refreshes, so refreshes come about
                // every 62 seconds.
                if(FltPlanRefreshSecs > 60)
                {
                    FltPlanRefreshSecs = 0;
                        // The flight plan panel belongs to the UI thread, so the refresh is
                        // marshalled there with Invoke, which blocks this timer thread until it
                        // finishes; the third argument is true only when an active approach exists
                        // and is activated.
                        Application.Current.Dispatcher.Invoke(() => MainWindowVM.mnWindow.fltPlanPanel.fltPlanVM.RefreshFlightPlan(
                        false, false, DataMgr.GPSFltPlan.ActiveApproach != null ? DataMgr.GPSFltPlan.ActiveApproach.IsActivated : false
                        , false, true));
                }
                else
                {
                    FltPlanRefreshSecs++;
                }
            }
        }

        /// <summary>
        /// Flight states listed here are meant to disable pilot ID interaction; the list starts
        /// empty.
        /// </summary>
        List<P2AEnums.FlightState> PilotIDInteractionDisableStates = new List<P2AEnums.FlightState>();

        /// <summary>
        /// Flag for a connection attempt in progress, false until a connect starts.
        /// </summary>
        private bool IsConnecting = false;

        /// <summary>
        /// Name of the current random voice; setting the same string, compared ordinally and
        /// case-sensitively, raises no change notification.
        /// </summary>
        public string CurrentRandomVoice
        {
            get { return _CurrentRandomVoice; }
            set
            {
                if (string.Equals(_CurrentRandomVoice, value, StringComparison.Ordinal))
                    return;
                _CurrentRandomVoice = value;
                RaisePropertyChanged(nameof(CurrentRandomVoice));
            }
        }

        /// <summary>
        /// Computed from AppSettings on every read, so a binding only sees a new value after a
        /// change notification for this property is raised.
        /// </summary>
        public System.Windows.Visibility CurrentATCVoiceVisibility
        {
            get
            {
                if (!AppSettings.DisplayCurrentRandomVoiceName)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }

            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps it attached once to the active channel's
        /// speech manager, even if this runs several times for the same channel.
        /// </summary>
        private void onActiveComChannelChanged()
        {
            ComChannelMgr.ActiveChannel.speechMgr.PhrasePlayStopped -= onActiveChannelSpeechEnded;
            ComChannelMgr.ActiveChannel.speechMgr.PhrasePlayStopped += onActiveChannelSpeechEnded;
        }

        /// <summary>
        /// When a phrase finishes on the active channel, shows the name of the last voice used,
        /// provided the setting is on and both the channel and the voice exist.
        /// </summary>
        private void onActiveChannelSpeechEnded(object sender, NAudio.Wave.StoppedEventArgs e)
        {
            if (AppSettings.DisplayCurrentRandomVoiceName && ComChannelMgr.ActiveChannel != null && ComChannelMgr.ActiveChannel.speechMgr.LastVoiceUsed != null)
            {
                // The label is a UI element, so the update and the visibility notification run on
                // the UI thread through the dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    mnWindow.lblCurrentATCVoice.Text = ComChannelMgr.ActiveChannel.speechMgr.LastVoiceUsed.Name;
                    // Raised after the text is set so the label becomes visible only once it holds
                    // the voice name.
                    RaisePropertyChanged(nameof(CurrentATCVoiceVisibility));
                });
            }
        }
        
        /// <summary>
        /// Backed directly by AppSettings rather than a field; a real change is written to window
        /// settings at once, before listeners are told.
        /// </summary>
        public bool MainWindowOnTop
        {
            get { return AppSettings.MainWindowOnTop; }
            set
            {
                if (MainWindowOnTop == value)
                    return;
                AppSettings.MainWindowOnTop = value;
                AppSettings.SaveWindowSettings(true);
                RaisePropertyChanged(nameof(MainWindowOnTop));
            }
        }

        #endregion
        #region PUBLIC METHODS

        /// <summary>
        /// Stops the timer before disposing it so no further ticks start; the null check covers a
        /// constructor that threw before the timer was created.
        /// </summary>
        public void Dispose()
        {
            if (secTimer != null)
            {
                secTimer.Stop();
                secTimer.Dispose();
            }
        }
        #endregion

    }
}
