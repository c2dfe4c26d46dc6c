/*
 * Declares the static settings of AppSettings, grouped by area with their starting values, and
 * moves each group to and from AppDataMgr by reflection. Every group is a string array of property
 * names: LoadGroup passes each property's current value to AppDataMgr.GetValue as the default, so
 * the stored text comes back in that value's type, and SaveGroup copies current values into
 * AppDataMgr's memory. Some Save methods then write the settings file and others do not, so their
 * values reach disk only when a later SaveAppSettings runs. A few setters raise the static
 * PropertyChanged through Notify, which loading also triggers. Sound input devices are read from
 * SoundMgr and chosen on the UI dispatcher.
 */
using AudioSwitcher.AudioApi.CoreAudio;
using NLog;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace P2ADataLinq
{
    /// <summary>
    /// The settings the other parts use but declare nowhere, and the backing fields the other parts
    /// name. Each settings group below is loaded and saved through AppDataMgr under the property
    /// names; a key missing from the store leaves the property at its current value (the default
    /// given here).
    /// </summary>
    public partial class AppSettings
    {
        /// <summary>
        /// Logs failures of RefreshSoundInputDevices.
        /// </summary>
        private static readonly Logger classLogger = LogManager.GetCurrentClassLogger();

        // Backing fields of the PropertyChanged event and of settings that LoadSettings/SaveSettings handle.
        private static PropertyChangedEventHandler _propertyChanged;
        private static string _utterenceLogFileName;
        private static bool _deleteGMapCacheOnStartup;
        private static string _googleUserMapFilespec;
        private static string _p3DWebAPIUrl;
        private static bool _tcpipUsed;
        private static bool _tcpipShowIPInfo;
        /// <summary>
        /// Starts as the nautical-mile display; DistETEDisplayDisplayType reads and writes this
        /// field directly and raises no notification.
        /// </summary>
        private static string _distETEDisplayDisplayType = "Nautical Miles";

        // Backing fields of the sound-device, alert-tone and joystick-GUID settings.
        private static ObservableCollection<CoreAudioDevice> _activeSoundOutputDevices = new ObservableCollection<CoreAudioDevice>();
        private static string _soundOutputGuidStr;
        private static string _comRadioSwapToneFileName, _speechRecognizedToneFileName, _pttPressedToneFileName;
        private static float _comRadioSwapToneVolume = 100f, _speechRecognizedToneVolume = 100f, _pttPressedToneVolume = 100f;
        private static bool _playComRadioSwapTone, _playSpeechRecognizedTone, _playPTTPressedTone;
        private static string _simConnectKeyCode, _simConnectKeyMods;
        /// <summary>
        /// Empty strings, not null, are the no-joystick value, matching how MinimizeJoyGUID writes
        /// Guid.Empty.
        /// </summary>
        private static string _pttJoyGUIDStr = "", _simConnectJoyGUIDStr = "", _identJoyGUIDStr = "",
            _copilotSpeakJoyGUIDStr = "", _xpdrModeJoyGUIDStr = "", _playChatterJoyGUIDStr = "";
        private static string minimizeJoyGUIDStr = "";

        /// <summary>
        /// Raised with a null sender since the properties are static; the auto-properties here
        /// raise nothing when set.
        /// </summary>
        private static void Notify(string propertyName) => _propertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));

        #region Display and map (misc group)
        /// <summary>
        /// This property, DisplayNonAIRACAirports, DisplayFltPlanOnStartup,
        /// OverwriteExistingExportFiles and ZoomCentersMapOnMouse are in none of the group name
        /// lists below, so LoadGroup and SaveGroup never read or write them.
        /// </summary>
        public static string DistETEDisplayDisplayType { get => _distETEDisplayDisplayType; set => _distETEDisplayDisplayType = value; }
        public static string TimeDisplayType { get; set; } = "Zulu";
        public static bool DisplayNonAIRACAirports { get; set; }
        public static bool DisplayFltPlanOnStartup { get; set; }
        public static bool OverwriteExistingExportFiles { get; set; } = true;
        /// <summary>
        /// Map provider names are plain strings; LoadMiscSettings takes whatever text was saved,
        /// with no check against a provider list.
        /// </summary>
        public static string MapProvider { get; set; } = "OpenStreetMap";
        public static string SatMapProvider { get; set; } = "GoogleSatelliteMap";
        public static string TopoMapProvider { get; set; } = "OpenTopoMap";
        public static string AptProcMapProvider { get; set; } = "OpenStreetMap";
        public static bool MapCenterOnAcft { get; set; }
        public static bool MapTrackUp { get; set; }
        private static bool zoomCentersMapOnMouse = true, showATCAssignments = true;
        public static bool ZoomCentersMapOnMouse { get => zoomCentersMapOnMouse; set { zoomCentersMapOnMouse = value; Notify(nameof(ZoomCentersMapOnMouse)); } }
        /// <summary>
        /// ShowATCAssignments is in the misc group, so LoadMiscSettings sets it and raises its
        /// notification even when the stored value equals the current one.
        /// </summary>
        public static bool ShowATCAssignments { get => showATCAssignments; set { showATCAssignments = value; Notify(nameof(ShowATCAssignments)); } }
        public static bool ConversationTextFileEnabled { get; set; }
        public static string ConversationTextFileName { get; set; } = "";
        public static bool ClearConversationTextFileOnStartup { get; set; }
        public static bool HidePilotId { get; set; }
        public static string SimBriefPilotId { get; set; } = "";
        #endregion

        #region Data (data-info and data-maintenance groups)
        /// <summary>
        /// The data-info group is loaded by LoadDataInfo but copied to the store only through
        /// SaveMiscSettings.
        /// </summary>
        public static string AIRACCycle { get; set; } = "";
        public static string LastAIRACCycle { get; set; } = "";
        public static string NavigraphRefreshToken { get; set; } = "";
        public static string DataConversionSQLLiteFilePath { get; set; } = "";
        public static string DataConversionSQLLocalDBFilePath { get; set; } = "";
        public static string DataMntMapSource { get; set; } = "OpenStreetMap";
        public static bool ApplyToTaxiway { get; set; }
        public static bool RenameFullTaxiWay { get; set; }
        public static bool ImportAllAirports { get; set; }
        public static bool OverwriteModifiedAirports { get; set; }
        #endregion

        #region Flight plans (flight-plan group)
        public static bool ExportSIDSTARWaypoints { get; set; } = true;
        public static bool ExportProcedures { get; set; } = true;
        public static bool ExportClearedFlightPlans { get; set; }
        public static bool ExportClearedFltPln { get; set; }
        public static bool ExportToXPlane11Format { get; set; } = true;
        public static bool LoadClearedFlightPlansToP3DFSX { get; set; }
        public static bool AutoLoadRecommendedProcedures { get; set; } = true;
        public static bool ImportSimBriefCallsign { get; set; } = true;
        public static bool ImportSimBriefProcedures { get; set; } = true;
        public static bool ImportSimBriefProfile { get; set; }
        public static string ImportTextSource { get; set; } = "";
        public static bool ProfilePopulatesFltPlanValues { get; set; } = true;
        public static string FlightPlanSaveFolder { get; set; } = "";
        public static bool IgnoreAirwayAltitudeRestrictions { get; set; }
        public static bool EnforceMinimumSafeAltitude { get; set; } = true;
        public static int MinEnrouteAGL { get; set; } = 1000;
        /// <summary>
        /// Alias of MinEnrouteAGL with no storage of its own; both names are in the flight-plan
        /// group, so both keys are saved with the same value, and on load MinEnrouteAGLFt comes
        /// later, so its stored value is the one left.
        /// </summary>
        public static int MinEnrouteAGLFt { get => MinEnrouteAGL; set => MinEnrouteAGL = value; }
        public static double MaxProcedureBloat { get; set; } = 50;
        #endregion

        #region ATC (ATC group)
        public static bool ATCAssignsSIDs { get; set; } = true;
        public static bool ATCAssignsSTARs { get; set; } = true;
        public static bool ATCAssignsApproaches { get; set; } = true;
        public static bool ATCAssignsSquawkCodes { get; set; } = true;
        public static bool ATCIgnoresBearingBasedAltitudes { get; set; }
        public static bool ATCIgnoresBelow10000FtSpeedLimit { get; set; }
        public static bool ATCIgnoresProcedureSpeedLimits { get; set; }
        public static bool ATCIgnoresSIDAltitudeRestrictions { get; set; }
        public static bool ATCIgnoresSTARAltitudeRestrictions { get; set; }
        public static bool ForceDepRwy { get; set; }
        public static bool ForceArrRwy { get; set; }
        public static bool ForcePilotRunwaySelection { get; set; }
        public static bool MatchSIMRwy { get; set; } = true;
        public static bool FSSActsAsTower { get; set; }
        public static bool InfoActsAsTower { get; set; }
        public static bool CopilotChangesFreq { get; set; }
        public static bool CopilotChangesXPDR { get; set; }
        public static bool CopilotRespondsToRadio { get; set; }
        public static bool DisplayPilotSpeech { get; set; } = true;
        public static bool DisplayPilotResponses { get; set; } = true;
        private static bool enableXPDRIdent = true;
        public static bool EnableXPDRIdent { get => enableXPDRIdent; set { enableXPDRIdent = value; Notify(nameof(EnableXPDRIdent)); } }
        public static bool DestinationOnlyTaxiReadbacks { get; set; }
        /// <summary>
        /// Stored and read back as text, so a code such as 0400 keeps its leading zero.
        /// </summary>
        public static string VFRSquawkCode { get; set; } = "1200";
        public static int AllowedAltVarianceFt { get; set; } = 200;
        public static double AllowedCourseVarianceNM { get; set; } = 1.0;
        public static double AllowedVectorVarianceNM { get; set; } = 2.0;
        public static double AircraftHeadingMaxDeviation { get; set; } = 90;
        /// <summary>
        /// Starts at -1; stored text that does not convert to an int, including a value beyond int
        /// range, leaves -1 in place.
        /// </summary>
        public static int RunwayPerformanceGroup { get; set; } = -1;
        public static int FreqChangeLeadTimeSec { get; set; } = 30;
        public static int OffAltitudeWarningsSec { get; set; } = 60;
        public static double MaxATCFreqDistance { get; set; } = 150;
        public static int IFRPatternAGLFt { get; set; } = 1500;
        public static int MinApproachAGL { get; set; } = 1500;
        /// <summary>
        /// Alias of MinApproachAGL; in the ATC group it follows MinApproachAGL, so its stored value
        /// is the one left after LoadATCSettings.
        /// </summary>
        public static int MinApproachAGLFt { get => MinApproachAGL; set => MinApproachAGL = value; }
        public static int VFRPatternAGL { get; set; } = 1000;
        public static float VFRPatterWidthNM { get; set; } = 1.0f;
        public static int VFRPatternSizeAdjustment { get; set; } = 100;
        #endregion

        #region Taken from the aircraft profile (not stored)
        /// <summary>
        /// None of this region's six values is in a group name list, so each run starts from these
        /// defaults until they are set.
        /// </summary>
        public static double TowerRadiusNM { get; set; } = 5;
        public static double DepartureRadiusNM { get; set; } = 30;
        public static double ApproachRadiusNM { get; set; } = 30;
        public static double TowerAltitudeFt { get; set; } = 2500;
        public static double AppDepAltitudeFt { get; set; } = 10000;
        public static double AltitudeChangeLeadTimeSec { get; set; } = 30;
        #endregion

        #region Flight-state trigger names (fixed)
        public const string GiveUserATCTrigger = "Give_User_ATC";
        public const string GiveCenterATCTrigger = "Give_Center_ATC";
        public const string GiveSuggestedApproachATCsTrigger = "Give_Suggested_Approach_ATCs";

        /// <summary>Names for the unit systems of UnitsOfMeasure.</summary>
        public static class UoM
        {
            public const InternationalUnitValue Imperial = InternationalUnitValue.US;
        }
        #endregion

        #region Weather (weather group)
        /// <summary>
        /// The weather folders start empty, so GetValue takes its string path and returns the
        /// stored text unchanged.
        /// </summary>
        public static string XPWxFolder { get; set; } = "";
        public static string XPWxFile { get; set; } = "";
        public static string ASNWxFolder { get; set; } = "";
        public static string REXWxFolder { get; set; } = "";
        public static string FSGWxFolder { get; set; } = "";
        public static string OPUSWxFolder { get; set; } = "";
        public static int WeatherRefreshIntervalMin { get; set; } = 15;
        #endregion

        #region Traffic (AI-traffic group)
        /// <summary>
        /// Loaded and saved with the traffic group; SaveAITrafficSettings writes memory only.
        /// </summary>
        public static bool TrafficAlertsEnabled { get; set; } = true;
        public static double TCASAlertRange { get; set; } = 5;
        public static int TrafficAlertStackingAltitude { get; set; } = 2000;
        public static double TrafficNoJoyAlertDistanceInterval { get; set; } = 1;
        public static int TrafficNoJoyAlertIntervalSeconds { get; set; } = 30;
        #endregion

        #region Chatter (chatter group)
        private static bool chatterEnabled;
        /// <summary>
        /// ChatterEnabled is first in the chatter group, so LoadChatterOptions raises its
        /// notification before the folder name and the other chatter values are loaded.
        /// </summary>
        public static bool ChatterEnabled { get => chatterEnabled; set { chatterEnabled = value; Notify(nameof(ChatterEnabled)); } }
        public static string ChatterFolderName { get; set; } = "";
        public static string ChatterOption { get; set; } = "MyFacility";
        public static int ChatterVolume { get; set; } = 50;
        public static string DefaultChatterRegion { get; set; } = "";
        public static bool PauseBetweenFilePlayback { get; set; } = true;
        public static int MinChatterPause { get; set; } = 2;
        public static int MaxChatterPause { get; set; } = 10;
        /// <summary>
        /// Starts empty; PopulateChatterRegions replaces the list object rather than filling it, so
        /// a caller holding the old list does not see new regions.
        /// </summary>
        public static List<string> DefaultChatterRegionSource { get; set; } = new List<string>();

        /// <summary>The chatter regions are the sub-folders of ChatterFolderName.</summary>
        public static void PopulateChatterRegions()
        {
            // A missing folder gives an empty list; the sub-folder names are sorted with the
            // default culture-aware string comparer, so folders EU and ASIA give ASIA, then EU.
            DefaultChatterRegionSource = Directory.Exists(ChatterFolderName)
                ? Directory.GetDirectories(ChatterFolderName).Select(Path.GetFileName).OrderBy(n => n).ToList()
                : new List<string>();
        }
        #endregion

        #region Voices (voice group)
        public static string ATISVoiceName { get; set; } = "";
        public static string CopilotVoiceName { get; set; } = "";
        public static int DefaultVoiceVolume { get; set; } = 100;
        public static string AWSAccessKey { get; set; } = "";
        public static string AWSSecretKey { get; set; } = "";
        /// <summary>
        /// useStandardPollyVoices starts true and the other three false; their properties notify on
        /// every set, including during LoadVoiceSettings.
        /// </summary>
        private static bool useAWSVoices, useStandardPollyVoices = true, useNeuralPollyVoices, useNonEnglishVoices;
        public static bool UseAWSVoices { get => useAWSVoices; set { useAWSVoices = value; Notify(nameof(UseAWSVoices)); } }
        public static bool UseStandardPollyVoices { get => useStandardPollyVoices; set { useStandardPollyVoices = value; Notify(nameof(UseStandardPollyVoices)); } }
        public static bool UseNeuraldPollyVoices { get => useNeuralPollyVoices; set { useNeuralPollyVoices = value; Notify("UseNeuralPollyVoices"); } }
        public static bool UseNonEnglishVoices { get => useNonEnglishVoices; set { useNonEnglishVoices = value; Notify(nameof(UseNonEnglishVoices)); } }
        public static bool DisplayCurrentRandomVoiceName { get; set; }
        public static bool EnableVoiceDistortion { get; set; }
        public static bool EnableCopilotVoiceDistortion { get; set; }
        public static float DistortionIntensity { get; set; } = 0.5f;
        public static float CopilotDistortionIntensity { get; set; } = 0.3f;
        public static int MaleVoiceDistortionFreq { get; set; } = 1200;
        public static int FemaleVoiceDistortionFreq { get; set; } = 1600;
        #endregion

        #region Speech recognition (speech group)
        public static string SelectedLanguage { get; set; } = "en-US";
        public static int MinSpeechConfidence { get; set; } = 60;
        public static int EndSilenceTimeout { get; set; }
        public static int EndSilenceTimeoutAmbiguous { get; set; }
        public static int InitialSilenceTimeout { get; set; }
        public static bool UseAdvancedPilotInteractions { get; set; }
        public static bool UseDecimalInsteadOfPoint { get; set; }
        /// <summary>Each recognised phrase is appended to UtterenceLogFileName (the Speech Trainer's Review Log).</summary>
        public static bool EnableUtteranceLog { get; set; }

        /// <summary>The user's own radio phrases (saved as CustomPhrase01..08); each starts as a placeholder to replace.</summary>
        public class CustomRadioPhrases
        {
            public string CustomPhrase01 { get; set; } = "[custom phrase 1]";
            public string CustomPhrase02 { get; set; } = "[custom phrase 2]";
            public string CustomPhrase03 { get; set; } = "[custom phrase 3]";
            public string CustomPhrase04 { get; set; } = "[custom phrase 4]";
            public string CustomPhrase05 { get; set; } = "[custom phrase 5]";
            public string CustomPhrase06 { get; set; } = "[custom phrase 6]";
            public string CustomPhrase07 { get; set; } = "[custom phrase 7]";
            public string CustomPhrase08 { get; set; } = "[custom phrase 8]";
        }
        /// <summary>
        /// A single shared instance with no setter; LoadSpeechSettings and SaveSpeechSettings read
        /// and write its properties in place.
        /// </summary>
        public static CustomRadioPhrases CustomRadioPhrasesPage1 { get; } = new CustomRadioPhrases();
        #endregion

        #region Folders (folder group)
        public static string P3DExportFolder { get; set; } = "";
        public static string FSXExportFolder { get; set; } = "";
        public static string MSFSExportFolder { get; set; } = "";
        public static string XPExportFolder { get; set; } = "";
        public static string FSXTaxiImportFolder { get; set; } = "";
        public static string P3DTaxiImportFolder { get; set; } = "";
        public static string MSFSTaxiImportFolder { get; set; } = "";
        public static string XPlaneTaxiImportFolder { get; set; } = "";
        public static string TaxiwayGateImportSource { get; set; } = "";
        public static string TaxiwayGateSaveFolder { get; set; } = "";
        /// <summary>Local charts are read from here, one sub-folder per ICAO code (DataPath\Charts when empty).</summary>
        public static string LocalChartsRootFolder { get; set; } = "";
        #endregion

        #region Sound devices and the minimize joystick
        /// <summary>
        /// Filled from Speech.SoundMgr.ActiveInputDevices only when empty; RefreshSoundInputDevices
        /// clears it to force a re-read.
        /// </summary>
        public static ObservableCollection<CoreAudioDevice> ActiveSoundInputDevices { get; } = new ObservableCollection<CoreAudioDevice>();
        /// <summary>
        /// Stays null until LoadSelectedActiveSoundInputDevice finds a device.
        /// </summary>
        public static CoreAudioDevice SelectedActiveSoundInputDevice { get; set; }
        public static CoreAudioDevice SelectedActiveSoundOutputDevice { get; set; }
        /// <summary>
        /// Read by LoadSelectedActiveSoundInputDevice to pick the device; not in any group name
        /// list.
        /// </summary>
        public static string SoundInputGuidStr { get; set; }
        public static int RadioBackgroundVolume { get; set; } = 75;
        public static int RadioBackgroundFreq { get; set; } = 600;

        /// <summary>Picks the input device of SoundInputGuidStr, else the first active one (none: no change).</summary>
        public static void LoadSelectedActiveSoundInputDevice()
        {
            if (ActiveSoundInputDevices.Count == 0) ActiveSoundInputDevices.AddRange(Speech.SoundMgr.ActiveInputDevices);
            // With no input device at all, the current selection is left as it was.
            if (ActiveSoundInputDevices.Count == 0) return;
            // TryParse leaves id as Guid.Empty for null or malformed text, and the id !=
            // Guid.Empty test then fails for every device, so the first one is chosen; with
            // SoundInputGuidStr null and devices A and B, A is selected.
            Guid.TryParse(SoundInputGuidStr, out Guid id);
            SelectedActiveSoundInputDevice = ActiveSoundInputDevices.FirstOrDefault(d => id != Guid.Empty && d.Id == id) ?? ActiveSoundInputDevices[0];
        }

        public static void RefreshSoundInputDevices()
        {
            try
            {
                // Clearing and refilling run inside Dispatcher.Invoke, so the collection changes
                // on the application's dispatcher thread whatever thread calls; Invoke blocks
                // until that work is done.
                Application.Current.Dispatcher.Invoke(() => { ActiveSoundInputDevices.Clear(); LoadSelectedActiveSoundInputDevice(); });
            }
            catch (Exception ex)
            {
                // Any failure, including a missing Application.Current, is only logged and not
                // rethrown.
                classLogger.Error("Error in RefreshSoundInputDevices() : " + ex);
            }
        }

        /// <summary>
        /// The setter is private; MinimizeJoyGUID writes it, and no group name list contains it.
        /// </summary>
        public static string MinimizeJoyGUIDStr { get => minimizeJoyGUIDStr; private set => minimizeJoyGUIDStr = value; }

        /// <summary>Like the other *JoyGUID settings: Guid.Empty is stored as an empty string.</summary>
        public static Guid MinimizeJoyGUID
        {
            // Non-empty text that is not a GUID makes Guid.Parse throw FormatException from this
            // getter.
            get => string.IsNullOrEmpty(MinimizeJoyGUIDStr) ? Guid.Empty : Guid.Parse(MinimizeJoyGUIDStr);
            // Round trip: Guid.Empty stores an empty string that reads back as Guid.Empty; any
            // other GUID stores its default hyphenated text.
            set => MinimizeJoyGUIDStr = value == Guid.Empty ? string.Empty : value.ToString();
        }
        #endregion

        #region Load and save of the groups
        /// <summary>
        /// Each array lists the property names one group loads and saves; the names double as
        /// AppDataMgr keys, so renaming a property renames its key and leaves any value saved under
        /// the old key unread.
        /// </summary>
        private static readonly string[] MiscSettingNames = { nameof(TimeDisplayType), nameof(MapProvider), nameof(SatMapProvider),
            nameof(TopoMapProvider), nameof(AptProcMapProvider), nameof(MapCenterOnAcft), nameof(MapTrackUp),
            nameof(ShowATCAssignments), nameof(ConversationTextFileEnabled), nameof(ConversationTextFileName),
            nameof(ClearConversationTextFileOnStartup), nameof(HidePilotId), nameof(SimBriefPilotId), nameof(UnitsOfMeasure),
            nameof(IgnoreAvionicsSwitch), nameof(IgnoreBatterySwitch), nameof(ReverseComChannels), nameof(P2AProvidesATIS),
            nameof(DisableProgramExitWarning), nameof(DisplayNextATCWpt), nameof(RequireFocusForHotKeys), nameof(XPlaneUDPPort),
            nameof(XPlaneIPAddress), nameof(XPRunOnRemote) };
        private static readonly string[] DataInfoNames = { nameof(AIRACCycle), nameof(LastAIRACCycle), nameof(NavigraphRefreshToken) };
        private static readonly string[] DataMntSettingNames = { nameof(DataConversionSQLLiteFilePath), nameof(DataConversionSQLLocalDBFilePath),
            nameof(DataMntMapSource), nameof(ApplyToTaxiway), nameof(RenameFullTaxiWay), nameof(ImportAllAirports), nameof(OverwriteModifiedAirports) };
        private static readonly string[] FltPlanSettingNames = { nameof(ExportSIDSTARWaypoints), nameof(ExportProcedures),
            nameof(ExportClearedFlightPlans), nameof(ExportClearedFltPln), nameof(ExportToXPlane11Format), nameof(LoadClearedFlightPlansToP3DFSX),
            nameof(AutoLoadRecommendedProcedures), nameof(ImportSimBriefCallsign), nameof(ImportSimBriefProcedures), nameof(ImportSimBriefProfile),
            nameof(ImportTextSource), nameof(ProfilePopulatesFltPlanValues), nameof(FlightPlanSaveFolder), nameof(IgnoreAirwayAltitudeRestrictions),
            nameof(EnforceMinimumSafeAltitude), nameof(MinEnrouteAGL), nameof(MinEnrouteAGLFt), nameof(MaxProcedureBloat) };
        private static readonly string[] ATCSettingNames = { nameof(ATCAssignsSIDs), nameof(ATCAssignsSTARs), nameof(ATCAssignsApproaches),
            nameof(ATCAssignsSquawkCodes), nameof(ATCIgnoresBearingBasedAltitudes), nameof(ATCIgnoresBelow10000FtSpeedLimit),
            nameof(ATCIgnoresProcedureSpeedLimits), nameof(ATCIgnoresSIDAltitudeRestrictions), nameof(ATCIgnoresSTARAltitudeRestrictions),
            nameof(ForceDepRwy), nameof(ForceArrRwy), nameof(ForcePilotRunwaySelection), nameof(MatchSIMRwy), nameof(FSSActsAsTower),
            nameof(InfoActsAsTower), nameof(CopilotChangesFreq), nameof(CopilotChangesXPDR), nameof(CopilotRespondsToRadio),
            nameof(DisplayPilotSpeech), nameof(DisplayPilotResponses), nameof(EnableXPDRIdent), nameof(DestinationOnlyTaxiReadbacks),
            nameof(VFRSquawkCode), nameof(AllowedAltVarianceFt), nameof(AllowedCourseVarianceNM), nameof(AllowedVectorVarianceNM),
            nameof(AircraftHeadingMaxDeviation), nameof(RunwayPerformanceGroup), nameof(FreqChangeLeadTimeSec), nameof(OffAltitudeWarningsSec),
            nameof(MaxATCFreqDistance), nameof(IFRPatternAGLFt), nameof(MinApproachAGL), nameof(MinApproachAGLFt), nameof(VFRPatternAGL),
            nameof(VFRPatterWidthNM), nameof(VFRPatternSizeAdjustment) };
        private static readonly string[] WxSettingNames = { nameof(XPWxFolder), nameof(XPWxFile), nameof(ASNWxFolder), nameof(REXWxFolder),
            nameof(FSGWxFolder), nameof(OPUSWxFolder), nameof(WeatherRefreshIntervalMin) };
        private static readonly string[] AITrafficSettingNames = { nameof(TrafficAlertsEnabled), nameof(TCASAlertRange),
            nameof(TrafficAlertStackingAltitude), nameof(TrafficNoJoyAlertDistanceInterval), nameof(TrafficNoJoyAlertIntervalSeconds) };
        private static readonly string[] ChatterSettingNames = { nameof(ChatterEnabled), nameof(ChatterFolderName), nameof(ChatterOption),
            nameof(ChatterVolume), nameof(DefaultChatterRegion), nameof(PauseBetweenFilePlayback), nameof(MinChatterPause), nameof(MaxChatterPause) };
        private static readonly string[] VoiceSettingNames = { nameof(ATISVoiceName), nameof(CopilotVoiceName), nameof(DefaultVoiceVolume),
            nameof(AWSAccessKey), nameof(AWSSecretKey), nameof(UseAWSVoices), nameof(UseStandardPollyVoices), nameof(UseNeuraldPollyVoices),
            nameof(UseNonEnglishVoices), nameof(DisplayCurrentRandomVoiceName), nameof(EnableVoiceDistortion), nameof(EnableCopilotVoiceDistortion),
            nameof(DistortionIntensity), nameof(CopilotDistortionIntensity), nameof(MaleVoiceDistortionFreq), nameof(FemaleVoiceDistortionFreq) };
        private static readonly string[] SpeechSettingNames = { nameof(SelectedLanguage), nameof(MinSpeechConfidence), nameof(EndSilenceTimeout),
            nameof(EndSilenceTimeoutAmbiguous), nameof(InitialSilenceTimeout), nameof(UseAdvancedPilotInteractions), nameof(UseDecimalInsteadOfPoint),
            nameof(EnableUtteranceLog) };
        private static readonly string[] FolderSettingNames = { nameof(P3DExportFolder), nameof(FSXExportFolder), nameof(MSFSExportFolder),
            nameof(XPExportFolder), nameof(FSXTaxiImportFolder), nameof(P3DTaxiImportFolder), nameof(MSFSTaxiImportFolder),
            nameof(XPlaneTaxiImportFolder), nameof(TaxiwayGateImportSource), nameof(TaxiwayGateSaveFolder), nameof(LocalChartsRootFolder) };

        /// <summary>Each named property takes its stored value; its current value is the default.</summary>
        private static void LoadGroup(string[] names)
        {
            // Properties are assigned in list order, which decides which alias wins and when
            // setter notifications fire.
            foreach (string name in names)
            {
                // Every name must be a public static property of AppSettings with a setter;
                // GetProperty returns null for anything else, and the next line then throws.
                PropertyInfo p = typeof(AppSettings).GetProperty(name, BindingFlags.Public | BindingFlags.Static);
                // The current value is the default, so AppDataMgr converts the stored text to its
                // runtime type: MinSpeechConfidence at 60 with stored text 75 becomes 75, while
                // text that does not convert or a missing key leaves 60.
                p.SetValue(null, AppDataMgr.GetValue(name, p.GetValue(null)));
            }
        }

        /// <summary>
        /// Needs only a getter per name; an unknown name makes GetProperty return null and the call
        /// throw.
        /// </summary>
        private static void SaveGroup(string[] names)
        {
            // Writes into AppDataMgr's memory only; doubles and floats go out as round-trip text,
            // so AllowedCourseVarianceNM 1.0 is stored as 1 and reads back as 1.0 through its
            // double default.
            foreach (string name in names)
                AppDataMgr.SetValue(name, typeof(AppSettings).GetProperty(name, BindingFlags.Public | BindingFlags.Static).GetValue(null));
        }

        public static void LoadMiscSettings() => LoadGroup(MiscSettingNames);
        /// <summary>
        /// Also copies the data-info group, which has no Save of its own, and writes nothing to
        /// disk; a later SaveAppSettings call is needed.
        /// </summary>
        public static void SaveMiscSettings() { SaveGroup(MiscSettingNames); SaveGroup(DataInfoNames); }
        public static void LoadDataInfo() => LoadGroup(DataInfoNames);
        /// <summary>
        /// Reads one key, AlertMsgFileName, into SoundMgr; a missing key keeps SoundMgr's current
        /// file name.
        /// </summary>
        public static void LoadSystemToneFileNames() => Speech.SoundMgr.AlertMsgFileName = (string)AppDataMgr.GetValue("AlertMsgFileName", Speech.SoundMgr.AlertMsgFileName);
        public static void LoadChatterOptions() => LoadGroup(ChatterSettingNames);
        /// <summary>
        /// Saves to memory only, like the weather and traffic groups, and the folder group unless
        /// CommitSave is true.
        /// </summary>
        public static void SaveChatterOptions() => SaveGroup(ChatterSettingNames);
        public static void LoadWxSettings() => LoadGroup(WxSettingNames);
        public static void SaveWxSettings() => SaveGroup(WxSettingNames);
        public static void LoadAITrafficSettings() => LoadGroup(AITrafficSettingNames);
        public static void SaveAITrafficSettings() => SaveGroup(AITrafficSettingNames);
        public static void LoadFolderSettings() => LoadGroup(FolderSettingNames);

        public static void SaveFolderSettings(bool CommitSave = false)
        {
            SaveGroup(FolderSettingNames);
            // Only with CommitSave is the file written; otherwise the values wait in AppDataMgr's
            // memory.
            if (CommitSave) AppDataMgr.SaveAppSettings();
        }

        // The groups below are also saved on their own when one of their settings changes, so
        // each Save writes the store to disk.
        public static void LoadFltPlanSettings() => LoadGroup(FltPlanSettingNames);
        /// <summary>
        /// Writes the whole store, so any group copied in earlier without a disk write reaches the
        /// file here too.
        /// </summary>
        public static void SaveFltPlanSettings() { SaveGroup(FltPlanSettingNames); AppDataMgr.SaveAppSettings(); }
        public static void LoadATCSettings() => LoadGroup(ATCSettingNames);
        public static void SaveATCSettings() { SaveGroup(ATCSettingNames); AppDataMgr.SaveAppSettings(); }
        public static void LoadVoiceSettings() => LoadGroup(VoiceSettingNames);
        public static void SaveVoiceSettings() { SaveGroup(VoiceSettingNames); AppDataMgr.SaveAppSettings(); }
        public static void LoadDataMntSettings() => LoadGroup(DataMntSettingNames);
        public static void SaveDataMntSettings() { SaveGroup(DataMntSettingNames); AppDataMgr.SaveAppSettings(); }

        public static void LoadSpeechSettings()
        {
            LoadGroup(SpeechSettingNames);
            // Phrase keys are the bare property names CustomPhrase01 to CustomPhrase08, with no
            // group prefix, so they share AppDataMgr's single key space with every other setting.
            foreach (PropertyInfo p in typeof(CustomRadioPhrases).GetProperties())
                p.SetValue(CustomRadioPhrasesPage1, AppDataMgr.GetValue(p.Name, p.GetValue(CustomRadioPhrasesPage1)));
        }

        public static void SaveSpeechSettings()
        {
            SaveGroup(SpeechSettingNames);
            foreach (PropertyInfo p in typeof(CustomRadioPhrases).GetProperties())
                AppDataMgr.SetValue(p.Name, p.GetValue(CustomRadioPhrasesPage1));
            // The disk write comes after both loops, so one file write covers the speech group and
            // all eight phrases.
            AppDataMgr.SaveAppSettings();
        }
        #endregion
    }

    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            // Items are added one at a time, so each raises its own CollectionChanged event rather
            // than one batch event.
            foreach (T item in items) collection.Add(item);
        }
    }
}
