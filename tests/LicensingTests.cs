using System;
using System.IO;
using P2ADataLinq.Licensing;
using P2ADataLinq.LicenseSvc;
using Xunit;

// The licence checks the program's start rests on (frmLicense opens the main window only on
// RegistrationStatus.Success or TrialStatus.InProgress), through P2ALicenseProvider and its WCF
// client, against the licence-server stand-in at the program's configured endpoint (127.0.0.1).
public class LicensingTests
{
    static P2ALicenseProvider NewProvider(string settingsFile) => new P2ALicenseProvider { settingsFilePath = settingsFile };

    [Fact]
    public void MissingKeyOrEmailIsAnsweredWithoutTheServer()
    {
        var p = NewProvider(null);
        Assert.Equal(ActivationStatus.MissingKeyOrEmail, p.ActivateLicense("", "pilot@example.org"));
        Assert.Equal(ActivationStatus.MissingKeyOrEmail, p.ActivateLicense("KEY", ""));
        Assert.Equal(ActivationStatus.MissingKeyOrEmail, p.DeactivateLicense("KEY", null));
        Assert.Equal(RegistrationStatus.InvalidHardwareId, p.ValidateLicense());
        p.hdweId = "HWID";
        Assert.Equal(RegistrationStatus.InvalidLicenseKey, p.ValidateLicense());
    }

    [Fact]
    public void RefusingServerGivesNoLicenceAndNoTrial()
    {
        string file = Path.GetTempFileName(), key = "ABCDE-FGHIJ", mail = "pilot@example.org";
        using (LicenseServer.RefusingLicenseServer.Start())
        {
            var p = NewProvider(file);
            Assert.True(p.Init());
            Assert.Equal(ActivationStatus.InvalidKey, p.ActivateLicense(key, mail));

            // The next start finds the e-mail but no key, and the server refuses the rest.
            var restart = NewProvider(file);
            Assert.True(restart.Init());
            Assert.Equal(mail, restart.storedEMail);
            Assert.Equal("", restart.licKey);
            Assert.Equal(ActivationStatus.UnknownError, restart.DeactivateLicense(key, mail));
            Assert.Equal(RegistrationStatus.LicenseNotFound, restart.ValidateLicense());
            Assert.Equal(DateTime.MinValue, restart.StartTrial());
            Assert.Equal(TrialStatus.NotStarted, restart.DisplayTrialStatus(mail));
        }
    }
}
