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
        AppDataMgr.DataFolder = Path.Combine(Path.GetTempPath(), "p2a-settings-" + Guid.NewGuid().ToString("N"));
        AppDataMgr.Init("P2ADataLinq");
        AppSettings.ATCAssignsSIDs = false;
        AppSettings.AllowedCourseVarianceNM = 0.35;
        AppSettings.VFRSquawkCode = "7000";
        AppSettings.UnitsOfMeasure = InternationalUnitValue.Metric;
        AppSettings.ComRadioSwapToneVolume = 42.5f;
        AppSettings.RadioBackgroundVolume = 33;
        AppSettings.SaveATCSettings();
        AppSettings.SaveMiscSettings();
        AppSettings.SaveSoundSettings();
        AppDataMgr.SaveAppSettings();

        AppSettings.ATCAssignsSIDs = true;
        AppSettings.AllowedCourseVarianceNM = 0;
        AppSettings.VFRSquawkCode = "";
        AppSettings.UnitsOfMeasure = InternationalUnitValue.US;
        AppSettings.ComRadioSwapToneVolume = 0;
        AppSettings.RadioBackgroundVolume = 0;
        AppDataMgr.Init("P2ADataLinq");
        AppSettings.LoadATCSettings();
        AppSettings.LoadMiscSettings();
        AppSettings.LoadSoundSettings();

        Assert.False(AppSettings.ATCAssignsSIDs);
        Assert.Equal(0.35, AppSettings.AllowedCourseVarianceNM);
        Assert.Equal("7000", AppSettings.VFRSquawkCode);
        Assert.Equal(InternationalUnitValue.Metric, AppSettings.UnitsOfMeasure);
        Assert.Equal(42.5f, AppSettings.ComRadioSwapToneVolume);
        // Saved as an int, read back through (int)(double): the store hands it back as a double.
        Assert.Equal(33, AppSettings.RadioBackgroundVolume);
    }
}
