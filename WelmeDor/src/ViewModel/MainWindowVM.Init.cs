/*
 * Start-up for the main window's view model. It stamps the program version, starts logging and
 * records the AIRAC cycle, then stores the window and its map in static fields that the later
 * steps and FltPlanVM read. Changes to window elements go through
 * Application.Current.Dispatcher.Invoke. It then optionally archives the conversation text file,
 * creates the map overlays, subscribes to traffic, hot-key, joystick and settings events, starts
 * weather, loads aircraft profiles, and finishes by enabling the main grid. An exception anywhere
 * outside the inner UI block stops the remaining steps and is reported in a message box and the
 * log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;
using WelmeDor.Map;

namespace WelmeDor.ViewModel
{
  public partial class MainWindowVM : VMBase
  {
    private delegate void AddConversationTextInvoker(string txt, Color Color);
    /// <summary>
    /// Start-up, run by MainWindow.LoadData on its worker thread once DataMgr is initialised.
    /// </summary>
    internal async Task Init(MainWindow window)
    {
      try
      {
        // The version is the executing assembly's version followed by fixed suffix text; it is
        // stored in DataMgr and written to the start-up log line.
        DataMgr.P2AVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString() + "_EarlyAccess" + "  0.2.7";
        // Logging must be set up here, because every later step, starting with the next line,
        // writes through Log.
        MainWindowVM.InitLogging();
        MainWindowVM.Log.Info("Program Started Pilot 2 ATC (P2A) - version " + DataMgr.P2AVersion + "  " + DateTime.Now.ToString(), "Logger");
        // The cycle file is read from the Data folder beside the executable, so the lookup does
        // not depend on the working directory.
        string cycle = Helper.GetAIRACCycleFromJSONFile(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Data\\" + "P2AV3cycle.json");
        MainWindowVM.Log.Info("AIRAC Cycle: " + cycle);
        // Both static fields are set before the dispatcher calls and the overlay constructors
        // below, which read them.
        MainWindowVM.mnWindow = window;
        MainWindowVM.mainMap = window.MainMap;
        // An exception in these UI steps is caught here, so the rest of Init still runs.
        try
        {
          // Invoke blocks until the UI thread has run the lambda, so the weather overlays and
          // Topmost are in place before Init continues.
          Application.Current.Dispatcher.Invoke(() =>
          {
            this.InitWxOverlays();
            if (AppSettings.MainWindowOnTop)
            {
              MainWindowVM.mnWindow.Topmost = true;
            }
            else
            {
              MainWindowVM.mnWindow.Topmost = false;
            }
            this.DisplayStaticATCInfos(new List<ATCInfo>());
          });
          Application.Current.Dispatcher.Invoke(() => { MainWindowVM.mnWindow.panelFltState.Visibility = Visibility.Hidden; });
        }
        catch (Exception ex)
        {
          ex.ToString();
        }
        this.gridMain = window.gridMain;
        AppSettings.PropertyChanged += this.onAppSettingsPropertyChanged;
        // Archiving happens only when the text file is enabled, has a name and is set to be
        // cleared on start-up; a missing file is skipped by the next check.
        if (AppSettings.ConversationTextFileEnabled == true && !string.IsNullOrEmpty(AppSettings.ConversationTextFileName) && AppSettings.ClearConversationTextFileOnStartup == true)
        {
          if (File.Exists(AppSettings.ConversationTextFileName))
          {
            string path = Path.GetDirectoryName(AppSettings.ConversationTextFileName);
            // The old contents are copied to ConverastionTextPrev.txt in the same folder,
            // overwriting any earlier copy; only then is the file deleted and recreated with three
            // separator lines and a blank line.
            using (StreamReader sr = new StreamReader(AppSettings.ConversationTextFileName))
            {
              using (StreamWriter sw = new StreamWriter(path + "\\" + "ConverastionTextPrev.txt", false))
              {
                sw.Write(sr.ReadToEnd());
              }//using sw
            }//using sr
            File.Delete(AppSettings.ConversationTextFileName);
            StreamWriter file = File.AppendText(AppSettings.ConversationTextFileName);
            file.WriteLine("**************************************************************");
            file.WriteLine("**************************************************************");
            file.WriteLine("**************************************************************");
            file.WriteLine("");
            file.Dispose();
          }//file exists
        }
        // Every overlay is bound to mainMap, which must already be set above.
        this.overlayUserAcft = new MapOverlay(MainWindowVM.mainMap, "overlayUserAcft");
        this.overlayFltPlanRoute = new MapOverlay(MainWindowVM.mainMap, "overlayFltPlanRoute");
        this.overlayActiveAppr = new MapOverlay(MainWindowVM.mainMap, "overlayActiveAppr");
        this.overlayTaxiRoute = new MapOverlay(MainWindowVM.mainMap, "overlayTaxiRoute");
        this.overlayAIAirborne = new MapOverlay(MainWindowVM.mainMap, "overlayAIAirborne");
        this.overlayAIGround = new MapOverlay(MainWindowVM.mainMap, "overlayAIGround");
        this.overlayApproach = new MapOverlay(MainWindowVM.mainMap, "overlayApproach");
        this.overlayVOR = new MapOverlay(MainWindowVM.mainMap, "overlayVOR");
        this.overlayNDB = new MapOverlay(MainWindowVM.mainMap, "overlayNDB");
        this.overlayNavFix = new MapOverlay(MainWindowVM.mainMap, "overlayNavFix");
        this.overlayApt = new MapOverlay(MainWindowVM.mainMap, "overlayApt");
        this.overlayAirspaces = new MapOverlay(MainWindowVM.mainMap, "overlayAirspaces");
        this.overlayHiAirways = new MapOverlay(MainWindowVM.mainMap, "overlayHiAirways");
        this.overlayLoAirways = new MapOverlay(MainWindowVM.mainMap, "overlayLoAirways");
        DataMgr.AITrafficMgr.P2A_PropertyChanged += this.OnAITrafficPropertyChanged;
        SIMMgr.HotKeyMgr.SIMConnectKeyPressed += this.onSIMConnectBtnPressed;
        SIMMgr.JoyStickMgr.SIMConnectButtonPressed += this.onSIMConnectBtnPressed;
        // The saved SIM-connect key is hooked on the UI thread, whose message loop the hook needs.
        Application.Current.Dispatcher.Invoke(() => SIMMgr.HotKeyMgr.InitSIMConnectKey());
        MainWindowVM.Log.Info("Pilot2ATC® starting initialization.", "MainWindowVM");
        if (CultureInfo.CurrentCulture != null)
        {
          MainWindowVM.Log.Info("NumberDecimalSeparator: ", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        }
        else
        {
          MainWindowVM.Log.Error("CultureInfo.CurrentCulture is null.");
        }
        this.radioStack = P2ASIM.radioStack;
        DataMgr.WxMgr.Start();
        // FltPlanVM receives the map and the route and approach overlays created above, so these
        // assignments must follow the overlay constructors.
        FltPlanVM.map = MainWindowVM.mainMap;
        FltPlanVM.overlayFltPlan = this.overlayFltPlanRoute;
        FltPlanVM.overlayAppr = this.overlayActiveAppr;
        FltPlanVM.routeZIndex = this.routeZIndex;
        FltPlanVM.defaultMissedApprColor = Colors.Red;
        FltPlanVM.fltPlanPanel = MainWindowVM.mnWindow.fltPlanPanel;
        FltPlanVM.mainWindowVM = this;
        // The aircraft profiles are loaded (a default one on a clean machine) before the
        // notifications below; connecting needs a current profile.
        AircraftProfileMgr.Init("AircraftProfiles.xml");
        // These notifications make bound controls re-read values that depend on the profile loaded
        // just before.
        this.RaisePropertyChanged("CurrentAcftProfile");
        this.RaisePropertyChanged("UserAcftImageName");
        this.RaisePropertyChanged("ConnectBtnText");
        this.RaisePropertyChanged("ConnectBtnImage");
        this.RaisePropertyChanged("ConnectBtnForecolor");
        this.RaisePropertyChanged("UseAdvancedPilotInteractions");
        AppSettings.onAircraftProfileChanged(null);
        // The user-aircraft handler is attached only after the profile change has been applied on
        // the line above.
        DataMgr.userAcft.PropertyChanged += this.onUserAcftPropertyChanged;
        SoundMgr.Init();
        ComChannelMgr.Init();
        // The main grid is enabled only when every earlier step has completed without an
        // exception.
        Application.Current.Dispatcher.Invoke(() => { MainWindowVM.mnWindow.gridMain.IsEnabled = true; });
      }
      catch (Exception ex)
      {
        // The full exception text is both shown to the user and written to the log.
        MessageBox.Show(ex.ToString(), "MainWindowVM.Init Error");
        MainWindowVM.Log.Error("MainWindowVM.Init Error: \n" + ex.ToString());
      }
    }
  }
}
