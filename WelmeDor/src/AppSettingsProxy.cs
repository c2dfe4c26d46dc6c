namespace WelmeDor
{
    /// <summary>
    /// The object App.OnStartup puts in the application resources as "appSettings", so XAML can
    /// reach the settings (P2ADataLinq.AppSettings is static). No XAML binds to it yet, so it has
    /// no members beyond Instance.
    /// </summary>
    public sealed class AppSettingsProxy
    {
        public static AppSettingsProxy Instance { get; } = new AppSettingsProxy();

        AppSettingsProxy()
        {
        }
    }
}
