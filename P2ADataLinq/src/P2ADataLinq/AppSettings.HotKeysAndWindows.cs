/*
 * Static application settings for hotkeys, joystick buttons and window layout, kept in AppSettings
 * properties and moved to and from the AppDataMgr key/value store. LoadJoyHotBtnSettings reads
 * every action's button number, joystick name, joystick GUID, key code, modifiers and enable
 * flags, then clears enable flags that have no binding behind them. LoadWindowSettings and
 * SaveWindowSettings move window geometry, splitter positions, area visibility and font options
 * between the properties and the store under the same key names. Several store keys differ from
 * the property names, so any new key must match in both the load and the save paths.
 */
using P2ADataLinq;
using System;
using System.Windows;

namespace P2ADataLinq
{
    public partial class AppSettings
    {
        /// <summary>
        /// Stored under the key "ShowFltPlanArea", not under its own name, by both the window load
        /// and save methods.
        /// </summary>
        public static bool FltPlanIsVisible { get; set; }
        public static int CopilotInteractionFontSize { get; set; }
        public static bool ShowJoystickGUID { get; set; }
        /// <summary>
        /// Stays false only until LoadJoyHotBtnSettings runs, which replaces it with the stored
        /// value or true when the key is absent.
        /// </summary>
        public static bool HotKeysRequireFocus { get; set; } = false;
        public static string MiniJoyName { get; set; }
        /// <summary>
        /// Each action below has the same set of settings: a keyboard enable flag with key code and
        /// modifier strings, and a joystick enable flag with joystick name and button number. A
        /// button number of -1 is the load default when none is stored.
        /// </summary>
        public static bool PTTHotKeyEnabled { get; set; }
        public static bool PTTJoystickBtnEnabled { get; set; }
        public static string PTTKeyCode { get; set; }
        public static string PTTKeyMods { get; set; }
        public static string PTTJoyName { get; set; }
        public static int PTTBtnNum { get; set; }
        public static bool SIMConnectHotKeyEnabled { get; set; }
        public static bool SIMConnectJoystickBtnEnabled { get; set; }
        public static string SIMConnectJoyName { get; set; }
        public static int SIMConnectBtnNum { get; set; }
        public static bool IdentJoystickBtnEnabled { get; set; }
        public static bool IdentHotKeyEnabled { get; set; }
        public static string IdentKeyCode { get; set; }
        public static string IdentKeyMods { get; set; }
        public static string IdentJoyName { get; set; }
        public static int IdentBtnNum { get; set; }
        public static bool CopilotSpeakHotKeyEnabled { get; set; }
        public static bool CopilotSpeakJoystickBtnEnabled { get; set; }
        public static string CopilotSpeakKeyCode { get; set; }
        public static string CopilotSpeakKeyMods { get; set; }
        public static int CopilotSpeakBtnNum { get; set; }
        public static string CopilotSpeakJoyName { get; set; }
        public static bool XPDRModeHotKeyEnabled { get; set; }
        public static bool XPDRModeJoystickBtnEnabled { get; set; }
        public static string XPDRModeKeyCode { get; set; }
        public static string XPDRModeKeyMods { get; set; }
        public static int XPDRModeBtnNum { get; set; }
        public static string XPDRModeJoyName { get; set; }
        public static bool PlayChatterHotKeyEnabled { get; set; }
        public static bool PlayChatterJoystickBtnEnabled { get; set; }
        public static string PlayChatterKeyCode { get; set; }
        public static string PlayChatterKeyMods { get; set; }
        public static string PlayChatterJoyName { get; set; }
        public static int PlayChatterBtnNum { get; set; }
        public static bool MinimizeHotKeyEnabled { get; set; }
        public static bool MinimizeJoystickBtnEnabled { get; set; }
        public static string MinimizeKeyCode { get; set; }
        public static string MinimizeKeyMods { get; set; }
        public static string MinimizeJoyName { get; set; }
        public static int MinimizeBtnNum { get; set; }
        public static bool SpeechOutputHotKeyEnabled { get; set; }
        public static string SpeechOutputKeyCode { get; set; }
        public static string SpeechOutputKeyMods { get; set; }

        /// <summary>
        /// Loaded in LoadWindowSettings (default true) and saved in SaveWindowSettings, not in the
        /// hotkey loader.
        /// </summary>
        public static bool MainWindowOnTop { get; set; }

        /// <summary>
        /// Must run before any code reads the hotkey or joystick properties, since they keep their
        /// initializer values until then. The enable flags are read first and the empty-binding
        /// checks come after, so a flag can end up false even when it was stored as true.
        /// </summary>
        public static void LoadJoyHotBtnSettings()
        {

            // Missing keys fall back to the second argument, so a fresh store yields disabled
            // flags, empty strings and button -1.
            ShowJoystickGUID = AppDataMgr.GetBooleanValue("ShowJoystickGUID", false);

            // The stored button number is cast to double and then truncated to int, so the -1d
            // default becomes -1 and a stored 3.0 becomes 3. All button numbers in this method use
            // the same two-step cast.
            PTTBtnNum = (int)(double)AppDataMgr.GetValue("PTTSpeakBtnNum", -1d);
            PTTJoyName = (string)AppDataMgr.GetValue("PTTSpeakJoyName", "");
            // The GUID string decides below whether the PTT joystick binding can stay enabled. The
            // name and button number read with it do not affect that choice.
            PTTJoyGUIDStr = (string)AppDataMgr.GetValue("PTTSpeakJoyGUID", "");

            SIMConnectBtnNum = (int)(double)AppDataMgr.GetValue("SIMConnectBtnNum", -1d);
            SIMConnectJoyName = (string)AppDataMgr.GetValue("SIMConnectJoyName", "");
            SIMConnectJoyGUIDStr = (string)AppDataMgr.GetValue("SIMConnectJoyGUID", "");

            IdentBtnNum = (int)(double)AppDataMgr.GetValue("IdentBtnNum", -1d);
            IdentJoyName = (string)AppDataMgr.GetValue("IdentJoyName", "");
            IdentJoyGUIDStr = (string)AppDataMgr.GetValue("IdentJoyGUID", "");

            CopilotSpeakBtnNum = (int)(double)AppDataMgr.GetValue("CopilotSpeakBtnNum", -1d);
            CopilotSpeakJoyName = (string)AppDataMgr.GetValue("CopilotSpeakJoyName", "");
            CopilotSpeakJoyGUIDStr = (string)AppDataMgr.GetValue("CopilotSpeakJoyGUID", "");

            PTTKeyCode = (string)AppDataMgr.GetValue("PTTSpeakHotKeyCode", "");
            PTTKeyMods = (string)AppDataMgr.GetValue("PTTSpeakHotKeyMods", "");

            IdentKeyCode = (string)AppDataMgr.GetValue("IdentHotKeyCode", "");
            IdentKeyMods = (string)AppDataMgr.GetValue("IdentHotKeyMods", "");

            SIMConnectKeyCode = (string)AppDataMgr.GetValue("SIMConnectHotKeyCode", "");
            SIMConnectKeyMods = (string)AppDataMgr.GetValue("SIMConnectHotKeyMods", "");

            XPDRModeBtnNum = (int)(double)AppDataMgr.GetValue("XPDRModeBtnNum", -1d);
            XPDRModeJoyGUIDStr = (string)AppDataMgr.GetValue("XPDRModeJoyGUID", "");

            SpeechOutputKeyCode = (string)AppDataMgr.GetValue("SpeechOutputHotKeyCode", "");
            SpeechOutputKeyMods = (string)AppDataMgr.GetValue("SpeechOutputHotKeyMods", "");

            CopilotSpeakKeyCode = (string)AppDataMgr.GetValue("CopilotSpeakHotKeyCode", "");
            CopilotSpeakKeyMods = (string)AppDataMgr.GetValue("CopilotSpeakHotKeyMods", "");

            PlayChatterBtnNum = (int)(double)AppDataMgr.GetValue("PlayChatterBtnNum", -1d);
            PlayChatterJoyName = (string)AppDataMgr.GetValue("PlayChatterJoyName", "");
            PlayChatterJoyGUIDStr = (string)AppDataMgr.GetValue("PlayChatterJoyGUID", "");
            PlayChatterKeyCode = (string)AppDataMgr.GetValue("PlayChatterHotKeyCode", "");
            PlayChatterKeyMods = (string)AppDataMgr.GetValue("PlayChatterHotKeyMods", "");

            MinimizeBtnNum = (int)(double)AppDataMgr.GetValue("MinimizeBtnNum", -1d);
            MinimizeJoyName = (string)AppDataMgr.GetValue("MinimizeJoyName", "");
            MinimizeJoyGUIDStr = (string)AppDataMgr.GetValue("MinimizeJoyGUID", "");
            MinimizeKeyCode = (string)AppDataMgr.GetValue("MinimizeHotKeyCode", "");
            MinimizeKeyMods = (string)AppDataMgr.GetValue("MinimizeHotKeyMods", "");

            XPDRModeKeyCode = (string)AppDataMgr.GetValue("XPDRModeHotKeyCode", "");
            XPDRModeKeyMods = (string)AppDataMgr.GetValue("XPDRModeHotKeyMods", "");

            // MiniJoyName has no enable flag or button number loaded alongside it here.
            MiniJoyName = (string)AppDataMgr.GetValue("MiniJoyName", "");
            XPDRModeJoyName = (string)AppDataMgr.GetValue("XPDRModeJoyName", "");


            // The fallback here is true, unlike the false property initializer. A store without
            // this key therefore ends up requiring focus after loading.
            HotKeysRequireFocus = AppDataMgr.GetBooleanValue("HotKeysRequireFocus", true);

            XPDRModeHotKeyEnabled = AppDataMgr.GetBooleanValue("XPDRModeHotKeyEnabled", false);
            XPDRModeJoystickBtnEnabled = AppDataMgr.GetBooleanValue("XPDRModeJoystickBtnEnabled", false);

            // The copilot-speak flags are read from keys prefixed "ImmediateSpeak", not
            // "CopilotSpeak", so renaming either side separates the property from its stored
            // value.
            CopilotSpeakHotKeyEnabled = AppDataMgr.GetBooleanValue("ImmediateSpeakHotKeyEnabled", false);
            CopilotSpeakJoystickBtnEnabled = AppDataMgr.GetBooleanValue("ImmediateSpeakJoystickBtnEnabled", false);

            PlayChatterHotKeyEnabled = AppDataMgr.GetBooleanValue("PlayChatterHotKeyEnabled", false);
            PlayChatterJoystickBtnEnabled = AppDataMgr.GetBooleanValue("PlayChatterJoystickBtnEnabled", false);

            MinimizeHotKeyEnabled = AppDataMgr.GetBooleanValue("MinimizeHotKeyEnabled", false);
            MinimizeJoystickBtnEnabled = AppDataMgr.GetBooleanValue("MinimizeJoystickBtnEnabled", false);

            PTTJoystickBtnEnabled = AppDataMgr.GetBooleanValue("PTTJoystickBtnEnabled", false);
            PTTHotKeyEnabled = AppDataMgr.GetBooleanValue("PTTHotKeyEnabled", false);

            SIMConnectJoystickBtnEnabled = AppDataMgr.GetBooleanValue("SIMConnectJoystickBtnEnabled", false);
            SIMConnectHotKeyEnabled = AppDataMgr.GetBooleanValue("SIMConnectHotKeyEnabled", false);

            IdentJoystickBtnEnabled = AppDataMgr.GetBooleanValue("IdentJoystickBtnEnabled", false);
            IdentHotKeyEnabled = AppDataMgr.GetBooleanValue("IdentHotKeyEnabled", false);

            SpeechOutputHotKeyEnabled = AppDataMgr.GetBooleanValue("SpeechOutputHotKeyEnabled", false);

            // A joystick binding needs a device GUID. With no GUID stored, the joystick flag is
            // turned off whatever was saved. For example, PTTJoystickBtnEnabled stored as true
            // with an empty PTTSpeakJoyGUID ends up false.
            if (String.IsNullOrEmpty(PTTJoyGUIDStr))
            {
                PTTJoystickBtnEnabled = false;
            }

            if (String.IsNullOrEmpty(SIMConnectJoyGUIDStr))
            {
                SIMConnectJoystickBtnEnabled = false;
            }

            if (String.IsNullOrEmpty(IdentJoyGUIDStr))
            {
                IdentJoystickBtnEnabled = false;
            }

            if (String.IsNullOrEmpty(CopilotSpeakJoyGUIDStr))
            {
                CopilotSpeakJoystickBtnEnabled = false;
            }

            if (String.IsNullOrEmpty(XPDRModeJoyGUIDStr))
            {
                XPDRModeJoystickBtnEnabled = false;
            }

            if (String.IsNullOrEmpty(PlayChatterJoyGUIDStr))
            {
                PlayChatterJoystickBtnEnabled = false;
            }

            if (String.IsNullOrEmpty(MinimizeJoyGUIDStr))
            {
                MinimizeJoystickBtnEnabled = false;
            }

            // Likewise a keyboard binding needs a key code. An empty code disables the hotkey even
            // when its flag was saved as true. Modifiers alone do not count.
            if (String.IsNullOrEmpty(PTTKeyCode))
            {
                PTTHotKeyEnabled = false;
            }

            if (String.IsNullOrEmpty(IdentKeyCode))
            {
                IdentHotKeyEnabled = false;
            }

            if (String.IsNullOrEmpty(CopilotSpeakKeyCode))
            {
                CopilotSpeakHotKeyEnabled = false;
            }

            if (String.IsNullOrEmpty(XPDRModeKeyCode))
            {
                XPDRModeHotKeyEnabled = false;
            }

            if (String.IsNullOrEmpty(PlayChatterKeyCode))
            {
                PlayChatterHotKeyEnabled = false;
            }

            if (String.IsNullOrEmpty(MinimizeKeyCode))
            {
                MinimizeHotKeyEnabled = false;
            }
        }

        /// <summary>
        /// Window geometry and splitter positions are kept in the store as doubles, and
        /// LoadWindowSettings casts them straight back to double.
        /// </summary>
        public static double MainWindowHeight { get; set; }
        public static double MainWindowWidth { get; set; }
        public static double MainWindowX { get; set; }
        public static double MainWindowY { get; set; }
        public static double FreqWindowHeight { get; set; }
        public static double FreqWindowWidth { get; set; }
        public static double FreqWindowX { get; set; }
        public static double FreqWindowY { get; set; }
        public static bool UseLargeFont { get; set; }
        public static bool CommAreaVisible { get; set; }
        public static bool MapAreaVisible { get; set; }
        /// <summary>
        /// Splitter positions for the main window. Both Top values default to 0 when no value is
        /// stored, and Col1/Col2 default to 550 and 650.
        /// </summary>
        public static double MainWinSplitTop1 { get; set; }
        public static double MainWinSplitTop2 { get; set; }
        public static double MainWinSplitCol1 { get; set; }
        public static double MainWinSplitCol2 { get; set; }
        public static P2AEnums.InternationalUnitValue UnitsOfMeasure { get; set; }
        public static bool IgnoreAvionicsSwitch { get; set; }
        public static bool IgnoreBatterySwitch { get; set; }
        public static bool ReverseComChannels { get; set; }
        public static bool P2AProvidesATIS { get; set; }
        public static bool DisableProgramExitWarning { get; set; }
        public static bool DisplayNextATCWpt { get; set; }
        public static bool RequireFocusForHotKeys { get; set; }
        /// <summary>
        /// Default UDP port and loopback address used until something else assigns them. Neither
        /// the window load and save methods nor the hotkey loader touches them.
        /// </summary>
        public static int XPlaneUDPPort { get; set; } = 49000;
        public static string XPlaneIPAddress { get; set; } = "127.0.0.1";

        public static bool XPRunOnRemote { get; set; }


        /// <summary>
        /// Writes each window property into the store with false as the third argument.
        /// AppDataMgr.SaveAppSettings runs only when CommitSave is true, so a caller can pass false
        /// on several updates and commit once at the end.
        /// </summary>
        public static void SaveWindowSettings(Boolean CommitSave = false)
        {
            AppDataMgr.SetValue("MainWindowHeight", MainWindowHeight, false);
            AppDataMgr.SetValue("MainWindowWidth", MainWindowWidth, false);
            AppDataMgr.SetValue("MainWindowX", MainWindowX, false);
            AppDataMgr.SetValue("MainWindowY", MainWindowY, false);

            AppDataMgr.SetValue("FreqWindowHeight", FreqWindowHeight, false);
            AppDataMgr.SetValue("FreqWindowWidth", FreqWindowWidth, false);
            AppDataMgr.SetValue("FreqWindowX", FreqWindowX, false);
            AppDataMgr.SetValue("FreqWindowY", FreqWindowY, false);

            // Visibility flags are written under "Show…" keys, for example CommAreaVisible goes to
            // "ShowCommArea", matching the keys LoadWindowSettings reads.
            AppDataMgr.SetBooleanValue("MainWindowOnTop", MainWindowOnTop, false);
            AppDataMgr.SetBooleanValue("ShowCommArea", CommAreaVisible, false);
            AppDataMgr.SetBooleanValue("ShowMapArea", MapAreaVisible, false);
            AppDataMgr.SetBooleanValue("ShowFltPlanArea", FltPlanIsVisible, false);
            AppDataMgr.SetBooleanValue("UseLargeFont", UseLargeFont, false);

            AppDataMgr.SetValue("MainWinSplitCol1", MainWinSplitCol1, false);
            AppDataMgr.SetValue("MainWinSplitCol2", MainWinSplitCol2, false);

            AppDataMgr.SetValue("MainWinSplitTop1", MainWinSplitTop1, false);
            AppDataMgr.SetValue("MainWinSplitTop2", MainWinSplitTop2, false);

            // The font size is stored as an int, and LoadWindowSettings reads it back with an int
            // cast rather than the double cast used for sizes.
            AppDataMgr.SetValue("CopilotInteractionFontSize", CopilotInteractionFontSize, false);

            // Without a true CommitSave, the method only calls SetValue and never
            // AppDataMgr.SaveAppSettings.
            if (CommitSave)
            {
                AppDataMgr.SaveAppSettings();
            }
        }

        /// <summary>
        /// Fills every window property from the store and falls back to fixed defaults when a key
        /// is missing. It does not check stored positions against the current screen, so a saved X
        /// or Y is returned as stored.
        /// </summary>
        internal static void LoadWindowSettings()
        {
            // Default main window is 1200 wide by 700 high, placed at 100,100.
            MainWindowHeight = (double)AppDataMgr.GetValue("MainWindowHeight", 700d);
            MainWindowWidth = (double)AppDataMgr.GetValue("MainWindowWidth", 1200d);
            MainWindowX = (double)AppDataMgr.GetValue("MainWindowX", 100d);
            MainWindowY = (double)AppDataMgr.GetValue("MainWindowY", 100d);

            MainWinSplitCol1 = (double)AppDataMgr.GetValue("MainWinSplitCol1", 550d);
            MainWinSplitCol2 = (double)AppDataMgr.GetValue("MainWinSplitCol2", 650d);

            MainWinSplitTop1 = (double)AppDataMgr.GetValue("MainWinSplitTop1", 0d);
            MainWinSplitTop2 = (double)AppDataMgr.GetValue("MainWinSplitTop2", 0d);

            // All four area and on-top flags default to true, so a fresh store shows the comm, map
            // and flight plan areas with the main window kept on top.
            CommAreaVisible = AppDataMgr.GetBooleanValue("ShowCommArea", true);
            MapAreaVisible = AppDataMgr.GetBooleanValue("ShowMapArea", true);
            FltPlanIsVisible = AppDataMgr.GetBooleanValue("ShowFltPlanArea", true);
            MainWindowOnTop = AppDataMgr.GetBooleanValue("MainWindowOnTop", true);

            // The large font is on by default when no value is stored.
            UseLargeFont = AppDataMgr.GetBooleanValue("UseLargeFont", true);

            // Default frequency window is 210 wide by 450 high, also at 100,100.
            FreqWindowHeight = (double)AppDataMgr.GetValue("FreqWindowHeight", 450d);
            FreqWindowWidth = (double)AppDataMgr.GetValue("FreqWindowWidth", 210d);
            FreqWindowX = (double)AppDataMgr.GetValue("FreqWindowX", 100d);
            FreqWindowY = (double)AppDataMgr.GetValue("FreqWindowY", 100d);

            // Cast directly to int with an int default of 12, matching the int value written by
            // SaveWindowSettings.
            CopilotInteractionFontSize = (int)AppDataMgr.GetValue("CopilotInteractionFontSize", 12);

        }
    }
}
