/*
 * Startup code that, after the base startup runs, sets en-US as both the formatting culture and
 * the resource lookup culture of the startup thread.
 */
using System.Windows;

namespace WelmeDor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public System.Resources.ResourceManager ATCPhraseMgr;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Number and date parsing and formatting on this thread then ignore the machine's
            // regional settings.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
