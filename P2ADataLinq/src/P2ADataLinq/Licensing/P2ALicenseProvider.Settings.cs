namespace P2ADataLinq.Licensing
{
    public partial class P2ALicenseProvider
    {
        // Element names of the stored licence values in the settings file (Utilities.Settings).
        const string licenseKeyTag = "LicenseKey";
        const string emailTag = "EMail";
        const string hardwareIdTag = "HardwareId";
    }
}
