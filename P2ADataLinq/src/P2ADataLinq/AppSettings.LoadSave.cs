/*
 * Holds the application's settings in static fields and moves them to and from the AppDataMgr
 * store. LoadSettings initialises the store under the "P2ADataLinq" name and runs the per-area
 * loaders in a fixed order. It then reads a further set of keys straight into fields and
 * properties, and subscribes to aircraft profile changes so the ATC radii and altitudes follow the
 * current profile. SaveSettings runs the matching savers, writes the remaining keys and ends with
 * AppDataMgr.SaveAppSettings. Change notification goes through the static PropertyChanged event,
 * raised by RaisePropertyChanged with a null sender.
 */
using AudioSwitcher.AudioApi.CoreAudio;
using NLog;
using P2ADataLinq.Speech;
using P2ADataLinq.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using System.Windows.Interop;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class AppSettings
    {
        /// <summary>
        /// NLog logger named after this class; LoadSettings writes any exception it catches here.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static event with explicit accessors over the _propertyChanged delegate, so handlers
        /// attach to the class rather than to an instance; RaisePropertyChanged is what fires it.
        /// </summary>
        public static event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        public static string UtterenceLogFileName
        {
            get { return _utterenceLogFileName; }
            set { _utterenceLogFileName = value; }
        }

        static InternationalUnitValue _intlUnits = InternationalUnitValue.US;

        static List<string> _itemList = new List<string>() { "Low Altitude", "Medium Altitude", "High Altitude", "ENR Low", "ENR High" };


        #region Class Members

        static int _DefaultEnrRteIdx = 1;
        /// <summary>
        /// Starts with eight entries and only index 1 set, so any code indexing into it must stay
        /// below 8.
        /// </summary>
        static bool[] _DispFltPlnItemStates = new bool[] {false, true, false, false, false,
                false, false, false };

        static int _UserActivityTimeout = 100;

        static bool _DisplayNonAIRAC_Airports = false;
        /// <summary>
        /// Two resend times in milliseconds, the second two and a half times the first (1000 and
        /// 2500).
        /// </summary>
        static int _MapResendTimeInMS1 = 1000;
        static int _MapResendTimeInMS2 = 2500;

        /// <summary>
        /// These defaults match the fallbacks LoadSettings passes to AppDataMgr.GetValue ("Knots",
        /// "Feet", "Sim Start" and the string "Hg with a leading double quote). A missing key
        /// therefore gives the same value as never loading at all, so change both places together.
        /// </summary>
        static string _airspeedDisplayType = "Knots";
        static string _altitudeDisplayType = "Feet";
        static string _flagDisplayed = "Sim Start";
        static string _altimeterDisplayType = "\"Hg";
        
        static int _splashTimeDelay = 12;
        static List<string> _AefsList = new List<string>();

        /// <summary>
        /// Both collections start empty; their elements are AudioSwitcher CoreAudioDevice objects.
        /// </summary>
        static ObservableCollection<CoreAudioDevice> _defaultPlaybackDevices = new ObservableCollection<CoreAudioDevice>();
        static ObservableCollection<CoreAudioDevice> _defaultCaptureDevices = new ObservableCollection<CoreAudioDevice>();

        // Real World Settings Properties
        static ObservableCollection<string> _defaultVoices = new ObservableCollection<string>(new List<string> { "Joanna", "Matthew" });

        // Voice Packages
        public static List<Voice> DefinedVoices = new List<Voice>();

        // Windows Settings Properties
        static float _speechVolume = 1.5f;
        static float _speechRate = 0.5f;

        static bool _displayFltPlnOnStartup = false;
        static bool _showJoystickGUID = false;

        // FSUIPC Settings
        static int _tcpIP_ReadTimeout = 2;
        static int _tcpIP_SocketTimeout = 5;

        /// <summary>
        /// An ObservableCollection, so bound lists see entries being added or removed; "localhost"
        /// is the first entry and also the default of _currentLocalHost_IP.
        /// </summary>
        static ObservableCollection<string> _tcpIP_Addresses = new ObservableCollection<string>(new List<string> { "localhost", "10.254.100.85" });
        static ObservableCollection<string> _tcpIP_LocalHosts = new ObservableCollection<string>();
        static string _currentLocalHost_IP = "localhost";

        static int _FSUIPC_DefaultSocketRetries = 10;
        static int _CopilotDefaultSendRetries = 35;

        /// <summary>
        /// readonly, so these two intervals are fixed for the whole run and cannot be changed by
        /// loading settings.
        /// </summary>
        private static readonly int _fsuipcReadWriteInterval = 250;
        private static readonly int _copilotReadWriteIbterval = 25;
        #endregion

        #region Getter/Setters

        /// <summary>
        /// CallerMemberName lets a property setter call this with no argument and still pass its
        /// own name; a call inside the AirspeedDisplayType setter would send "AirspeedDisplayType".
        /// The sender is null because there is no instance, and the ?. means nothing happens when
        /// no handler is attached.
        /// </summary>
        public static void RaisePropertyChanged([CallerMemberName] string PropertyName = "")
        {
            _propertyChanged?.Invoke(null, new PropertyChangedEventArgs(PropertyName));
        }

        public static bool DeleteGMapCacheOnStartup
        {
            get { return _deleteGMapCacheOnStartup; }
            set { _deleteGMapCacheOnStartup = value; }
        }

        public static string AirspeedDisplayType { get { return _airspeedDisplayType; } set { _airspeedDisplayType = value; } }
        public static string AltitudeDisplayType { get { return _altitudeDisplayType; } set { _altitudeDisplayType = value; } }
        public static string AltimeterDisplayType { get { return _altimeterDisplayType; } set { _altimeterDisplayType = value; } }

        // The voices chosen by ATISVoiceName and CopilotVoiceName, and the aircraft performance
        // profile the runways are picked for.
        public static Voice ATISVoice { get; set; }
        public static Voice CopilotVoice { get; set; }
        public static ACFTPRF PerfProfile { get; set; }

        /// <summary>
        /// Rebuilt on every read by plain concatenation with no separator added; AppDomain
        /// BaseDirectory normally ends with one, so a base of C:\App\ gives C:\App\Grammars.
        /// </summary>
        public static string GrammarDirectory
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory + "Grammars";
            }
        }

        #endregion


        #region Load/Save Settings


        /// <summary>
        /// AppDataMgr.Init must run before any Get call. All steps share one try, so an exception
        /// in any loader skips every later step, including the profile subscription, and is only
        /// logged. Settings not yet reached keep their field defaults.
        /// </summary>
        public static void LoadSettings()
        {
            try
            {
                // Init AppDataMgr to defaults
                AppDataMgr.Init("P2ADataLinq");


                // Runs first, so the optional map cache deletion happens before any other loader.
                LoadStartupSettings();
                LoadMiscSettings();

                LoadDataInfo();
                
                LoadSystemToneFileNames();
                LoadChatterOptions();

                LoadSoundSettings();
                LoadWindowSettings();
                LoadFltPlanSettings();

                LoadATCSettings();
                LoadWxSettings();
                LoadVoiceSettings();
                LoadFolderSettings();
                LoadDataMntSettings();
                LoadAITrafficSettings();
                LoadSpeechSettings();

                LoadJoyHotBtnSettings();


                DisplayNonAIRACAirports = AppDataMgr.GetBooleanValue("DisplayNonAIRACAirports", false);

                _googleUserMapFilespec = (string)AppDataMgr.GetValue("GoogleUserMapFilespec", "");
                _p3DWebAPIUrl = (string)AppDataMgr.GetValue("P3DWebAPIUrl", "");

                ZoomCentersMapOnMouse = AppDataMgr.GetBooleanValue("ZoomCentersMapOnMouse", true);

                _tcpipUsed = AppDataMgr.GetBooleanValue("TCPIP_Used", false);
                _tcpipShowIPInfo = AppDataMgr.GetBooleanValue("TCPIP_ShowIP_Info", false);

                // A (string) cast on the stored object: a missing value falls back to the given
                // default, a null gives null, and a non-string throws InvalidCastException, which
                // the catch below turns into a log entry that also skips the remaining reads.
                _airspeedDisplayType = (string)AppDataMgr.GetValue("AirspeedDisplayType", "Knots");
                _altitudeDisplayType = (string)AppDataMgr.GetValue("AltitudeDisplayType", "Feet");
                _flagDisplayed = (string)AppDataMgr.GetValue("FlagDisplayed", "Sim Start");
                _altimeterDisplayType = (string)AppDataMgr.GetValue("AltimeterDisplayType", "\"Hg");
                _distETEDisplayDisplayType = (string)AppDataMgr.GetValue("DistETEDisplayDisplayType", "Nautical Miles");

                OverwriteExistingExportFiles = AppDataMgr.GetBooleanValue("OverwriteExistingExportFiles", true);
                DisplayFltPlanOnStartup = AppDataMgr.GetBooleanValue("DisplayFltPlanOnStartup", true);

                // Subscribed last, so it only happens once every load step has succeeded. The
                // handler is not invoked here; this method does not itself copy the current
                // profile's radii and altitudes.
                AircraftProfileMgr.AcftProfileChanged += new AircraftProfileMgr.AircraftProfileChanged(onAircraftProfileChanged);
            }
            catch (Exception ex)
            {
                _logger.Error("Error in AppSettings.loadSettings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Copies the current aircraft profile's tower, departure and approach radii, top altitudes
        /// and altitude-change lead time into the settings. When no profile is current nothing
        /// changes and the previous values remain. The ?? 0 turns any null read into 0.
        /// </summary>
        public static void onAircraftProfileChanged(EventArgs e)
        {
            if (AircraftProfileMgr.CurrentAcftProfile != null)
            {
                TowerRadiusNM = AircraftProfileMgr.CurrentAcftProfile?.TowerRadiusNM ?? 0;
                DepartureRadiusNM = AircraftProfileMgr.CurrentAcftProfile?.DepartureRadiusNM ?? 0;
                ApproachRadiusNM = AircraftProfileMgr.CurrentAcftProfile?.ApproachRadiusNM ?? 0;

                TowerAltitudeFt = AircraftProfileMgr.CurrentAcftProfile?.TowerTopAltitude ?? 0;
                AppDepAltitudeFt = AircraftProfileMgr.CurrentAcftProfile?.ApprDepTopAltitude ?? 0;
                AltitudeChangeLeadTimeSec = AircraftProfileMgr.CurrentAcftProfile?.AltChangeLeadTimeSecs ?? 0;
            }
        }

        /// <summary>
        /// Per-area savers run first, then the directly written keys, and SaveAppSettings comes
        /// last so that it runs after every value has been set. SaveJoyHotBtnSettings is called
        /// without ForceSave here, so it relies on that final call.
        /// </summary>
        public static void SaveSettings()
        {
            SaveStartupSettings();

            SaveWindowSettings();
            SaveMiscSettings();
            SaveChatterOptions();

            SaveFltPlanSettings();

            SaveATCSettings();
            SaveWxSettings();

            SaveSoundSettings();
            SaveVoiceSettings();

            SaveFolderSettings();
            SaveDataMntSettings();

            SaveAITrafficSettings();

            SaveSpeechSettings();

            SaveJoyHotBtnSettings();

           
            AppDataMgr.SetValue("GoogleUserMapFilespec", _googleUserMapFilespec);
            AppDataMgr.SetValue("P3DWebAPIUrl", _p3DWebAPIUrl);
            
            AppDataMgr.SetBooleanValue("DisplayNonAIRACAirports", DisplayNonAIRACAirports);

            AppDataMgr.SetBooleanValue("TCPIP_Used", _tcpipUsed);
            AppDataMgr.SetBooleanValue("TCPIP_ShowIP_Info", _tcpipShowIPInfo);
        

            AppDataMgr.SetValue("AirspeedDisplayType", AirspeedDisplayType);
            AppDataMgr.SetValue("AltitudeDisplayType", AltitudeDisplayType);
            AppDataMgr.SetValue("AltimeterDisplayType", AltimeterDisplayType);
            AppDataMgr.SetValue("DistETEDisplayDisplayType", DistETEDisplayDisplayType);
            AppDataMgr.SetBooleanValue("OverwriteExistingExportFiles", OverwriteExistingExportFiles);

            AppDataMgr.SetBooleanValue("HotKeysRequireFocus", HotKeysRequireFocus);

            AppDataMgr.SetBooleanValue("XPDRModeHotKeyEnabled", XPDRModeHotKeyEnabled);
         

            // Stored under "ImmediateSpeak…" key names although the properties are named
            // CopilotSpeak…; whatever reads these values back must use the same key names.
            AppDataMgr.SetBooleanValue("ImmediateSpeakHotKeyEnabled", CopilotSpeakHotKeyEnabled);
            AppDataMgr.SetBooleanValue("ImmediateSpeakJoystickBtnEnabled", CopilotSpeakJoystickBtnEnabled);

            AppDataMgr.SetBooleanValue("PlayChatterHotKeyEnabled", PlayChatterHotKeyEnabled);
            AppDataMgr.SetBooleanValue("PlayChatterJoystickBtnEnabled", PlayChatterJoystickBtnEnabled);

            AppDataMgr.SetBooleanValue("MinimizeHotKeyEnabled", MinimizeHotKeyEnabled);
            AppDataMgr.SetBooleanValue("MinimizeJoystickBtnEnabled", MinimizeJoystickBtnEnabled);

            AppDataMgr.SetBooleanValue("PTTJoystickBtnEnabled", PTTJoystickBtnEnabled);
            AppDataMgr.SetBooleanValue("PTTHotKeyEnabled", PTTHotKeyEnabled);

            AppDataMgr.SetBooleanValue("SIMConnectJoystickBtnEnabled", SIMConnectJoystickBtnEnabled);
            AppDataMgr.SetBooleanValue("SIMConnectHotKeyEnabled", SIMConnectHotKeyEnabled);

            AppDataMgr.SetBooleanValue("IdentJoystickBtnEnabled", IdentJoystickBtnEnabled);
            AppDataMgr.SetBooleanValue("XPDRModeJoystickBtnEnabled", XPDRModeJoystickBtnEnabled);

            AppDataMgr.SetBooleanValue("IdentHotKeyEnabled", IdentHotKeyEnabled);
            AppDataMgr.SetBooleanValue("SpeechOutputHotKeyEnabled", SpeechOutputHotKeyEnabled);

            AppDataMgr.SetBooleanValue("DisplayFltPlanOnStartup", DisplayFltPlanOnStartup);

            AppDataMgr.SaveAppSettings();
        }

        public static void SaveStartupSettings()
        {
            AppDataMgr.SetBooleanValue("DeleteGMapCacheOnStartup", DeleteGMapCacheOnStartup, true);
        }
        /// <summary>
        /// A one-shot request. Reading true clears the flag and writes false back before the
        /// deletion starts, so the cache is removed on one startup only, even if the delete then
        /// throws.
        /// </summary>
        public static void LoadStartupSettings()
        {
            DeleteGMapCacheOnStartup = AppDataMgr.GetBooleanValue("DeleteGMapCacheOnStartup", false);

            if (DeleteGMapCacheOnStartup)
            {
                DeleteGMapCacheOnStartup = false;
                AppDataMgr.SetBooleanValue("DeleteGMapCacheOnStartup", DeleteGMapCacheOnStartup, true);

               
                // Resolves to the GMap.NET folder under the user's local application data, for
                // example %LOCALAPPDATA%\GMap.NET.
                string gmapFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\GMap.NET";
                
                // A recursive delete of the whole folder. A locked file makes Directory.Delete
                // throw, and that exception propagates to the catch in LoadSettings, which stops
                // the loaders after this one.
                if (System.IO.Directory.Exists(gmapFolderPath)) System.IO.Directory.Delete(gmapFolderPath, true);

            }
        }

        /// <summary>
        /// Writes each joystick binding as a name, a GUID string and a button number, and each
        /// hotkey as a key code and modifier pair, all with false as the third argument. Only with
        /// ForceSave does it call SaveAppSettings itself; SaveSettings calls it without ForceSave
        /// and persists afterwards.
        /// </summary>
        public static void SaveJoyHotBtnSettings(bool ForceSave = false)
        {
            // Joystick logging and hotkeys
            AppDataMgr.SetBooleanValue("ShowJoystickGUID", ShowJoystickGUID, false);

            AppDataMgr.SetValue("PTTSpeakJoyName", PTTJoyName, false);
            AppDataMgr.SetValue("PTTSpeakJoyGUID", PTTJoyGUIDStr, false);
            AppDataMgr.SetValue("PTTSpeakBtnNum", PTTBtnNum, false);

            AppDataMgr.SetValue("SIMConnectJoyName", SIMConnectJoyName, false);
            AppDataMgr.SetValue("SIMConnectJoyGUID", SIMConnectJoyGUIDStr, false);
            AppDataMgr.SetValue("SIMConnectBtnNum", SIMConnectBtnNum, false);

            AppDataMgr.SetValue("IdentJoyName", IdentJoyName, false);
            AppDataMgr.SetValue("IdentJoyGUID", IdentJoyGUIDStr, false);
            AppDataMgr.SetValue("IdentBtnNum", IdentBtnNum, false);

            AppDataMgr.SetValue("CopilotSpeakJoyName", CopilotSpeakJoyName, false);
            AppDataMgr.SetValue("CopilotSpeakJoyGUID", CopilotSpeakJoyGUIDStr, false);
            AppDataMgr.SetValue("CopilotSpeakBtnNum", CopilotSpeakBtnNum, false);

            AppDataMgr.SetValue("XPDRModeJoyName", XPDRModeJoyName, false);
            AppDataMgr.SetValue("XPDRModeJoyGUID", XPDRModeJoyGUIDStr, false);
            AppDataMgr.SetValue("XPDRModeBtnNum", XPDRModeBtnNum, false);

            // Also... Save HotKeys again... just in case
            AppDataMgr.SetValue("SpeechOutputHotKeyCode", SpeechOutputKeyCode, false);
            AppDataMgr.SetValue("SpeechOutputHotKeyMods", SpeechOutputKeyMods, false);

            AppDataMgr.SetValue("CopilotSpeakHotKeyCode", CopilotSpeakKeyCode, false);
            AppDataMgr.SetValue("CopilotSpeakHotKeyMods", CopilotSpeakKeyMods, false);

            AppDataMgr.SetValue("PlayChatterHotKeyCode", PlayChatterKeyCode, false);
            AppDataMgr.SetValue("PlayChatterHotKeyMods", PlayChatterKeyMods, false);
            AppDataMgr.SetValue("PlayChatterJoyName", PlayChatterJoyName, false);
            AppDataMgr.SetValue("PlayChatterJoyGUID", PlayChatterJoyGUIDStr, false);
            AppDataMgr.SetValue("PlayChatterBtnNum", PlayChatterBtnNum, false);

            AppDataMgr.SetValue("MinimizeHotKeyCode", MinimizeKeyCode, false);
            AppDataMgr.SetValue("MinimizeHotKeyMods", MinimizeKeyMods, false);
            AppDataMgr.SetValue("MinimizeJoyName", MinimizeJoyName, false);
            AppDataMgr.SetValue("MinimizeJoyGUID", MinimizeJoyGUIDStr, false);
            AppDataMgr.SetValue("MinimizeBtnNum", MinimizeBtnNum, false);

            AppDataMgr.SetValue("XPDRModeHotKeyCode", XPDRModeKeyCode, false);
            AppDataMgr.SetValue("XPDRModeHotKeyMods", XPDRModeKeyMods, false);

            AppDataMgr.SetValue("PTTSpeakHotKeyCode", PTTKeyCode, false);
            AppDataMgr.SetValue("PTTSpeakHotKeyMods", PTTKeyMods, false);

            AppDataMgr.SetValue("IdentHotKeyCode", IdentKeyCode, false);
            AppDataMgr.SetValue("IdentHotKeyMods", IdentKeyMods, false);

            AppDataMgr.SetValue("SIMConnectHotKeyCode", SIMConnectKeyCode, false);
            AppDataMgr.SetValue("SIMConnectHotKeyMods", SIMConnectKeyMods, false);

            if (ForceSave) AppDataMgr.SaveAppSettings();
        }



        #endregion 
    }
}
