/*
 * Stores the application's settings as static fields on a partial class, so each value exists once
 * per process and is shared by every part of AppSettings. The values are positions and levels as
 * doubles, flags as bools, indexes, counts and durations as ints, names and keys as strings, and
 * some volumes and a gain as floats. No field has an initializer, so until code assigns them,
 * strings and device references are null, numbers are zero and flags are false. Except the two
 * public CoreAudioDevice fields, all are private, so only code inside AppSettings reads or writes
 * them.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using AudioSwitcher.AudioApi.CoreAudio;

namespace P2ADataLinq
{
    public partial class AppSettings
    {
        /// <summary>
        /// A single static delegate field shared by the whole class; it stays null until a handler
        /// is combined into it, and invoking a null delegate throws NullReferenceException, so any
        /// raise has to check for null first.
        /// </summary>
        static PropertyChangedEventHandler StaticPropertyChangedHandler;

        /// <summary>
        /// Like every string field here, this starts as null rather than an empty string, so a null
        /// check and an equality test against text give different results before the first
        /// assignment.
        /// </summary>
        static string FlightlevelForAttitude__BackingField;

        /// <summary>
        /// Bool fields start false, so every flag in this class reads as off until code sets it.
        /// </summary>
        static bool UsePushToTalk__BackingField;
        /// <summary>
        /// Positions are stored as separate X and Y doubles per window, each starting at 0.0, so an
        /// unassigned pair places that window at the origin; the two halves of a pair are
        /// independent fields and can be written separately.
        /// </summary>
        static double LastCommsXTransparent__BackingField;
        static double LastCommsYTransparent__BackingField;
        static double LastATCXTransparent__BackingField;
        static double LastATCYTransparent__BackingField;
        static double LastEFISXTransparent__BackingField;
        static double LastEFISYTransparent__BackingField;
        static double LastAttitudeXTransparent__BackingField;
        static double LastAttitudeYTransparent__BackingField;
        static bool LastCommsIsMutedTransparent__BackingField;
        static bool LastATCIsMutedTransparent__BackingField;
        static bool LastEFISIsMutedTransparent__BackingField;
        /// <summary>
        /// Style numbers are held as double even though the name suggests a counter; comparing them
        /// with an int works because the int converts implicitly to double.
        /// </summary>
        static double LastStyleNumberFlipCardsTransparent__BackingField;
        static double LastStyleNumberEFISTransparent__BackingField;
        static double LastNotificationXTransparent__BackingField;
        static double LastNotificationYTransparent__BackingField;
        static bool LastNotificationIsMutedTransparent__BackingField;
        static bool LastNotificationIsShownTransparent__BackingField;
        static bool LastFlightlevelIsShownTransparent__BackingField;
        static bool LastAttitudeIsShownTransparent__BackingField;
        static bool LastAttitudeAnimateTransparent__BackingField;
        static bool LastAttitudeShowNumericsTransparent__BackingField;
        static bool LastDMEIsForATCTransparent__BackingField;
        /// <summary>
        /// Int fields start at 0, so an unassigned value here is indistinguishable from a
        /// deliberate 0.
        /// </summary>
        static int LastCommsActiveRadio2Transparent__BackingField;
        static string LastCallsignTransparent__BackingField;
        static bool LastShowHelipadsTransparent__BackingField;
        /// <summary>
        /// Several names begin with a lowercase s or b; any other part of AppSettings refers to
        /// them by these exact names, so renaming one means updating every part of the partial
        /// class that uses it.
        /// </summary>
        static bool sLastMirrorYAxisTransparent__BackingField;
        static bool sLastShowRadarTransparent__BackingField;
        static bool sLastShowNEXRADTransparent__BackingField;
        static bool sLastShowAirportsTransparent__BackingField;
        static bool sLastShowWaypointsTransparent__BackingField;
        static string sLastMapTypeTransparent__BackingField;
        static bool sLastShowNavaidsTransparent__BackingField;
        static bool sLastShowTCASRadarTransparent__BackingField;
        static bool sLastEnableSoundTransparent__BackingField;
        static bool LastTrafficIsShownTransparent__BackingField;
        static bool sLastShowRunwaysTransparent__BackingField;
        static bool sLastShowAirspacesTransparent__BackingField;
        static bool sLastShowLabelsTransparent__BackingField;
        static bool sLastShowRangeRingsTransparent__BackingField;
        static bool sLastShowTrackTransparent__BackingField;
        static bool sLastShowCompassTransparent__BackingField;
        static bool sLastShowGridTransparent__BackingField;
        /// <summary>
        /// Detail level and display disc are ints with no range enforced here; any int, including
        /// negatives, can be stored.
        /// </summary>
        static int sLastMapDetailLevelTransparent__BackingField;
        static int sLastMapDisplayDiscTransparent__BackingField;
        /// <summary>
        /// Latitude and longitude start at 0.0, which is a real coordinate, so a default value
        /// cannot be told apart from a stored position at that point.
        /// </summary>
        static double LastCurrentLatitudeTransparent__BackingField;
        static double LastCurrentLongitudeTransparent__BackingField;
        static double LastConnectionHeadingTransparent__BackingField;
        static double LastConnectionAltitudeTransparent__BackingField;
        static double LastConnectionGroundspeedTransparent__BackingField;
        static double LastCurrentArrivalHeadingTransparent__BackingField;
        static double LastCurrentRadialTransparent__BackingField;
        static double LastCenterLatitudeTransparent__BackingField;
        /// <summary>
        /// Device and input selections are stored as int indexes; because an unassigned int is 0,
        /// an untouched field reads the same as a choice of the first entry in a zero-based list.
        /// </summary>
        static int LastSelectedRecorderDeviceIndexTransparent__BackingField;
        static int LastSelectedPlaybackDeviceIndexTransparent__BackingField;
        static int LastSelectedVOXGInputTransparent__BackingField;
        static int LastSelectedVOXGOutputTransparent__BackingField;
        static int LastSelectedVOXGBreakInMonitorInputTransparent__BackingField;
        static int LastSelectedVOXGBreakInMonitorOutputTransparent__BackingField;
        static int LastSelectedVOXGBreakInSpeakerOutputTransparent__BackingField;
        static int LastSelectedVOXGBreakInCommsOutputTransparent__BackingField;
        static int LastSelectedVOXGRelaySpeakerOutputTransparent__BackingField;
        static int LastSelectedVOXGRelayCommsOutputTransparent__BackingField;
        static int LastSelectedVOXGAnnunciatorSoundsOutputTransparent__BackingField;
        static int LastSelectedVOXGAuxInputTransparent__BackingField;
        static int LastSelectedVOXGAuxOutputTransparent__BackingField;
        /// <summary>
        /// Volume values here are double while the gain and other volumes further down are float;
        /// assigning a double to a float field needs an explicit cast and can lose precision, while
        /// float to double converts implicitly.
        /// </summary>
        static double LastVOXGCurrentVolume__BackingField;
        static double LastVOXGBreakInMonitorVolumeLevel__BackingField;
        static float LastVOXGBreakInMonitorGain__BackingField;
        static bool LastEnableVOXGBreakInMonitor__BackingField;
        /// <summary>
        /// Hang time is in milliseconds as an int, so the largest storable value is 2,147,483,647
        /// ms, about 24.8 days.
        /// </summary>
        static int LastVOXGHangTimeMilliseconds__BackingField;
        /// <summary>
        /// These sync values are plain strings with no format checks in this declaration; whatever
        /// text is assigned is kept as is.
        /// </summary>
        static string LastSyncGATESocketURLTransparent__BackingField;
        static string LastSyncGATETransmitterTransparent__BackingField;
        static string LastSyncGATESecretTokenTransparent__BackingField;
        static string LastVOXGInputDeviceNameTransparent__BackingField;
        static string LastVOXGOutputDeviceNameTransparent__BackingField;
        static string LastVOXGMonitorDeviceNameTransparent__BackingField;
        static bool LastEnableHotKeyTransparent__BackingField;
        static bool LastSpeakIdentTransparent__BackingField;
        static bool LastSpeakQueryTransparent__BackingField;
        static bool LastEnableSyncTransparent__BackingField;
        static bool LastEnableVOXGTransparent__BackingField;
        static bool LastEnableNotificationSoundsTransparent__BackingField;
        static bool EnableVOXGBreakInPlayThrough__BackingField;
        static bool LastEnableCaptainMode__BackingField;
        static bool LastEnableCallsignPromptTransparent__BackingField;
        static bool LastAllowCallsignOverrideTransparent__BackingField;
        static bool LastCallsignIsCustomTransparent__BackingField;
        static bool LastPlayToTraffic__BackingField;
        static bool LastCallsignAfterAirlinesTransparent__BackingField;
        static bool sLastComplexRadioOptionsTransparent__BackingField;
        static bool sLastAllowFullQueryTransparent__BackingField;
        static string LastCurrentATCCounterNameTransparent__BackingField;
        static bool LastShowMetarTransparent__BackingField;
        static bool sLastOpenP2ALogTransparent__BackingField;
        static bool sLastEnableRecordingVOX__BackingField;
        static bool LastRecordingUseComms__BackingField;
        static bool LastRecordingUseATC__BackingField;
        static bool LastRecordingAnnouncements__BackingField;
        static bool LastRecordingButtons__BackingField;
        static bool LastRecordingMessages__BackingField;
        static bool LastRecordingNotifications__BackingField;
        static string LastHotKeyTransmitTransparent__BackingField;
        static string LastHotKeyATCTransparent__BackingField;
        static string LastHotKeyCaptainTransparent__BackingField;
        static string LastHotKeyBreakInTransparent__BackingField;
        static string LastHotKeyMonitorTransparent__BackingField;
        static string LastHotKeyRelayTransparent__BackingField;
        static string LastHotKeyMuteTransparent__BackingField;
        static string LastHotKeyRepeatTransparent__BackingField;
        /// <summary>
        /// Modifiers and the device index for hot keys are plain ints, separate from the string key
        /// fields above, so a key and its modifiers are stored and changed independently.
        /// </summary>
        static int LastHotKeyModifiersTransparent__BackingField;
        static int LastHotKeyDeviceIndexTransparent__BackingField;
        static string LastRecordingFolderTransparent__BackingField;
        static string LastRecordingFormatTransparent__BackingField;
        static bool LastRecordingConfirms__BackingField;
        static bool LastUse3DPointerForRecentTransparent__BackingField;
        static bool bLastAnnouncementsMute__BackingField;
        static bool bLastCommsMute__BackingField;
        static string LastAssignmentModeTransparent__BackingField;
        static bool LastSimConnectConnectedTransparent__BackingField;
        /// <summary>
        /// Public and static, so any code in the program can read or replace this device reference
        /// directly; it starts as null.
        /// </summary>
        public static CoreAudioDevice _SelectedActiveSoundInputDevice;
        /// <summary>
        /// The device name is kept in its own string field, separate from the device reference
        /// above, and nothing in this declaration ties the two together.
        /// </summary>
        static string SelectedActiveSoundInputDeviceNameTransparent__BackingField;
        public static CoreAudioDevice _SelectedActiveSoundOutputDevice;
        static string SelectedActiveSoundOutputDeviceNameTransparent__BackingField;
        static string LastAndroidTagetIPAddressTransparent__BackingField;
        static string LastMyGateDevicesTransparent__BackingField;
        static string LastRadioPresetListTransparent__BackingField;
        static float LastCurrentATCVolumeLevelTransparent__BackingField;
        /// <summary>
        /// These two floats, and a few fields further down, have no __BackingField suffix; they are
        /// still private static fields of the same class and default to 0.
        /// </summary>
        static float LastSyncGATESpeechAndMusicVolume;
        static float LastSyncGATEWAVVolume;
        /// <summary>
        /// Display and layout flags such as picture-in-picture and always-on-top all default to
        /// false.
        /// </summary>
        static bool bLastEnablePip__BackingField;
        static bool LastAlwaysOnTop__BackingField;
        static bool bLastInvertStackPanel__BackingField;
        static bool bLastDisplayPosDistPlane__BackingField;
        static bool bLastDisplayPosDistTraffic__BackingField;
        /// <summary>
        /// The colour selection is kept as a string, null until assigned.
        /// </summary>
        static string LastColorSelection__BackingField;
        static bool EnableDebugMode__BackingField;
        static bool LastRecorderMute__BackingField;

        /// <summary>
        /// The first six controls (transmit, ATC, captain, break-in, monitor, relay) each get seven
        /// fields: button name, bar name, guard name, joystick index, slide guard name, and two
        /// guard-required flags; the order within a group varies, so look fields up by name.
        /// </summary>
        static string Assignment_transmitButtonName__BackingField;
        static string Assignment_transmitButtonBarName__BackingField;
        static string Assignment_transmitButtonGuardName__BackingField;
        /// <summary>
        /// Joystick indexes start at 0, the same value as a first device, so an unassigned button
        /// reads as mapped to joystick 0.
        /// </summary>
        static int Combo_transmitButtonJoystickIndex__BackingField;
        static string Assignment_transmitSlideGuardName__BackingField;
        static bool Capture_transmitButtonRequiresGuard__BackingField;
        static bool Capture_transmitSlideGuardRequired__BackingField;
        static string Assignment_transmitATCButtonName__BackingField;
        static string Assignment_transmitATCButtonBarName__BackingField;
        static string Assignment_transmitATCButtonGuardName__BackingField;
        static int Combo_transmitATCButtonJoystickIndex__BackingField;
        static string Assignment_transmitATCSlideGuardName__BackingField;
        static bool Capture_transmitATCButtonRequiresGuard__BackingField;
        static bool Capture_transmitATCSlideGuardRequired__BackingField;
        static string Assignment_captainButtonName__BackingField;
        static string Assignment_captainButtonBarName__BackingField;
        static string Assignment_captainButtonGuardName__BackingField;
        static int Combo_captainButtonJoystickIndex__BackingField;
        static string Assignment_captainSlideGuardName__BackingField;
        static bool Capture_captainButtonRequiresGuard__BackingField;
        static bool Capture_captainSlideGuardRequired__BackingField;
        static string Assignment_breakInButtonName__BackingField;
        static string Assignment_breakInButtonBarName__BackingField;
        static int Combo_breakInButtonJoystickIndex__BackingField;
        static string Assignment_breakInButtonGuardName__BackingField;
        static string Assignment_breakInSlideGuardName__BackingField;
        static bool Capture_breakInButtonRequiresGuard__BackingField;
        static bool Capture_breakInSlideGuardRequired__BackingField;
        static string Assignment_monitorButtonName__BackingField;
        static string Assignment_monitorButtonBarName__BackingField;
        static int Combo_monitorButtonJoystickIndex__BackingField;
        static string Assignment_monitorButtonGuardName__BackingField;
        static string Assignment_monitorSlideGuardName__BackingField;
        static bool Capture_monitorButtonRequiresGuard__BackingField;
        static bool Capture_monitorSlideGuardRequired__BackingField;
        static string Assignment_relayButtonName__BackingField;
        static string Assignment_relayButtonBarName__BackingField;
        static string Assignment_relayButtonGuardName__BackingField;
        static int Combo_relayButtonJoystickIndex__BackingField;
        static string Assignment_relaySlideGuardName__BackingField;
        static bool Capture_relayButtonRequiresGuard__BackingField;
        static bool Capture_relaySlideGuardRequired__BackingField;
        /// <summary>
        /// This push-button group has six of the seven fields the earlier groups have; there is no
        /// slide-guard-required flag for it.
        /// </summary>
        static string Assignment_fouoDigitalTransmitPushButtonName__BackingField;
        static string Assignment_fouoDigitalTransmitPushButtonBarName__BackingField;
        static string Assignment_fouoDigitalTransmitPushButtonGuardName__BackingField;
        static int Combo_fouoDigitalTransmitPushButtonJoystickIndex__BackingField;
        static string Assignment_fouoDigitalTransmitPushSlideGuardName__BackingField;
        static bool Capture_fouoDigitalTransmitPushButtonRequiresGuard__BackingField;
        /// <summary>
        /// These slide guard values stand alone rather than belonging to one control's group.
        /// </summary>
        static string Assignment_transmitDialogName__BackingField;
        static string Assignment_slideGuardName__BackingField;
        static int Combo_slideGuardJoystickIndex__BackingField;
        static int Combo_captainSlideGuardJoystickIndex__BackingField;
        /// <summary>
        /// The command variant is a plain int, starting at 0, with no range enforced here.
        /// </summary>
        static int Command_captainCommandVariant__BackingField;
        /// <summary>
        /// The volume, toggle and immersion button fields are spread across this block and the next
        /// one rather than grouped together, so a change to one control may need edits in several
        /// places.
        /// </summary>
        static string Assignment_volumeUpButtonName__BackingField;
        static string Assignment_volumeDownButtonName__BackingField;
        static string Assignment_volumeResetButtonName__BackingField;
        static bool Capture_volumeUpButtonRequiresGuard__BackingField;
        static bool Capture_volumeDownButtonRequiresGuard__BackingField;
        static bool Capture_fouoDigitalTransmitToggleButtonRequiresGuard__BackingField;
        static bool Capture_simpleImmersionActionBZRToggleButtonRequiresGuard__BackingField;
        static string Assignment_volumeUpButtonGuardName__BackingField;
        static string Assignment_volumeDownButtonGuardName__BackingField;
        static string Assignment_fouoDigitalTransmitToggleButtonName__BackingField;

        /// <summary>
        /// Each window has a minimized flag and a visible flag as separate bools; both start false,
        /// and nothing here stops them from being set in any combination.
        /// </summary>
        static bool LastCommsWindowMinimized__BackingField;
        static bool LastComsWindowVisible__BackingField;
        static bool LastATCWindowMinimized__BackingField;
        static bool LastATCWindowVisible__BackingField;
        static bool LastTrafficWindowMinimized__BackingField;
        static bool LastTrafficWindowVisible__BackingField;
        static bool LastEFISWindowMinimized__BackingField;
        static bool LastEFISWindowVisible__BackingField;
        /// <summary>
        /// This guard name belongs with the toggle button fields above even though it sits among
        /// the window flags.
        /// </summary>
        static string Assignment_fouoDigitalTransmitToggleButtonGuardName__BackingField;
        static bool LastFlightLevelWindowMinimized__BackingField;
        static bool LastFlightLevelWindowVisible__BackingField;
        static string Assignment_simpleImmersionActionBZRToggleButtonName__BackingField;
        static int Combo_volumeUpButtonJoystickIndex__BackingField;
        static int Combo_volumeDownButtonJoystickIndex__BackingField;
        static int Combo_fouoDigitalTransmitToggleButtonJoystickIndex__BackingField;
        static bool LastAttitudeWindowMinimized__BackingField;
        static int Combo_simpleImmersionActionBZRToggleButtonJoystickIndex__BackingField;
        static string Assignment_simpleImmersionActionBZRToggleButtonGuardName__BackingField;
        /// <summary>
        /// The toggle key for this window is held as a string like the other hot keys.
        /// </summary>
        static string LastTCASWindowToggleKey__BackingField;
        /// <summary>
        /// Refresh overrides are whole seconds as ints and start at 0; no lower or upper bound is
        /// applied in this declaration.
        /// </summary>
        static int LastOverrideDMERefreshSeconds__BackingField;
        static int LastOverrideRawETARefreshSeconds__BackingField;
        static int LastOverrideQFURefreshSeconds__BackingField;
        static bool LastAttitudeWindowVisible__BackingField;
        static bool LastTCASWindowMinimized__BackingField;
        static bool LastTCASWindowVisible__BackingField;
        /// <summary>
        /// Feature switches such as resize and z-order handling default to false, so each is off
        /// until set.
        /// </summary>
        static bool EnableTextHyperlinks__BackingField;
        static int LastOverrideMETARRefreshSeconds__BackingField;
        static int LastOverrideTrafficRefreshSeconds__BackingField;
        static bool EnableTrafficWindowResize__BackingField;
        static bool EnableTrafficWindowZOrder__BackingField;
        static bool EnableTCASWindowResize__BackingField;
        static bool EnableATCWindowResize__BackingField;
        static bool EnableTrafficRestore__BackingField;
        static bool EnableNativeQFU__BackingField;
        /// <summary>
        /// Preset and sync target values are free text strings, null until assigned.
        /// </summary>
        static string LastRadioPresetPilotsTransparent__BackingField;
        static string LastSyncGATEReceiverTransparent__BackingField;
        static string LastSyncGATEChannelTransparent__BackingField;
        static string LastSyncGATEGroupTransparent__BackingField;
        static bool EnableEnhancedPitchGauge__BackingField;
        /// <summary>
        /// Traffic limits are ints in their named units, nautical miles for ranges, and start at 0.
        /// </summary>
        static int LastMaxTrafficCountTransparent__BackingField;
        static int LastTrafficRangeNMTransparent__BackingField;
        static int LastTrafficAltitudeBandTransparent__BackingField;
        static int LastTCASRangeNMTransparent__BackingField;
        /// <summary>
        /// Flight detail fields are independent strings; none is derived from another, and each
        /// starts as null.
        /// </summary>
        static string LastPilotNameTransparent__BackingField;
        static string LastAirlineTransparent__BackingField;
        static string LastAircraftTypeTransparent__BackingField;
        static string LastDepartureICAOTransparent__BackingField;
        static string LastArrivalICAOTransparent__BackingField;
        static string LastAlternateICAOTransparent__BackingField;
        static string LastFlightNumberTransparent__BackingField;
        static string LastSquawkTransparent__BackingField;
        static string LastRouteTransparent__BackingField;

        /// <summary>
        /// This flag and the receiver fields that follow are separate from the transmitter values
        /// earlier in the class.
        /// </summary>
        static bool LastSyncGATEEnableCustomReceiver__BackingField;
        static string LastSyncRXPlaybackSourceTransparent__BackingField;
        static string LastSyncRXRecordingFolderTransparent__BackingField;
        /// <summary>
        /// The playback volume is a float, so assigning a double expression to it needs an explicit
        /// cast.
        /// </summary>
        static float LastSyncRXPlaybackVolume__BackingField;
        /// <summary>
        /// The mute and solo flags lack the __BackingField suffix but behave like the other private
        /// static bools and start false.
        /// </summary>
        static bool LastSyncGATESpeechAudioEnableMute;
        static string LastSyncGATESpeechVoiceTransparent__BackingField;
        static string LastSyncGATESpeechLanguageTransparent__BackingField;
        static bool LastSyncGATESpeechAudioEnableSolo;
        static string LastSyncRXInputDeviceNameTransparent__BackingField;
        static string LastSyncRXOutputDeviceNameTransparent__BackingField;
        static string LastSyncRXMonitorDeviceNameTransparent__BackingField;
        /// <summary>
        /// The record-before-transmit flag, like all flags here, starts false.
        /// </summary>
        static bool LastSyncRXEnableRecordBeforeTransmit;
    }
}
