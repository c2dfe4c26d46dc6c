/*
 * At startup, sets en-US as the culture and UI culture of the startup thread and exposes the
 * settings proxy to XAML as the "appSettings" resource. Uncaught exceptions from any thread, from
 * the UI dispatcher and from unobserved tasks are each sent to a fatal log entry, an error box and
 * shutdown.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using NLog;
using P2ADataLinq;

namespace WelmeDor
{
  public partial class App : Application
  {
    private static readonly Logger Log = LogManager.GetCurrentClassLogger();

    public ResourceManager ATCPhraseMgr;

    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);

      CultureInfo culture = new CultureInfo("en-US");
      Thread.CurrentThread.CurrentCulture = culture;
      Thread.CurrentThread.CurrentUICulture = culture;

      Current.Resources["appSettings"] = AppSettingsProxy.Instance;

      AppDomain.CurrentDomain.UnhandledException += (s, args) =>
      {
        Exception ex = args.ExceptionObject as Exception;
        Log.Fatal(ex, "Unhandled exception in AppDomain");
        ShowFatalError(ex);
      };

      DispatcherUnhandledException += (s, args) =>
      {
        Log.Fatal(args.Exception.ToString(), "Unhandled UI thread exception");
        ShowFatalError(args.Exception);
        // Marking the exception handled keeps the dispatcher from rethrowing it, which leaves
        // shutdown to ShowFatalError.
        args.Handled = true;
      };

      TaskScheduler.UnobservedTaskException += (s, args) =>
      {
        Log.Fatal(args.Exception.ToString(), "Unobserved task exception");
        ShowFatalError(args.Exception);
        args.SetObserved();
      };
    }

    private void ShowFatalError(Exception ex)
    {
      MessageBox.Show("A fatal error occurred:\n\n" + ex.Message, "Application Error", MessageBoxButton.OK, MessageBoxImage.Error);
      Current.Shutdown();
    }
  }
}
