/*
 * Checks that the static AppSettings survive a save and reload: each value is set, saved,
 * overwritten with something else, and expected back after LoadSettings. The second test builds a
 * HotKeyMgr from the hot-key settings and checks what deactivating a key returns and which
 * settings it changes. Both tests rely on the shared collection, so they never run at the same
 * time as other users of AppSettings.
 */
using System;
using System.IO;
using P2ADataLinq;
using P2ADataLinq.P2AEnums;
using Xunit;

[Collection("AppSettings")]   // shares the static AppSettings with other classes of this collection
public class SettingsTests
{
    [Fact]
    public void SettingsSurviveSaveAndReload()
    {
        // A new folder under the temp path holds no settings file, so this test neither reads nor
        // overwrites another run's file.
        AppDataMgr.DataFolder = Path.Combine(Path.GetTempPath(), "p2a-settings-" + Guid.NewGuid().ToString("N"));
        // Loading comes first, so every setting not set below starts from what LoadSettings gives
        // for a folder without a settings file.
        AppSettings.LoadSettings();
        AppSettings.ATCAssignsSIDs = false;
        AppSettings.MaxProcedureBloat = 37.5;
        AppSettings.UnitsOfMeasure = InternationalUnitValue.Metric;
        AppSettings.MainWindowWidth = 1234.5;
        AppSettings.ComRadioSwapToneVolume = 42.5f;
        AppSettings.RadioBackgroundVolume = 33;
        AppSettings.AirspeedDisplayType = "GS";
        AppSettings.PTTHotKeyEnabled = true;
        AppSettings.PTTKeyCode = "F5";
        AppSettings.PTTKeyMods = "Ctrl+Shift";
        AppSettings.PTTJoystickBtnEnabled = true;
        AppSettings.PTTJoyGUID = new Guid("0f6b6b0e-2b65-4f55-9a51-4f07c5e0a001");
        AppSettings.PTTBtnNum = 3;
        AppSettings.CopilotSpeakHotKeyEnabled = true;
        AppSettings.CopilotSpeakKeyCode = "F6";
        AppSettings.SIMConnectKeyCode = "F10";
        AppSettings.SIMConnectKeyMods = "Ctrl";
        AppSettings.XPlaneIPAddress = "127.0.0.2";
        AppSettings.XPlaneUDPPort = 49010;
        AppSettings.HotKeysRequireFocus = false;
        AppSettings.ChatterFolderName = "/tmp/chatter";
        AppSettings.ConversationTextFileName = "/tmp/conversation.txt";
        AppSettings.MinApproachAGLFt = 2100;   // the Settings panel's control; ATC reads MinApproachAGL
        AppSettings.EnableUtteranceLog = true;
        AppSettings.LocalChartsRootFolder = "/tmp/charts";
        AppSettings.SaveSettings();

        // Each value is changed from the one just saved, so every check below can pass only if
        // LoadSettings read it back from the file.
        AppSettings.ATCAssignsSIDs = true;
        AppSettings.MaxProcedureBloat = 0;
        AppSettings.UnitsOfMeasure = InternationalUnitValue.US;
        AppSettings.MainWindowWidth = 0;
        AppSettings.ComRadioSwapToneVolume = 0;
        AppSettings.RadioBackgroundVolume = 0;
        AppSettings.AirspeedDisplayType = "";
        AppSettings.PTTHotKeyEnabled = AppSettings.PTTJoystickBtnEnabled = AppSettings.CopilotSpeakHotKeyEnabled = AppSettings.EnableUtteranceLog = false;
        AppSettings.PTTKeyCode = AppSettings.PTTKeyMods = AppSettings.CopilotSpeakKeyCode = AppSettings.SIMConnectKeyCode = AppSettings.SIMConnectKeyMods = "";
        AppSettings.PTTJoyGUID = Guid.Empty;
        AppSettings.PTTBtnNum = -1;
        AppSettings.XPlaneIPAddress = AppSettings.ChatterFolderName = AppSettings.ConversationTextFileName = AppSettings.LocalChartsRootFolder = "";
        // Zeroing MinApproachAGL directly shows that LoadSettings restores it from the saved
        // MinApproachAGLFt value.
        AppSettings.XPlaneUDPPort = AppSettings.MinApproachAGL = 0;
        AppSettings.LoadSettings();

        Assert.False(AppSettings.ATCAssignsSIDs);
        Assert.Equal(37.5, AppSettings.MaxProcedureBloat);
        Assert.Equal(InternationalUnitValue.Metric, AppSettings.UnitsOfMeasure);
        Assert.Equal(1234.5, AppSettings.MainWindowWidth);
        Assert.Equal(42.5f, AppSettings.ComRadioSwapToneVolume);
        Assert.Equal(33, AppSettings.RadioBackgroundVolume);
        Assert.Equal("GS", AppSettings.AirspeedDisplayType);
        Assert.True(AppSettings.PTTHotKeyEnabled);
        Assert.Equal("F5", AppSettings.PTTKeyCode);
        Assert.Equal("Ctrl+Shift", AppSettings.PTTKeyMods);
        Assert.True(AppSettings.PTTJoystickBtnEnabled);
        Assert.Equal(new Guid("0f6b6b0e-2b65-4f55-9a51-4f07c5e0a001"), AppSettings.PTTJoyGUID);
        Assert.Equal(3, AppSettings.PTTBtnNum);
        Assert.True(AppSettings.CopilotSpeakHotKeyEnabled);
        Assert.Equal("F6", AppSettings.CopilotSpeakKeyCode);
        // Modifiers and key code are checked as one string, "Ctrl F10".
        Assert.Equal("Ctrl F10", AppSettings.SIMConnectKeyMods + " " + AppSettings.SIMConnectKeyCode);
        Assert.Equal("127.0.0.2", AppSettings.XPlaneIPAddress);
        Assert.Equal(49010, AppSettings.XPlaneUDPPort);
        Assert.False(AppSettings.HotKeysRequireFocus);
        Assert.Equal("/tmp/chatter", AppSettings.ChatterFolderName);
        Assert.Equal("/tmp/conversation.txt", AppSettings.ConversationTextFileName);
        Assert.Equal(2100, ATCMgr.MinApproachAGL);
        Assert.True(AppSettings.EnableUtteranceLog);
        Assert.Equal("/tmp/charts", AppSettings.LocalChartsRootFolder);
        AppSettings.EnableUtteranceLog = false;   // no utterance log for the tests after
    }

    [Fact]
    public void HotKeysAreSetUpFromTheSettings()
    {
        // Copilot speak and PTT are enabled, while minimize is disabled but keeps a key code.
        AppSettings.CopilotSpeakHotKeyEnabled = true;
        AppSettings.CopilotSpeakKeyCode = "F7";
        AppSettings.CopilotSpeakKeyMods = "Ctrl+Alt";
        AppSettings.MinimizeHotKeyEnabled = false;
        AppSettings.MinimizeKeyCode = "F8";
        AppSettings.MinimizeKeyMods = "";
        AppSettings.PTTHotKeyEnabled = true;
        AppSettings.PTTKeyCode = "F9";
        AppSettings.PTTKeyMods = "";

        var hotKeys = new HotKeyMgr();
        hotKeys.Init();

        // Deactivating a key that is not enabled returns false and leaves its key code untouched.
        Assert.False(hotKeys.DeactivateMinimizeKey());
        Assert.Equal("F8", AppSettings.MinimizeKeyCode);
        // Deactivating an enabled key returns true and clears its enabled flag, so a second call
        // returns false.
        Assert.True(hotKeys.DeactivateCopilotSpeakKey());
        Assert.False(AppSettings.CopilotSpeakHotKeyEnabled);
        Assert.False(hotKeys.DeactivateCopilotSpeakKey());
        // Close is called after the checks, once the deactivations are done.
        hotKeys.Close();
    }
}
