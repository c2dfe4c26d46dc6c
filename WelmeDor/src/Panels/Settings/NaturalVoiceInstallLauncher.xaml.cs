/*
 * Settings window with two buttons: one opens the adapter's project page through the system's
 * default handler, and the other starts an installer bundled in a folder under
 * Helper.ExecutablePath.
 */
using P2ADataLinq;
using System.Diagnostics;
using System.Windows;

namespace WelmeDor.Panels.Settings
{
    /// <summary>
    /// Interaction logic for NaturalVoiceInstallLauncher.xaml
    /// </summary>
    public partial class NaturalVoiceInstallLauncher : Window
    {
        public NaturalVoiceInstallLauncher()
        {
            InitializeComponent();
        }

        private void btnVisitNaturalVoiceSAPIAdapterWebsite_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://github.com/example-author/NaturalVoiceSAPIAdapter?tab=readme-ov-file");
        }

        private void btnLaunchNaturalVoiceSAPIAdapter_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from starting the installer, such as a missing file, is caught and
            // dropped, so the user sees no message.
            try
            {
                // Launch the NaturalVoiceSAPIAdapter installer shipped with the program.
                Process.Start($"{Helper.ExecutablePath}\\NaturalVoiceSAPIAdapter_x86_x64\\Installer.exe");
            }
            catch
            {

            }
        }
    }
}
