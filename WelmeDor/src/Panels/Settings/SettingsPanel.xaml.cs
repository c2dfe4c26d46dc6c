/*
 * Lets the user view and change the application's settings from a WPF user control: units of
 * measure, weather source folders, the ATC chatter folder and region, the conversation log path,
 * cloud access keys, copilot behaviour, and joystick-button and hot-key bindings for seven
 * actions. Most handlers read and write the static AppSettings directly, while several weather
 * folders are handed to DataMgr.WxMgr, and the Save button is where AppSettings.SaveSettings is
 * called. On Loaded, the Load* helpers fill each binding's labels from AppSettings. Each Edit/Set
 * handler opens a modal JoystickEdit or HotKeyEdit dialog, stores its result, refreshes the
 * labels, sets the Enabled box and then re-initialises that binding through SIMMgr.JoyStickMgr or
 * SIMMgr.HotKeyMgr. Several check boxes mirror toggle buttons on the MainWindow passed to the
 * constructor.
 */
using Microsoft.Win32;
using NLog;
using P2ADataLinq;
using P2ADataLinq.Data;
using WelmeDor.Panels;
using WelmeDor.Panels.Keyboards;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using P2ADataLinq.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using SharpDX.DirectInput;
using SharpDX.Win32;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using WelmeDor.Panels.Settings;

namespace WelmeDor.Panels.Settings
{
    /// <summary>
    /// Interaction logic for SettingsPanel.xaml
    /// </summary>
    public partial class SettingsPanel : UserControl
    {
        /// <summary>
        /// Main window passed to the constructor; its toggle buttons follow the copilot and display
        /// check boxes, and its Top, Left and Width position every dialog this panel opens.
        /// </summary>
        MainWindow mainWindow;
        /// <summary>
        /// Holds the data maintenance window from the latest click; a new one is created on each
        /// click and read once its modal dialog has closed.
        /// </summary>
        DataMntPanel dataMnt = null;
        /// <summary>
        /// Kept between clicks so that one speech trainer window is reused while it is still
        /// loaded, instead of a new one being opened each time.
        /// </summary>
        frmSpeechTrainer speechTrainer = null;
        /// <summary>
        /// Refers only to the most recent AI tracker window; each click replaces it with a new
        /// instance.
        /// </summary>
        frmAITracker aiTracker;

        /// <summary>
        /// NLog names this logger after the enclosing class through GetCurrentClassLogger.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The main window is stored before InitializeComponent, so any handler that the XAML
        /// raises while it is being built already finds the reference set.
        /// </summary>
        public SettingsPanel(MainWindow mainWin)
        {
            mainWindow = mainWin;
            InitializeComponent();
            Log.Info("SettingsPanel Initializing.");

            // Setting IsChecked raises that button's Checked handler, which writes the same unit
            // back to AppSettings.UnitsOfMeasure.
            switch (AppSettings.UnitsOfMeasure)
            {
                // A stored unit that matches none of these three cases leaves all three buttons as
                // the XAML sets them.
                case InternationalUnitValue.USA:
                    rbUnitsUS.IsChecked = true;
                    break;
                case InternationalUnitValue.MetricFeet:
                    rbUnitsMetricFt.IsChecked = true;
                    break;
                case InternationalUnitValue.International:
                    rbUnitsMetric.IsChecked = true;
                    break;
            }

            Log.Info("SettingsPanel Initialized.");
        }

        /// <summary>
        /// Raised through RaisePropertyChanged with the name of the member that changed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a property setter can call
        /// RaisePropertyChanged() with no argument; when there are no subscribers the null test
        /// skips the call.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null) { PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName)); }
        }

        #region Events


        public ObservableCollection<string> PTTJoystickDeviceNames  = new ObservableCollection<string>();

        public List<DeviceInstance> PTTJoystickDevices = new List<DeviceInstance>();

        public ObservableCollection<string> SIMConnectJoystickDeviceNames = new ObservableCollection<string>();

        public List<DeviceInstance> SIMConnectJoystickDevices = new List<DeviceInstance>();

        public ObservableCollection<string> IdentJoystickDeviceNames = new ObservableCollection<string>();

        public List<DeviceInstance> IdentJoystickDevices = new List<DeviceInstance>();

        /// <summary>
        /// The selected default chatter region is copied into AppSettings only when the combo has a
        /// selection, so an empty selection keeps the region already stored. All settings are then
        /// persisted, and a confirmation label is shown that HideSaveSucceeded clears later.
        /// </summary>
        private async void btnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            if (comboDefaultChatterRegion.SelectedItem != null) { AppSettings.DefaultChatterRegion = (string)comboDefaultChatterRegion.SelectedItem; }
            AppSettings.SaveSettings();
            lblSaveSuccess.Content = "Save Succeeded";
            lblSaveSuccess.Visibility = Visibility.Visible;

            // Called without await, so the click handler returns at once and the confirmation
            // stays visible while the delay runs in the background.
            HideSaveSucceeded();
        }


        /// <summary>
        /// Waits three seconds without blocking the UI thread; the continuation resumes on the UI
        /// thread, so the label can be changed directly. Each save starts its own delay: for two
        /// saves one second apart, the first delay hides the label two seconds after the second
        /// save.
        /// </summary>
        private async void HideSaveSucceeded()
        {
            await Task.Delay(3000);
            lblSaveSuccess.Content = "";
            lblSaveSuccess.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Each unit button writes its value to AppSettings as soon as it is checked, before Save
        /// is pressed. None of the three has an Unchecked handler here, so the button checked last
        /// decides the stored unit.
        /// </summary>
        private void rbUnitsUS_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.UnitsOfMeasure = InternationalUnitValue.USA;
        }

        private void rbUnitsMetricFt_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.UnitsOfMeasure  = InternationalUnitValue.MetricFeet;
        }

        private void rbUnitsMetric_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.UnitsOfMeasure = InternationalUnitValue.International;
        }


        /// <summary>
        /// Opens a folder picker that starts at the stored X-Plane weather folder when one is set.
        /// On OK, the chosen path is shown in the label and handed to
        /// DataMgr.WxMgr.XplaneRootWXFolder, and Cancel leaves both untouched. The starting folder
        /// is read from AppSettings.XPWxFolder, but this handler writes no AppSettings value
        /// directly.
        /// </summary>
        private void btnXPlaneWx_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // When no folder is stored, IsNullOrEmpty leaves SelectedPath at the dialog's default.
            if (!String.IsNullOrEmpty(AppSettings.XPWxFolder))
            {
                dialog.SelectedPath = AppSettings.XPWxFolder;
            }
            
            dialog.ShowNewFolderButton = true;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                lblXPWxFolder.Content = dialog.SelectedPath;
                DataMgr.WxMgr.XplaneRootWXFolder = dialog.SelectedPath;
            }
            // Disposed after the result has been read, whichever button closed the dialog.
            dialog.Dispose();
        }

        /// <summary>
        /// Needs a running X-Plane instance to work. The file dialog starts in the output\real
        /// weather folder under that instance's root when that folder exists, and otherwise at the
        /// dialog's default location. When no root path is found, a warning box is shown instead
        /// and no file is picked.
        /// </summary>
        private void btnXPlaneWxFile_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            string folderName = XPVersionDetector.DetectFirstRunningXPlane().RootPath;

            if (!String.IsNullOrEmpty(folderName))
            {
                // Path.Combine adds the subfolder under the root with a separator, so a root of
                // C:\Sim becomes C:\Sim\output\real weather.
                folderName = System.IO.Path.Combine(folderName, "output\\real weather");
                if (!String.IsNullOrEmpty(folderName) && System.IO.Directory.Exists(folderName)) { dialog.InitialDirectory = folderName; }
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    lblXPWxFile.Content = dialog.FileName;
                    // Unlike the weather folders, the chosen file is written straight into
                    // AppSettings.XPWxFile.
                    AppSettings.XPWxFile = dialog.FileName;
                }
            }
            else
            {
                MessageBox.Show("Unable to find running X-Plane instance.\n Please start X-Plane before trying to set the Wx File.", "X-Plane Not Running", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            
        }

        /// <summary>
        /// Clearing writes an empty string, which the IsNullOrEmpty tests in this class treat the
        /// same as null.
        /// </summary>
        private void btnXPlaneWxClr_Click(object sender, RoutedEventArgs e)
        {
            lblXPWxFolder.Content = "";
            DataMgr.WxMgr.XplaneRootWXFolder = "";
        }

        private void btnXPlaneWxFileClr_Click(object sender, RoutedEventArgs e)
        {
            lblXPWxFile.Content = "";
            AppSettings.XPWxFile = "";
        }

        /// <summary>
        /// Same flow as the X-Plane folder picker, for the ASN source: the dialog starts at
        /// AppSettings.ASNWxFolder, and on OK the label and DataMgr.WxMgr.ASNWeatherFolder are
        /// updated.
        /// </summary>
        private void btnASNWx_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (!String.IsNullOrEmpty(AppSettings.ASNWxFolder))
            {
                dialog.SelectedPath = AppSettings.ASNWxFolder;
            }
            
            dialog.ShowNewFolderButton = true;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                lblASNWxFolder.Content = dialog.SelectedPath;
                DataMgr.WxMgr.ASNWeatherFolder = dialog.SelectedPath;
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Same flow for the REX source: the dialog starts at AppSettings.REXWxFolder, and on OK
        /// the label and WxMgr.REXWeatherFolder are updated.
        /// </summary>
        private void btnREXWx_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (!String.IsNullOrEmpty(AppSettings.REXWxFolder))
            {
                dialog.SelectedPath = AppSettings.REXWxFolder;
            }
            
            dialog.ShowNewFolderButton = true;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                lblREXWxFolder.Content = dialog.SelectedPath;
                DataMgr.WxMgr.REXWeatherFolder = dialog.SelectedPath;
            }
            dialog.Dispose();
        }


        /// <summary>
        /// Same flow for the FSG source, except that the chosen path is written to
        /// WxMgr.FSGRWFolder.
        /// </summary>
        private void btnFSGWx_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (!String.IsNullOrEmpty(AppSettings.FSGWxFolder))
            {
                dialog.SelectedPath = AppSettings.FSGWxFolder;
            }
            
            dialog.ShowNewFolderButton = true;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                lblFSGWxFolder.Content = dialog.SelectedPath;
                DataMgr.WxMgr.FSGRWFolder  = dialog.SelectedPath;
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Same flow for the OPUS source: the dialog starts at AppSettings.OPUSWxFolder, and on OK
        /// WxMgr.OPUSWeatherFolder is updated.
        /// </summary>
        private void btnOPUSWx_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (!String.IsNullOrEmpty(AppSettings.OPUSWxFolder))
            {
                dialog.SelectedPath = AppSettings.OPUSWxFolder;
            }
            
            dialog.ShowNewFolderButton = true;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                lblOPUSWxFolder.Content = dialog.SelectedPath;
                DataMgr.WxMgr.OPUSWeatherFolder = dialog.SelectedPath;
            }
            dialog.Dispose();
        }



        /// <summary>
        /// Each clear button empties only its own label and WxMgr folder; the other weather sources
        /// keep their paths.
        /// </summary>
        private void btnASNlaneWxClr_Click(object sender, RoutedEventArgs e)
        {
            lblASNWxFolder.Content = "";
            DataMgr.WxMgr.ASNWeatherFolder = "";
        }

        private void btnREXlaneWxClr_Click(object sender, RoutedEventArgs e)
        {
            lblREXWxFolder.Content = "";
            DataMgr.WxMgr.REXWeatherFolder = "";
        }

        private void btnFSGlaneWxClr_Click(object sender, RoutedEventArgs e)
        {
            lblFSGWxFolder.Content = "";
            DataMgr.WxMgr.FSGRWFolder = "";
        }
        private void btnOPUSlaneWxClr_Click(object sender, RoutedEventArgs e)
        {
            lblOPUSWxFolder.Content = "";
            DataMgr.WxMgr.OPUSWeatherFolder = "";
        }

        /// <summary>
        /// Asks AppSettings to rebuild its list of sound input devices and then its list of output
        /// devices, so that devices added or removed since the lists were built can be picked up.
        /// </summary>
        private void btnReloadSoundDevices_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.RefreshSoundInputDevices();
            AppSettings.RefreshSoundOutputDevices();
        }


        /// <summary>
        /// The two display check boxes only drive the matching main window toggles; whatever a
        /// toggle does when it changes is handled from there.
        /// </summary>
        private void chkDisplayPilotSpeech_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.btnDisplayPilotSpeech.IsChecked = true;
        }

        private void chkDisplayPilotSpeech_Unchecked(object sender, RoutedEventArgs e)
        {
            mainWindow.btnDisplayPilotSpeech.IsChecked = false;
        }

        private void chkDisplayCopilotResponses_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.btnDisplayPilotResponses.IsChecked = true;
        }

        private void chkDisplayCopilotResponses_Unchecked(object sender, RoutedEventArgs e)
        {
            mainWindow.btnDisplayPilotResponses.IsChecked = false;
        }

        /// <summary>
        /// Ticking this box also ticks chkCopilotChangesFreq, and that box's Checked handler turns
        /// on the main window's tune-radio toggle. As a result, responding to the radio always
        /// brings frequency changes with it.
        /// </summary>
        private void chkCopilotRespondsToRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (chkCopilotRespondsToRadio.IsChecked.Value)
            {
                chkCopilotChangesFreq.IsChecked = true;
                mainWindow.btnCoPilotRespondsToATC.IsChecked = true;
            }
        }

        /// <summary>
        /// This is the reverse link. Unticking frequency changes unticks responds-to-radio, whose
        /// Unchecked handler turns off the main window's ATC toggle, and then the tune-radio toggle
        /// is turned off here. Example: with both boxes ticked, clearing frequency leaves both
        /// boxes unticked and both main window toggles off.
        /// </summary>
        private void chkCopilotChangesFreq_Unchecked(object sender, RoutedEventArgs e)
        {
            chkCopilotRespondsToRadio.IsChecked = false;
            mainWindow.btnCoPilotTuneRadio.IsChecked = false;
        }

        // The main window's copilot toggles follow these boxes (joined from the other version of this panel).
        private void chkCopilotRespondsToRadio_Unchecked(object sender, RoutedEventArgs e)
        {
            mainWindow.btnCoPilotRespondsToATC.IsChecked = false;
        }

        /// <summary>
        /// Frequency and transponder boxes copy their state one to one onto the matching main
        /// window toggles.
        /// </summary>
        private void chkCopilotChangesFreq_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.btnCoPilotTuneRadio.IsChecked = true;
        }

        private void chkCopilotChangesXPDR_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.btnCoPilotTuneXPDR.IsChecked = true;
        }

        private void chkCopilotChangesXPDR_Unchecked(object sender, RoutedEventArgs e)
        {
            mainWindow.btnCoPilotTuneXPDR.IsChecked = false;
        }

        private void btnCloseSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Shared handler for buttons that put a folder into a TextBox beside them. After OK, it
        /// scans the visual children of the button's parent and writes the path into the first one
        /// whose type is exactly TextBox; a subclass would not match the GetType test. If no such
        /// child exists, the chosen path is dropped.
        /// </summary>
        private void SetFolder_Clicked(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = true;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Button btn = (Button)sender;
                TextBox txt = null;
                for (int i = 0; i < (VisualTreeHelper.GetChildrenCount(btn.Parent)); i++)
                {
                    if (VisualTreeHelper.GetChild(btn.Parent, i).GetType() == typeof(TextBox))
                    {
                        txt = (TextBox)VisualTreeHelper.GetChild(btn.Parent, i);
                        break;
                    }
                }
                if (txt != null) { txt.Text = dialog.SelectedPath; }
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Set from the data maintenance window after it closes, so it reflects only the most
        /// recent run of that window.
        /// </summary>
        public bool AiracCycleUpdated { get; set; }

        /// <summary>
        /// Opens the data maintenance window level with the main window's top, 750 units in from
        /// its right edge, and 30 units taller than this panel. For example, a main window with
        /// Left 200 and Width 1400 gives Left 850. The user aircraft's nearest airport is
        /// preselected when there is one. ShowDialog blocks until the window closes, so the AIRAC
        /// flag is read only after it closes.
        /// </summary>
        private void btnDataMnt_Click(object sender, RoutedEventArgs e)
        {
            dataMnt = new DataMntPanel();
            dataMnt.Top = mainWindow.Top;
            dataMnt.Left = mainWindow.Left + mainWindow.Width - 750;
            dataMnt.Height = this.Height + 30;
            if (DataMgr.userAcft.NearestAirport != null)
            {
                dataMnt.dataMntVM.airport = DataMgr.userAcft.NearestAirport;
            }
            dataMnt.ShowDialog();
            AiracCycleUpdated = dataMnt.dataMntVM.AiracCycleUpdated;
        }

        /// <summary>
        /// A new trainer is created when none exists or the previous one is no longer loaded, as
        /// after it has been closed; otherwise the open window is shown again. Failures while
        /// creating or showing the window are caught and logged rather than thrown out of the
        /// handler.
        /// </summary>
        private void btnSpeech_Click(object sender, RoutedEventArgs e)
        {
            if (speechTrainer == null || !speechTrainer.IsLoaded)
            {
                try { speechTrainer = new frmSpeechTrainer(); }
                catch { Log.Error("SpeechTrainer Create failed: " + e.ToString()); }
            }

            try { speechTrainer.Show(); }
            catch { Log.Error("SpeechTrainer Show failed: " + e.ToString()); }
        }

        /// <summary>
        /// Every click opens another AI tracker window; earlier windows stay open, and only the
        /// field moves to the newest one.
        /// </summary>
        private void btnAITracker_Click(object sender, RoutedEventArgs e)
        {
            aiTracker = new frmAITracker();

            aiTracker.Show();
        }
        #endregion

        /// <summary>
        /// The show box swaps which of the two key controls is visible. Both controls always hold
        /// the same text, so switching shows the same key either masked or in plain text.
        /// </summary>
        private void chkShowAccessKey_Checked(object sender, RoutedEventArgs e)
        {
            txtAccessKey.Visibility = Visibility.Visible;
            pwbAccessKey.Visibility = Visibility.Hidden;
        }

        private void chkShowAccessKey_Unchecked(object sender, RoutedEventArgs e)
        {
            txtAccessKey.Visibility = Visibility.Hidden;
            pwbAccessKey.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The PasswordBox and the TextBox mirror each other: a change in either copies the value
        /// to the other and to AppSettings. The inequality test ends the loop, because the copy
        /// raises the other control's change event, which then finds both values equal and does
        /// nothing. Example: typing a into the password box sets the text box to a; its TextChanged
        /// then sees equal values and stops, so AppSettings is written once.
        /// </summary>
        private void pwbAccessKey_PasswordChanged(object sender, RoutedEventArgs e)
        {

            if (pwbAccessKey.Password != txtAccessKey.Text)
            {
                txtAccessKey.Text = pwbAccessKey.Password;
                AppSettings.AWSAccessKey = pwbAccessKey.Password;
            }
        }

        /// <summary>
        /// Mirror of the password handler, for edits made in the visible text box.
        /// </summary>
        private void txtAccessKey_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (pwbAccessKey.Password != txtAccessKey.Text)
            {
                pwbAccessKey.Password = txtAccessKey.Text;
                AppSettings.AWSAccessKey = txtAccessKey.Text;
            }
        }

        private void chkShowSecretKey_Checked(object sender, RoutedEventArgs e)
        {
            txtSecretKey.Visibility = Visibility.Visible;
            pwbSecretKey.Visibility = Visibility.Hidden;
        }

        private void chkShowSecretKey_Unchecked(object sender, RoutedEventArgs e)
        {
            txtSecretKey.Visibility = Visibility.Hidden;
            pwbSecretKey.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The same two-way mirror as for the access key, applied to the secret key pair.
        /// </summary>
        private void pwbSecretKey_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (pwbSecretKey.Password != txtSecretKey.Text)
            {
                txtSecretKey.Text = pwbSecretKey.Password;
                AppSettings.AWSSecretKey = pwbSecretKey.Password;
            }
        }

        private void txtSecretKey_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (pwbSecretKey.Password != txtSecretKey.Text)
            {
                pwbSecretKey.Password = txtSecretKey.Text;
                AppSettings.AWSSecretKey = txtSecretKey.Text;
            }
        }

        /// <summary>
        /// The dialog starts at the stored chatter folder. After OK, the new folder is stored, the
        /// region list is rebuilt from it and the combo box is bound to the new list; no region is
        /// reselected here.
        /// </summary>
        private void btnSetATCChatterFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // Assigned without an empty check, so an empty stored folder gives the dialog an empty
            // starting path.
            dialog.SelectedPath = AppSettings.ChatterFolderName;

            dialog.ShowNewFolderButton = true;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                lblChatterFolder.Content = dialog.SelectedPath;
                AppSettings.ChatterFolderName = dialog.SelectedPath;
                // The regions are populated before ItemsSource is reassigned, so the combo lists
                // the regions from the new folder rather than the old one.
                AppSettings.PopulateChatterRegions();
                comboDefaultChatterRegion.ItemsSource = AppSettings.DefaultChatterRegionSource;
            }
            dialog.Dispose();
        }

        private void btnClearATCChatterFolder_Click(object sender, RoutedEventArgs e)
        {
            lblChatterFolder.Content = "";
            AppSettings.ChatterFolderName = "";
        }

        /// <summary>
        /// The test buttons play each tone through SoundMgr, so it can be heard without the event
        /// that normally triggers it.
        /// </summary>
        private void btnTestRadioSwapTone_Click(object sender, RoutedEventArgs e)
        {
            SoundMgr.PlayRadioSwapTone();
        }

        private void btnSpeechRecognizedTone_Click(object sender, RoutedEventArgs e)
        {
            SoundMgr.PlaySpeechRecognizedTone();
        }

        private void btnPTTPressedTone_Click(object sender, RoutedEventArgs e)
        {
            SoundMgr.PlayPTTPressedTone();
        }

        private void btnConversationTextFilePathClear_Click(object sender, RoutedEventArgs e)
        {
            lblConversationTextFilePath.Content = "";
            AppSettings.ConversationTextFileName = "";
        }

        /// <summary>
        /// Picks the path for the conversation text log.
        /// </summary>
        private void btnConversationTextFilePath_Click(object sender, RoutedEventArgs e)
        {
            // Configure save file dialog box
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            // CheckPathExists makes the dialog refuse a typed path whose folder does not exist.
            // The stored file is preselected only when it already exists on disk, so a log path
            // that has not been created yet opens the dialog without a name.
            dialog.CheckPathExists = true;
            if (!string.IsNullOrEmpty(AppSettings.ConversationTextFileName) && System.IO.File.Exists(AppSettings.ConversationTextFileName))
            {
                dialog.FileName = AppSettings.ConversationTextFileName;
            }

            // Cancel keeps the current path; OK stores the chosen name, which does not have to
            // exist yet.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                lblConversationTextFilePath.Content = dialog.FileName;
                AppSettings.ConversationTextFileName = dialog.FileName;
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Runs when the panel enters the visual tree. Each Load* helper fills one binding's
        /// joystick or hot-key labels from AppSettings; after that the check boxes, path labels and
        /// chatter regions are set. The region list is populated and assigned as ItemsSource before
        /// SelectedItem is set, because a selection needs the list in place. A stored region that
        /// is missing from the list leaves nothing selected.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadPTTJoystickSettings();
            LoadPTTHotKeySettings();
            LoadSIMConnectJoystickSettings();
            LoadSIMConnectHotKeySettings();
            LoadIdentJoystickSettings();
            LoadIdentHotKeySettings();
            LoadXPDRModeHotKeySettings();
            LoadXPDRModeJoystickSettings();
            LoadPlayChatterHotKeySettings();
            LoadPlayChatterJoystickSettings();
            LoadMinimizeHotKeySettings();
            LoadMinimizeJoystickSettings();
            LoadCopilotSpeakHotKeySettings();
            LoadCopilotSpeakJoystickSettings();
            // The copilot boxes show the stored choices (their handlers keep the main window's toggles, which save them).
            chkCopilotChangesFreq.IsChecked = AppSettings.CopilotChangesFreq;
            // If the stored responds-to-radio value is true and the box goes from unticked to
            // ticked, its Checked handler also ticks the frequency box. A stored false/true pair
            // therefore loads with both boxes ticked.
            chkCopilotRespondsToRadio.IsChecked = AppSettings.CopilotRespondsToRadio;
            chkCopilotChangesXPDR.IsChecked = AppSettings.CopilotChangesXPDR;
            chkDisplayPilotResponses.IsChecked = AppSettings.DisplayPilotResponses;
            lblChatterFolder.Content = AppSettings.ChatterFolderName;
            lblConversationTextFilePath.Content = AppSettings.ConversationTextFileName;
            lblXPWxFolder.Content = AppSettings.XPWxFolder;
            lblXPWxFile.Content = AppSettings.XPWxFile;
            lblASNWxFolder.Content = AppSettings.ASNWxFolder;
            lblREXWxFolder.Content = AppSettings.REXWxFolder;
            lblFSGWxFolder.Content = AppSettings.FSGWxFolder;
            lblOPUSWxFolder.Content = AppSettings.OPUSWxFolder;
            AppSettings.PopulateChatterRegions();
            comboDefaultChatterRegion.ItemsSource = AppSettings.DefaultChatterRegionSource;
            comboDefaultChatterRegion.SelectedItem = AppSettings.DefaultChatterRegion;
        }

        /// <summary>
        /// Does nothing until IsLoaded is true, so a tick applied while the panel is still being
        /// built does not write labels before the Load* helpers run. Each label is rebuilt from the
        /// stored device name. When AppSettings.ShowJoystickGUID is set and a GUID string exists,
        /// the GUID is appended in braces after two spaces: name Yoke with GUID text 1234 shows
        /// Yoke  {1234}.
        /// </summary>
        private void chkShowJoystickGUID_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded)
            {
                lblCopilotSpeakJoystickDeviceName.Content = AppSettings.CopilotSpeakJoyName;
                if (AppSettings.ShowJoystickGUID && !String.IsNullOrEmpty(AppSettings.CopilotSpeakJoyGUIDStr))
                {
                    lblCopilotSpeakJoystickDeviceName.Content += "  {" + AppSettings.CopilotSpeakJoyGUIDStr + "}";
                }
                lblIdentJoystickDeviceName.Content = AppSettings.IdentJoyName;
                if (AppSettings.ShowJoystickGUID && !String.IsNullOrEmpty(AppSettings.IdentJoyGUIDStr))
                {
                    lblIdentJoystickDeviceName.Content += "  {" + AppSettings.IdentJoyGUIDStr + "}";
                }
                lblPlayChatterJoystickDeviceName.Content = AppSettings.PlayChatterJoyName;
                if (AppSettings.ShowJoystickGUID && !String.IsNullOrEmpty(AppSettings.PlayChatterJoyGUIDStr))
                {
                    lblPlayChatterJoystickDeviceName.Content += "  {" + AppSettings.PlayChatterJoyGUIDStr + "}";
                }
                lblPTTJoystickDeviceName.Content = AppSettings.PTTJoyName;
                if (AppSettings.ShowJoystickGUID && !String.IsNullOrEmpty(AppSettings.PTTJoyGUIDStr))
                {
                    lblPTTJoystickDeviceName.Content += "  {" + AppSettings.PTTJoyGUIDStr + "}";
                }
                lblXPDRModeJoystickDeviceName.Content = AppSettings.XPDRModeJoyName;
                if (AppSettings.ShowJoystickGUID && !String.IsNullOrEmpty(AppSettings.XPDRModeJoyGUIDStr))
                {
                    lblXPDRModeJoystickDeviceName.Content += "  {" + AppSettings.XPDRModeJoyGUIDStr + "}";
                }
            }
        }

        /// <summary>
        /// Resets the same labels to the bare stored device names, dropping any GUID suffix.
        /// </summary>
        private void chkShowJoystickGUID_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded)
            {
                lblCopilotSpeakJoystickDeviceName.Content = AppSettings.CopilotSpeakJoyName;
                lblIdentJoystickDeviceName.Content = AppSettings.IdentJoyName;
                lblPlayChatterJoystickDeviceName.Content = AppSettings.PlayChatterJoyName;
                lblPTTJoystickDeviceName.Content = AppSettings.PTTJoyName;
                lblXPDRModeJoystickDeviceName.Content = AppSettings.XPDRModeJoyName;
            }
        }

        /// <summary>
        /// Shows the stored PTT joystick binding. When a device name is stored, the name label
        /// shows it with the optional GUID suffix; when none is stored, it reads Not Set. Whichever
        /// branch runs, the last line leaves the number label showing PTTBtnNum as text, where -1
        /// stands for no button.
        /// </summary>
        private void LoadPTTJoystickSettings()
        {
            Log.Info("Settings Panel LoadPTTJoystickSettings.  PTT Joystick Name: " + AppSettings.PTTJoyName);
            if (!String.IsNullOrEmpty(AppSettings.PTTJoyName))
            {
                lblPTTBtnNumber.Content = AppSettings.PTTBtnNum;
                lblPTTJoystickDeviceName.Content = AppSettings.PTTJoyName;
                if (AppSettings.ShowJoystickGUID && !String.IsNullOrEmpty(AppSettings.PTTJoyGUIDStr))
                {
                    lblPTTJoystickDeviceName.Content += "  {" + AppSettings.PTTJoyGUIDStr + "}";
                }
            }
            else
            {
                lblPTTBtnNumber.Content = "-1";
                lblPTTJoystickDeviceName.Content = "Not Set";
            }
            lblPTTBtnNumber.Content = AppSettings.PTTBtnNum.ToString();
        }

        /// <summary>
        /// Opens the joystick picker with the stored button number and device GUID already set, and
        /// calls Load after both are set and before the modal ShowDialog. DialogResult is a
        /// nullable bool; GetValueOrDefault treats a window closed without a result the same as
        /// Cancel, and then every setting stays as it was.
        /// </summary>
        private void btnPTTBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit btnJoySet = new JoystickEdit();
            // Places the picker 100 units below the main window's top and 750 units in from its
            // right edge: Top 50, Left 200 and Width 1400 give Top 150 and Left 850.
            btnJoySet.Top = mainWindow.Top + 100;
            btnJoySet.Left = mainWindow.Left + mainWindow.Width - 750;
            btnJoySet.JoyBtnNum = AppSettings.PTTBtnNum;
            btnJoySet.JoyInstanceGUID = AppSettings.PTTJoyGUID;
            btnJoySet.Load();
            btnJoySet.ShowDialog();

            if (btnJoySet.DialogResult.GetValueOrDefault())
            {
                AppSettings.PTTJoyName = btnJoySet.JoyInstanceName;
                AppSettings.PTTBtnNum = btnJoySet.JoyBtnNum;
                AppSettings.PTTJoyGUID = btnJoySet.JoyInstanceGUID;

                // Labels are refreshed from AppSettings right after the new values are stored, so
                // they show exactly what was saved.
                LoadPTTJoystickSettings();

                // A binding counts as usable only with a device name and a button number of 0 or
                // more. For example, name Yoke with button -1 unticks the Enabled box and shows no
                // success message.
                if (!String.IsNullOrEmpty(AppSettings.PTTJoyName) && AppSettings.PTTBtnNum > -1)
                {
                    chkPTTBtnEnabled.IsChecked = true;

                    MessageBox.Show(mainWindow, "PTT Button Set Success");
                }
                else
                {
                    chkPTTBtnEnabled.IsChecked = false;
                }
                // After the Enabled box, so the joystick manager reads the new flag.
                SIMMgr.JoyStickMgr.InitPTTBtn();
            }
        }

        /// <summary>
        /// Builds the hot-key text from the stored modifier and key strings: modifiers Control with
        /// key F5 gives Control F5, and modifiers None gives just F5. An empty key, or the text
        /// None (what Key.None.ToString() returns and what the clear button stores), shows Not Set.
        /// </summary>
        private void LoadPTTHotKeySettings()
        {
            if (!String.IsNullOrEmpty(AppSettings.PTTKeyCode) && AppSettings.PTTKeyCode != System.Windows.Input.Key.None.ToString())
            {
                lblPTTHotKey.Content = (AppSettings.PTTKeyMods == ModifierKeys.None.ToString() ? "" : AppSettings.PTTKeyMods + " ") + AppSettings.PTTKeyCode;
            }
            else
            {
                lblPTTHotKey.Content = "Not Set";
            }
        }

        /// <summary>
        /// Clears the PTT joystick binding: the labels show -1 and Not Set, the Enabled box is
        /// unticked, and AppSettings gets button -1, an empty name, Guid.Empty and a false enabled
        /// flag.
        /// </summary>
        private void btnPTTBtnClear_Click(object sender, RoutedEventArgs e)
        {
            lblPTTBtnNumber.Content = "-1";
            lblPTTJoystickDeviceName.Content = "Not Set";
            chkPTTBtnEnabled.IsChecked =false ;

            AppSettings.PTTBtnNum = -1;
            AppSettings.PTTJoyName = "";
            AppSettings.PTTJoyGUID = Guid.Empty;
            AppSettings.PTTJoystickBtnEnabled = false;
        }

        /// <summary>
        /// The hot-key dialog is given the stored key only when one exists; otherwise it opens with
        /// its own defaults. On OK, the modifiers and key are stored, the Enabled box follows
        /// whether a key came back, and the label is rebuilt. InitPTTKey runs last, after the
        /// settings and the box have been updated.
        /// </summary>
        private void btnPTTHotKeyEditSet_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit edtKey = new HotKeyEdit();
            edtKey.Top = mainWindow.Top + 100;
            edtKey.Left = mainWindow.Left + mainWindow.Width - 750;
            if (!string.IsNullOrEmpty(AppSettings.PTTKeyCode))
            {
                edtKey.KeyCode = AppSettings.PTTKeyCode;
                edtKey.KeyModifiers = AppSettings.PTTKeyMods;
            }
            edtKey.ShowDialog();

            if (edtKey.DialogResult.GetValueOrDefault())
            {
                AppSettings.PTTKeyMods = edtKey.KeyModifiers;
                AppSettings.PTTKeyCode = edtKey.KeyCode;
                if (String.IsNullOrEmpty(edtKey.KeyCode)) { chkPTTHotKeyEnabled.IsChecked = false; }
                else { chkPTTHotKeyEnabled.IsChecked = true; }
                LoadPTTHotKeySettings();
                SIMMgr.HotKeyMgr.InitPTTKey();
            }
        }

        /// <summary>
        /// Stores the text None for both key and modifiers rather than empty strings;
        /// LoadPTTHotKeySettings reads that as Not Set as well.
        /// </summary>
        private void btnPTTHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            lblPTTHotKey.Content = "Not Set";
            AppSettings.PTTHotKeyEnabled = false;
            AppSettings.PTTKeyCode = System.Windows.Input.Key.None.ToString();
            AppSettings.PTTKeyMods = ModifierKeys.None.ToString();
            chkPTTHotKeyEnabled.IsChecked = false;
        }

        /// <summary>
        /// Same display logic as the PTT loader, for the SIMConnect binding; here too the number
        /// label ends up showing SIMConnectBtnNum as text.
        /// </summary>
        private void LoadSIMConnectJoystickSettings()
        {
            Log.Info("Settings Panel LoadSIMConnectJoystickSettings.  SIMConnect Joystick Name: " + AppSettings.SIMConnectJoyName);
            if (!String.IsNullOrEmpty(AppSettings.SIMConnectJoyName))
            {
                lblSIMConnectBtnNumber.Content = AppSettings.SIMConnectBtnNum;
                lblSIMConnectJoystickDeviceName.Content = AppSettings.SIMConnectJoyName;
                if (AppSettings.ShowJoystickGUID && !String.IsNullOrEmpty(AppSettings.SIMConnectJoyGUIDStr))
                {
                    lblSIMConnectJoystickDeviceName.Content += "  {" + AppSettings.SIMConnectJoyGUIDStr + "}";
                }
            }
            else
            {
                lblSIMConnectBtnNumber.Content = "-1";
                lblSIMConnectJoystickDeviceName.Content = "Not Set";
            }
            lblSIMConnectBtnNumber.Content = AppSettings.SIMConnectBtnNum.ToString();
        }

        /// <summary>
        /// Same flow as the PTT picker: the result is stored in the SIMConnect settings, and that
        /// button is re-initialised through the joystick manager.
        /// </summary>
        private void btnSIMConnectBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit btnJoySet = new JoystickEdit();
            btnJoySet.Top = mainWindow.Top + 100;
            btnJoySet.Left = mainWindow.Left + mainWindow.Width - 750;
            btnJoySet.JoyBtnNum = AppSettings.SIMConnectBtnNum;
            btnJoySet.JoyInstanceGUID = AppSettings.SIMConnectJoyGUID;
            btnJoySet.Load();
            btnJoySet.ShowDialog();

            if (btnJoySet.DialogResult.GetValueOrDefault())
            {
                AppSettings.SIMConnectJoyName = btnJoySet.JoyInstanceName;
                AppSettings.SIMConnectBtnNum = btnJoySet.JoyBtnNum;
                AppSettings.SIMConnectJoyGUID = btnJoySet.JoyInstanceGUID;

                LoadSIMConnectJoystickSettings();

                if (!String.IsNullOrEmpty(AppSettings.SIMConnectJoyName) && AppSettings.SIMConnectBtnNum > -1)
                {
                    chkSIMConnectBtnEnabled.IsChecked = true;

                    MessageBox.Show(mainWindow, "SIMConnect Button Set Success");
                }
                else
                {
                    chkSIMConnectBtnEnabled.IsChecked = false;
                }
                // After the Enabled box, so the joystick manager reads the new flag.
                SIMMgr.JoyStickMgr.InitSIMConnectBtn();
            }
        }

        /// <summary>
        /// Same text rules as the PTT hot-key label, built from the SIMConnect modifier and key
        /// strings.
        /// </summary>
        private void LoadSIMConnectHotKeySettings()
        {
            if (!String.IsNullOrEmpty(AppSettings.SIMConnectKeyCode) && AppSettings.SIMConnectKeyCode != System.Windows.Input.Key.None.ToString())
            {
                lblSIMConnectHotKey.Content = (AppSettings.SIMConnectKeyMods == ModifierKeys.None.ToString()
                    ? "" : AppSettings.SIMConnectKeyMods + " ") + AppSettings.SIMConnectKeyCode;
            }
            else
            {
                lblSIMConnectHotKey.Content = "Not Set";
            }
        }

        /// <summary>
        /// Resets the SIMConnect joystick binding to button -1, an empty name and Guid.Empty, and
        /// turns its enabled flag and box off.
        /// </summary>
        private void btnSIMConnectBtnClear_Click(object sender, RoutedEventArgs e)
        {
            lblSIMConnectBtnNumber.Content = "-1";
            lblSIMConnectJoystickDeviceName.Content = "Not Set";
            chkSIMConnectBtnEnabled.IsChecked = false;

            AppSettings.SIMConnectBtnNum = -1;
            AppSettings.SIMConnectJoyName = "";
            AppSettings.SIMConnectJoyGUID = Guid.Empty;
            AppSettings.SIMConnectJoystickBtnEnabled = false;
        }

        /// <summary>
        /// Same flow as the PTT hot-key editor, ending with HotKeyMgr.InitSIMConnectKey.
        /// </summary>
        private void btnSIMConnectHotKeyEditSet_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit edtKey = new HotKeyEdit();
            edtKey.Top = mainWindow.Top + 100;
            edtKey.Left = mainWindow.Left + mainWindow.Width - 750;
            if (!string.IsNullOrEmpty(AppSettings.SIMConnectKeyCode))
            {
                edtKey.KeyCode = AppSettings.SIMConnectKeyCode;
                edtKey.KeyModifiers = AppSettings.SIMConnectKeyMods;
            }
            edtKey.ShowDialog();

            if (edtKey.DialogResult.GetValueOrDefault())
            {
                AppSettings.SIMConnectKeyMods = edtKey.KeyModifiers;
                AppSettings.SIMConnectKeyCode = edtKey.KeyCode;
                if (string.IsNullOrEmpty(edtKey.KeyCode)) { chkSIMConnectHotKeyEnabled.IsChecked = false; }
                else { chkSIMConnectHotKeyEnabled.IsChecked = true; }
                LoadSIMConnectHotKeySettings();
                SIMMgr.HotKeyMgr.InitSIMConnectKey();
            }
        }

        /// <summary>
        /// Like the PTT clear, stores None for key and modifiers without asking the hot-key manager
        /// first.
        /// </summary>
        private void btnSIMConnectHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            lblSIMConnectHotKey.Content = "Not Set";
            AppSettings.SIMConnectHotKeyEnabled = false;
            AppSettings.SIMConnectKeyCode = System.Windows.Input.Key.None.ToString();
            AppSettings.SIMConnectKeyMods = ModifierKeys.None.ToString();
            chkSIMConnectHotKeyEnabled.IsChecked = false;
        }

        /// <summary>
        /// Same display logic as the PTT loader, for the Ident binding.
        /// </summary>
        private void LoadIdentJoystickSettings()
        {
            if (!String.IsNullOrEmpty(AppSettings.IdentJoyName))
            {
                lblIdentBtnNumber.Content = AppSettings.IdentBtnNum;
                lblIdentJoystickDeviceName.Content = AppSettings.IdentJoyName;
                if (AppSettings.ShowJoystickGUID && !String.IsNullOrEmpty(AppSettings.IdentJoyGUIDStr))
                {
                    lblIdentJoystickDeviceName.Content += "  {" + AppSettings.IdentJoyGUIDStr + "}";
                }
            }
            else
            {
                lblIdentBtnNumber.Content = "-1";
                lblIdentJoystickDeviceName.Content = "Not Set";
            }
            lblIdentBtnNumber.Content = AppSettings.IdentBtnNum.ToString();
        }

        /// <summary>
        /// Unlike the PTT flow, the Enabled box is set before the labels are refreshed. The
        /// usable-binding test runs a second time after InitIdentBtn to decide whether to show the
        /// success message. With an empty name or button -1, the box ends unticked and no message
        /// appears.
        /// </summary>
        private void btnIdentBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit btnJoySet = new JoystickEdit();
            btnJoySet.Top = mainWindow.Top + 100;
            btnJoySet.Left = mainWindow.Left + mainWindow.Width - 750;
            btnJoySet.JoyBtnNum = AppSettings.IdentBtnNum;
            btnJoySet.JoyInstanceGUID = AppSettings.IdentJoyGUID;
            btnJoySet.Load();
            btnJoySet.ShowDialog();

            if (btnJoySet.DialogResult.GetValueOrDefault())
            {
                AppSettings.IdentJoyName = btnJoySet.JoyInstanceName;
                AppSettings.IdentJoyGUID = btnJoySet.JoyInstanceGUID;
                AppSettings.IdentBtnNum = btnJoySet.JoyBtnNum;

                if (!String.IsNullOrEmpty(AppSettings.IdentJoyName) && AppSettings.IdentBtnNum > -1)
                {
                    chkIdentBtnEnabled.IsChecked = true;
                }
                else
                {
                    chkIdentBtnEnabled.IsChecked = false;
                }
                LoadIdentJoystickSettings();
                SIMMgr.JoyStickMgr.InitIdentBtn();

                if (!String.IsNullOrEmpty(AppSettings.IdentJoyName) && AppSettings.IdentBtnNum > -1)
                {
                    MessageBox.Show(mainWindow, "Ident Button Set Success");
                }
                else
                {
                    chkIdentBtnEnabled.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Same text rules as the PTT hot-key label, built from the Ident modifier and key strings.
        /// </summary>
        private void LoadIdentHotKeySettings()
        {
            if (!String.IsNullOrEmpty(AppSettings.IdentKeyCode) && AppSettings.IdentKeyCode != System.Windows.Input.Key.None.ToString())
            {
                lblIdentHotKey.Content = (AppSettings.IdentKeyMods == ModifierKeys.None.ToString()
                    ? "" : AppSettings.IdentKeyMods + " ") + AppSettings.IdentKeyCode;
            }
            else
            {
                lblIdentHotKey.Content = "Not Set";
            }
        }

        /// <summary>
        /// Resets the Ident joystick binding to button -1, an empty name and Guid.Empty, and turns
        /// its enabled flag and box off.
        /// </summary>
        private void btnIdentBtnClear_Click(object sender, RoutedEventArgs e)
        {
            lblIdentBtnNumber.Content = "-1";
            lblIdentJoystickDeviceName.Content = "Not Set";
            chkIdentBtnEnabled.IsChecked = false;
            AppSettings.IdentBtnNum = -1;
            AppSettings.IdentJoyName = "";
            AppSettings.IdentJoyGUID = Guid.Empty;
            AppSettings.IdentJoystickBtnEnabled = false;
        }

        /// <summary>
        /// Same flow as the PTT hot-key editor, ending with HotKeyMgr.InitIdentKey.
        /// </summary>
        private void btnIdentHotKeyEditSet_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit edtKey = new HotKeyEdit();
            edtKey.Top = mainWindow.Top + 100;
            edtKey.Left = mainWindow.Left + mainWindow.Width - 750;
            if (!string.IsNullOrEmpty(AppSettings.IdentKeyCode))
            {
                edtKey.KeyCode = AppSettings.IdentKeyCode;
                edtKey.KeyModifiers = AppSettings.IdentKeyMods;
            }
            edtKey.ShowDialog();

            if (edtKey.DialogResult.GetValueOrDefault())
            {
                AppSettings.IdentKeyMods = edtKey.KeyModifiers;
                AppSettings.IdentKeyCode = edtKey.KeyCode;
                if (string.IsNullOrEmpty(edtKey.KeyCode)) { chkIdentHotKeyEnabled.IsChecked = false; }
                else { chkIdentHotKeyEnabled.IsChecked = true; }
                LoadIdentHotKeySettings();
                SIMMgr.HotKeyMgr.InitIdentKey();
            }
        }

        /// <summary>
        /// Stores None for key and modifiers without a deactivation call, as the PTT and SIMConnect
        /// clears do.
        /// </summary>
        private void btnIdentHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            lblIdentHotKey.Content = "Not Set";
            AppSettings.IdentHotKeyEnabled = false;
            AppSettings.IdentKeyCode = System.Windows.Input.Key.None.ToString();
            AppSettings.IdentKeyMods = ModifierKeys.None.ToString();
            chkIdentHotKeyEnabled.IsChecked = false;
        }


        /// <summary>
        /// Same ordering as the Ident picker: the Enabled box is set first, then the labels are
        /// refreshed, InitXPDRModeBtn runs, and the usable-binding test is repeated to decide on
        /// the success message.
        /// </summary>
        private void btnXPDRModeBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit btnJoySet = new JoystickEdit();
            btnJoySet.Top = mainWindow.Top + 100;
            btnJoySet.Left = mainWindow.Left + mainWindow.Width - 750;
            btnJoySet.JoyBtnNum = AppSettings.XPDRModeBtnNum;
            btnJoySet.JoyInstanceGUID = AppSettings.XPDRModeJoyGUID;
            btnJoySet.Load();
            btnJoySet.ShowDialog();

            if (btnJoySet.DialogResult.GetValueOrDefault())
            {
                AppSettings.XPDRModeJoyName = btnJoySet.JoyInstanceName;
                AppSettings.XPDRModeJoyGUID = btnJoySet.JoyInstanceGUID;
                AppSettings.XPDRModeBtnNum = btnJoySet.JoyBtnNum;

                if (!String.IsNullOrEmpty(AppSettings.XPDRModeJoyName) && AppSettings.XPDRModeBtnNum > -1)
                {
                    chkXPDRModeBtnEnabled.IsChecked = true;
                }
                else
                {
                    chkXPDRModeBtnEnabled.IsChecked = false;
                }
                LoadXPDRModeJoystickSettings();
                SIMMgr.JoyStickMgr.InitXPDRModeBtn();

                if (!String.IsNullOrEmpty(AppSettings.XPDRModeJoyName) && AppSettings.XPDRModeBtnNum > -1)
                {
                    MessageBox.Show(mainWindow, "XPDRMode Button Set Success");
                }
                else
                {
                    chkXPDRModeBtnEnabled.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Resets the transponder-mode joystick binding to button -1, an empty name and Guid.Empty,
        /// and turns its enabled flag and box off.
        /// </summary>
        private void btnXPDRModeBtnClear_Click(object sender, RoutedEventArgs e)
        {
            lblXPDRModeBtnNumber.Content = "-1";
            lblXPDRModeJoystickDeviceName.Content = "Not Set";
            chkXPDRModeBtnEnabled.IsChecked = false;
            AppSettings.XPDRModeBtnNum = -1;
            AppSettings.XPDRModeJoyName = "";
            AppSettings.XPDRModeJoyGUID = Guid.Empty;
            AppSettings.XPDRModeJoystickBtnEnabled = false;
        }

        /// <summary>
        /// Same text rules as the PTT hot-key label, built from the transponder-mode modifier and
        /// key strings.
        /// </summary>
        private void LoadXPDRModeHotKeySettings()
        {
            if (!String.IsNullOrEmpty(AppSettings.XPDRModeKeyCode) && AppSettings.XPDRModeKeyCode != System.Windows.Input.Key.None.ToString())
            {
                lblXPDRModeHotKey.Content = (AppSettings.XPDRModeKeyMods == ModifierKeys.None.ToString()
                    ? "" : AppSettings.XPDRModeKeyMods + " ") + AppSettings.XPDRModeKeyCode;
            }
            else
            {
                lblXPDRModeHotKey.Content = "Not Set";
            }
        }

        /// <summary>
        /// Same display logic as the PTT loader, for the transponder-mode binding.
        /// </summary>
        private void LoadXPDRModeJoystickSettings()
        {
            if (!String.IsNullOrEmpty(AppSettings.XPDRModeJoyName))
            {
                lblXPDRModeBtnNumber.Content = AppSettings.XPDRModeBtnNum;
                lblXPDRModeJoystickDeviceName.Content = AppSettings.XPDRModeJoyName;
                if (AppSettings.ShowJoystickGUID && !String.IsNullOrEmpty(AppSettings.XPDRModeJoyGUIDStr))
                {
                    lblXPDRModeJoystickDeviceName.Content += "  {" + AppSettings.XPDRModeJoyGUIDStr + "}";
                }
            }
            else
            {
                lblXPDRModeBtnNumber.Content = "-1";
                lblXPDRModeJoystickDeviceName.Content = "Not Set";
            }
            lblXPDRModeBtnNumber.Content = AppSettings.XPDRModeBtnNum.ToString();
        }

        /// <summary>
        /// The Enabled box is decided from AppSettings.XPDRModeKeyCode, which at that point holds
        /// the key the dialog just returned, so the result matches testing the dialog's key.
        /// </summary>
        private void btnXPDRModeHotKeyEdit_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit edtKey = new HotKeyEdit();
            edtKey.Top = mainWindow.Top + 100;
            edtKey.Left = mainWindow.Left + mainWindow.Width - 750;
            if (!string.IsNullOrEmpty(AppSettings.XPDRModeKeyCode))
            {
                edtKey.KeyCode = AppSettings.XPDRModeKeyCode;
                edtKey.KeyModifiers = AppSettings.XPDRModeKeyMods;
            }
            edtKey.ShowDialog();

            if (edtKey.DialogResult.GetValueOrDefault())
            {
                AppSettings.XPDRModeKeyMods = edtKey.KeyModifiers;
                AppSettings.XPDRModeKeyCode = edtKey.KeyCode;
                if (string.IsNullOrEmpty(AppSettings.XPDRModeKeyCode)) { chkXPDRModeHotKeyEnabled.IsChecked = false; }
                else { chkXPDRModeHotKeyEnabled.IsChecked = true; }
                LoadXPDRModeHotKeySettings();
                SIMMgr.HotKeyMgr.InitXPDRModeKey();
                if (string.IsNullOrEmpty(edtKey.KeyCode)) { chkXPDRModeHotKeyEnabled.IsChecked = false; }
            }
        }

        /// <summary>
        /// The binding is cleared only when HotKeyMgr.DeactivateXPDRModeKey returns true. When it
        /// returns false, the label, the stored key and modifiers and the Enabled box all stay as
        /// they were.
        /// </summary>
        private void btnXPDRModeHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            if (SIMMgr.HotKeyMgr.DeactivateXPDRModeKey())
            {
                lblXPDRModeHotKey.Content = "Not Set";
                AppSettings.XPDRModeHotKeyEnabled = false;
                AppSettings.XPDRModeKeyCode = System.Windows.Input.Key.None.ToString();
                AppSettings.XPDRModeKeyMods = ModifierKeys.None.ToString();
                chkXPDRModeHotKeyEnabled.IsChecked = false;
            }
        }

        /// <summary>
        /// CLR wrapper over a dependency property, so XAML can bind to it and changes are reported
        /// through the property system rather than through PropertyChanged.
        /// </summary>
        public string XPDRModeKeyString
        {
            get { return (string)GetValue(XPDRModeKeyStringProperty); }
            set { SetValue(XPDRModeKeyStringProperty, value); }
        }

        /// <summary>
        /// Registered with Not Set as its default, the same text the labels show for an unbound
        /// key.
        /// </summary>
        public static readonly DependencyProperty XPDRModeKeyStringProperty =
            DependencyProperty.Register("XPDRModeKeyString", typeof(string), typeof(Window),
                new FrameworkPropertyMetadata("Not Set"));

        public string XPDRModeKeyStr
        {
            get;
            set;
        }

        public ObservableCollection<string> CopilotSpeakJoystickDeviceNames = new ObservableCollection<string>();

        public List<DeviceInstance> CopilotSpeakJoystickDevices = new List<DeviceInstance>();


        /// <summary>
        /// Same ordering as the Ident picker, storing into the CopilotSpeak settings and calling
        /// InitCopilotSpeakBtn before the repeated usable-binding test.
        /// </summary>
        private void btnCopilotSpeakBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit btnJoySet = new JoystickEdit();
            btnJoySet.Top = mainWindow.Top + 100;
            btnJoySet.Left = mainWindow.Left + mainWindow.Width - 750;
            btnJoySet.JoyBtnNum = AppSettings.CopilotSpeakBtnNum;
            btnJoySet.JoyInstanceGUID = AppSettings.CopilotSpeakJoyGUID;
            btnJoySet.Load();
            btnJoySet.ShowDialog();

            if (btnJoySet.DialogResult.GetValueOrDefault())
            {
                AppSettings.CopilotSpeakJoyName = btnJoySet.JoyInstanceName;
                AppSettings.CopilotSpeakBtnNum = btnJoySet.JoyBtnNum;
                AppSettings.CopilotSpeakJoyGUID = btnJoySet.JoyInstanceGUID;

                if (!String.IsNullOrEmpty(AppSettings.CopilotSpeakJoyName) && AppSettings.CopilotSpeakBtnNum > -1)
                {
                    chkCopilotSpeakBtnEnabled.IsChecked = true;
                }
                else
                {
                    chkCopilotSpeakBtnEnabled.IsChecked = false;
                }
                LoadCopilotSpeakJoystickSettings();
                SIMMgr.JoyStickMgr.InitCopilotSpeakBtn();
                if (!String.IsNullOrEmpty(AppSettings.CopilotSpeakJoyName) && AppSettings.CopilotSpeakBtnNum > -1)
                {
                    MessageBox.Show(mainWindow, "CopilotSpeak Button Set Success");
                }
                else
                {
                    chkCopilotSpeakBtnEnabled.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Resets the CopilotSpeak joystick binding to button -1, an empty name and Guid.Empty, and
        /// turns its enabled flag and box off.
        /// </summary>
        private void btnCopilotSpeakBtnClear_Click(object sender, RoutedEventArgs e)
        {
            lblCopilotSpeakBtnNumber.Content = "-1";
            lblCopilotSpeakJoystickDeviceName.Content = "Not Set";
            chkCopilotSpeakBtnEnabled.IsChecked = false;
            AppSettings.CopilotSpeakBtnNum = -1;
            AppSettings.CopilotSpeakJoyName = "";
            AppSettings.CopilotSpeakJoyGUID = Guid.Empty;
            AppSettings.CopilotSpeakJoystickBtnEnabled = false;
        }

        /// <summary>
        /// Same text rules as the PTT hot-key label, built from the CopilotSpeak modifier and key
        /// strings.
        /// </summary>
        private void LoadCopilotSpeakHotKeySettings()
        {
            if (!String.IsNullOrEmpty(AppSettings.CopilotSpeakKeyCode) && AppSettings.CopilotSpeakKeyCode != System.Windows.Input.Key.None.ToString())
            {
                lblCopilotSpeakHotKey.Content = (AppSettings.CopilotSpeakKeyMods == ModifierKeys.None.ToString()
                    ? "" : AppSettings.CopilotSpeakKeyMods + " ") + AppSettings.CopilotSpeakKeyCode;
            }
            else
            {
                lblCopilotSpeakHotKey.Content = "Not Set";
            }
        }

        /// <summary>
        /// Same display logic as the PTT loader, for the CopilotSpeak binding.
        /// </summary>
        private void LoadCopilotSpeakJoystickSettings()
        {
            if (!String.IsNullOrEmpty(AppSettings.CopilotSpeakJoyName))
            {
                lblCopilotSpeakBtnNumber.Content = AppSettings.CopilotSpeakBtnNum;
                lblCopilotSpeakJoystickDeviceName.Content = AppSettings.CopilotSpeakJoyName;
                if (AppSettings.ShowJoystickGUID && !String.IsNullOrEmpty(AppSettings.CopilotSpeakJoyGUIDStr))
                {
                    lblCopilotSpeakJoystickDeviceName.Content += "  {" + AppSettings.CopilotSpeakJoyGUIDStr + "}";
                }
            }
            else
            {
                lblCopilotSpeakBtnNumber.Content = "-1";
                lblCopilotSpeakJoystickDeviceName.Content = "Not Set";
            }
            lblCopilotSpeakBtnNumber.Content = AppSettings.CopilotSpeakBtnNum.ToString();
        }

        /// <summary>
        /// Same flow as the PTT hot-key editor, ending with HotKeyMgr.InitCopilotSpeakKey.
        /// </summary>
        private void btnCopilotSpeakHotKeyEdit_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit edtKey = new HotKeyEdit();
            edtKey.Top = mainWindow.Top + 100;
            edtKey.Left = mainWindow.Left + mainWindow.Width - 750;
            if (!string.IsNullOrEmpty(AppSettings.CopilotSpeakKeyCode))
            {
                edtKey.KeyCode = AppSettings.CopilotSpeakKeyCode;
                edtKey.KeyModifiers = AppSettings.CopilotSpeakKeyMods;
            }
            edtKey.ShowDialog();

            if (edtKey.DialogResult.GetValueOrDefault())
            {
                AppSettings.CopilotSpeakKeyMods = edtKey.KeyModifiers;
                AppSettings.CopilotSpeakKeyCode = edtKey.KeyCode;
                if (string.IsNullOrEmpty(edtKey.KeyCode)) { chkCopilotSpeakHotKeyEnabled.IsChecked = false; }
                else { chkCopilotSpeakHotKeyEnabled.IsChecked = true; }
                LoadCopilotSpeakHotKeySettings();
                SIMMgr.HotKeyMgr.InitCopilotSpeakKey();
            }
        }

        /// <summary>
        /// As with the transponder key, the label, settings and box are cleared only when
        /// DeactivateCopilotSpeakKey returns true.
        /// </summary>
        private void btnCopilotSpeakHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            if (SIMMgr.HotKeyMgr.DeactivateCopilotSpeakKey())
            {
                lblCopilotSpeakHotKey.Content = "Not Set";
                AppSettings.CopilotSpeakHotKeyEnabled = false;
                AppSettings.CopilotSpeakKeyCode = System.Windows.Input.Key.None.ToString();
                AppSettings.CopilotSpeakKeyMods = ModifierKeys.None.ToString();
                chkCopilotSpeakHotKeyEnabled.IsChecked = false;
            }
        }

        /// <summary>
        /// Dependency-property wrapper like XPDRModeKeyString, starting at Not Set.
        /// </summary>
        public string CopilotSpeakKeyString
        {
            get { return (string)GetValue(CopilotSpeakKeyStringProperty); }
            set { SetValue(CopilotSpeakKeyStringProperty, value); }
        }

        public static readonly DependencyProperty CopilotSpeakKeyStringProperty =
            DependencyProperty.Register("CopilotSpeakKeyString", typeof(string), typeof(Window),
                new FrameworkPropertyMetadata("Not Set"));

        public string CopilotSpeakKeyStr
        {
            get;
            set;
        }


        public ObservableCollection<string> PlayChatterJoystickDeviceNames = new ObservableCollection<string>();

        public List<DeviceInstance> PlayChatterJoystickDevices = new List<DeviceInstance>();

        /// <summary>
        /// Same ordering as the Ident picker, storing into the PlayChatter settings and calling
        /// InitPlayChatterBtn before the repeated usable-binding test.
        /// </summary>
        private void btnPlayChatterBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit btnJoySet = new JoystickEdit();
            btnJoySet.Top = mainWindow.Top + 100;
            btnJoySet.Left = mainWindow.Left + mainWindow.Width - 750;
            btnJoySet.JoyBtnNum = AppSettings.PlayChatterBtnNum;
            btnJoySet.JoyInstanceGUID = AppSettings.PlayChatterJoyGUID;
            btnJoySet.Load();
            btnJoySet.ShowDialog();

            if (btnJoySet.DialogResult.GetValueOrDefault())
            {
                AppSettings.PlayChatterJoyName = btnJoySet.JoyInstanceName;
                AppSettings.PlayChatterBtnNum = btnJoySet.JoyBtnNum;
                AppSettings.PlayChatterJoyGUID = btnJoySet.JoyInstanceGUID;

                if (!String.IsNullOrEmpty(AppSettings.PlayChatterJoyName) && AppSettings.PlayChatterBtnNum > -1)
                {
                    chkPlayChatterBtnEnabled.IsChecked = true;
                }
                else
                {
                    chkPlayChatterBtnEnabled.IsChecked = false;
                }
                LoadPlayChatterJoystickSettings();
                SIMMgr.JoyStickMgr.InitPlayChatterBtn();

                if (!String.IsNullOrEmpty(AppSettings.PlayChatterJoyName) && AppSettings.PlayChatterBtnNum > -1)
                {
                    MessageBox.Show(mainWindow, "PlayChatter Button Set Success");
                }
                else
                {
                    chkPlayChatterBtnEnabled.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Resets the PlayChatter joystick binding to button -1, an empty name and Guid.Empty, and
        /// turns its enabled flag and box off.
        /// </summary>
        private void btnPlayChatterBtnClear_Click(object sender, RoutedEventArgs e)
        {
            lblPlayChatterBtnNumber.Content = "-1";
            lblPlayChatterJoystickDeviceName.Content = "Not Set";
            chkPlayChatterBtnEnabled.IsChecked = false;
            AppSettings.PlayChatterBtnNum = -1;
            AppSettings.PlayChatterJoyName = "";
            AppSettings.PlayChatterJoyGUID = Guid.Empty;
            AppSettings.PlayChatterJoystickBtnEnabled = false;
        }

        /// <summary>
        /// Same text rules as the PTT hot-key label, built from the PlayChatter modifier and key
        /// strings.
        /// </summary>
        private void LoadPlayChatterHotKeySettings()
        {
            if (!String.IsNullOrEmpty(AppSettings.PlayChatterKeyCode) && AppSettings.PlayChatterKeyCode != System.Windows.Input.Key.None.ToString())
            {
                lblPlayChatterHotKey.Content = (AppSettings.PlayChatterKeyMods == ModifierKeys.None.ToString()
                    ? "" : AppSettings.PlayChatterKeyMods + " ") + AppSettings.PlayChatterKeyCode;
            }
            else
            {
                lblPlayChatterHotKey.Content = "Not Set";
            }
        }

        /// <summary>
        /// Same display logic as the PTT loader, for the PlayChatter binding.
        /// </summary>
        private void LoadPlayChatterJoystickSettings()
        {
            if (!String.IsNullOrEmpty(AppSettings.PlayChatterJoyName))
            {
                lblPlayChatterBtnNumber.Content = AppSettings.PlayChatterBtnNum;
                lblPlayChatterJoystickDeviceName.Content = AppSettings.PlayChatterJoyName;
                if (AppSettings.ShowJoystickGUID && !String.IsNullOrEmpty(AppSettings.PlayChatterJoyGUIDStr))
                {
                    lblPlayChatterJoystickDeviceName.Content += "  {" + AppSettings.PlayChatterJoyGUIDStr + "}";
                }
            }
            else
            {
                lblPlayChatterBtnNumber.Content = "-1";
                lblPlayChatterJoystickDeviceName.Content = "Not Set";
            }
            lblPlayChatterBtnNumber.Content = AppSettings.PlayChatterBtnNum.ToString();
        }

        /// <summary>
        /// The Enabled box follows the just-stored AppSettings.PlayChatterKeyCode, which equals the
        /// dialog's key; InitPlayChatterKey then runs after the label has been rebuilt.
        /// </summary>
        private void btnPlayChatterHotKeyEdit_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit edtKey = new HotKeyEdit();
            edtKey.Top = mainWindow.Top + 100;
            edtKey.Left = mainWindow.Left + mainWindow.Width - 750;
            if (!string.IsNullOrEmpty(AppSettings.PlayChatterKeyCode))
            {
                edtKey.KeyCode = AppSettings.PlayChatterKeyCode;
                edtKey.KeyModifiers = AppSettings.PlayChatterKeyMods;
            }
            edtKey.ShowDialog();

            if (edtKey.DialogResult.GetValueOrDefault())
            {
                AppSettings.PlayChatterKeyMods = edtKey.KeyModifiers;
                AppSettings.PlayChatterKeyCode = edtKey.KeyCode;
                if (string.IsNullOrEmpty(AppSettings.PlayChatterKeyCode)) { chkPlayChatterHotKeyEnabled.IsChecked = false; }
                else { chkPlayChatterHotKeyEnabled.IsChecked = true; }
                LoadPlayChatterHotKeySettings();
                SIMMgr.HotKeyMgr.InitPlayChatterKey();
            }
        }

        /// <summary>
        /// Clears the chatter hot key only when DeactivatePlayChatterKey returns true; otherwise
        /// nothing on the panel or in AppSettings changes.
        /// </summary>
        private void btnPlayChatterHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            if (SIMMgr.HotKeyMgr.DeactivatePlayChatterKey())
            {
                lblPlayChatterHotKey.Content = "Not Set";
                AppSettings.PlayChatterHotKeyEnabled = false;
                AppSettings.PlayChatterKeyCode = System.Windows.Input.Key.None.ToString();
                AppSettings.PlayChatterKeyMods = ModifierKeys.None.ToString();
                chkPlayChatterHotKeyEnabled.IsChecked = false;
            }
        }

        public string PlayChatterKeyStr
        {
            get;
            set;
        }


        public ObservableCollection<string> MinimizeJoystickDeviceNames = new ObservableCollection<string>();

        public List<DeviceInstance> MinimizeJoystickDevices = new List<DeviceInstance>();

        /// <summary>
        /// Same ordering as the PTT picker: the labels are refreshed first, then the Enabled box is
        /// set and the success message shown, and InitMinimizeBtn runs last.
        /// </summary>
        private void btnMinimizeBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit btnJoySet = new JoystickEdit();
            btnJoySet.Top = mainWindow.Top + 100;
            btnJoySet.Left = mainWindow.Left + mainWindow.Width - 750;
            btnJoySet.JoyBtnNum = AppSettings.MinimizeBtnNum;
            btnJoySet.JoyInstanceGUID = AppSettings.MinimizeJoyGUID;
            btnJoySet.Load();
            btnJoySet.ShowDialog();

            if (btnJoySet.DialogResult.GetValueOrDefault())
            {
                AppSettings.MinimizeJoyName = btnJoySet.JoyInstanceName;
                AppSettings.MinimizeBtnNum = btnJoySet.JoyBtnNum;
                AppSettings.MinimizeJoyGUID = btnJoySet.JoyInstanceGUID;

                LoadMinimizeJoystickSettings();

                if (!String.IsNullOrEmpty(AppSettings.MinimizeJoyName) && AppSettings.MinimizeBtnNum > -1)
                {
                    chkMinimizeBtnEnabled.IsChecked = true;

                    MessageBox.Show(mainWindow, "Minimize Button Set Success");
                }
                else
                {
                    chkMinimizeBtnEnabled.IsChecked = false;
                }
                // After the Enabled box, so the joystick manager reads the new flag.
                SIMMgr.JoyStickMgr.InitMinimizeBtn();
            }
        }

        /// <summary>
        /// Resets the Minimize joystick binding to button -1, an empty name and Guid.Empty, and
        /// turns its enabled flag and box off.
        /// </summary>
        private void btnMinimizeBtnClear_Click(object sender, RoutedEventArgs e)
        {
            lblMinimizeBtnNumber.Content = "-1";
            lblMinimizeJoystickDeviceName.Content = "Not Set";
            chkMinimizeBtnEnabled.IsChecked = false;

            AppSettings.MinimizeBtnNum = -1;
            AppSettings.MinimizeJoyName = "";
            AppSettings.MinimizeJoyGUID = Guid.Empty;
            AppSettings.MinimizeJoystickBtnEnabled = false;
        }

        /// <summary>
        /// Same text rules as the PTT hot-key label, built from the Minimize modifier and key
        /// strings.
        /// </summary>
        private void LoadMinimizeHotKeySettings()
        {
            if (!String.IsNullOrEmpty(AppSettings.MinimizeKeyCode) && AppSettings.MinimizeKeyCode != System.Windows.Input.Key.None.ToString())
            {
                lblMinimizeHotKey.Content = (AppSettings.MinimizeKeyMods == ModifierKeys.None.ToString()
                    ? "" : AppSettings.MinimizeKeyMods + " ") + AppSettings.MinimizeKeyCode;
            }
            else
            {
                lblMinimizeHotKey.Content = "Not Set";
            }
        }

        /// <summary>
        /// Same display logic as the PTT loader, for the Minimize binding; the number label ends up
        /// showing MinimizeBtnNum as text.
        /// </summary>
        private void LoadMinimizeJoystickSettings()
        {
            if (!String.IsNullOrEmpty(AppSettings.MinimizeJoyName))
            {
                lblMinimizeBtnNumber.Content = AppSettings.MinimizeBtnNum;
                lblMinimizeJoystickDeviceName.Content = AppSettings.MinimizeJoyName;
                if (AppSettings.ShowJoystickGUID && !String.IsNullOrEmpty(AppSettings.MinimizeJoyGUIDStr))
                {
                    lblMinimizeJoystickDeviceName.Content += "  {" + AppSettings.MinimizeJoyGUIDStr + "}";
                }
            }
            else
            {
                lblMinimizeBtnNumber.Content = "-1";
                lblMinimizeJoystickDeviceName.Content = "Not Set";
            }
            lblMinimizeBtnNumber.Content = AppSettings.MinimizeBtnNum.ToString();
        }

        /// <summary>
        /// Same flow as the PTT hot-key editor, ending with HotKeyMgr.InitMinimizeKey after the
        /// label has been rebuilt.
        /// </summary>
        private void btnMinimizeHotKeyEdit_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit edtKey = new HotKeyEdit();
            edtKey.Top = mainWindow.Top + 100;
            edtKey.Left = mainWindow.Left + mainWindow.Width - 750;
            if (!string.IsNullOrEmpty(AppSettings.MinimizeKeyCode))
            {
                edtKey.KeyCode = AppSettings.MinimizeKeyCode;
                edtKey.KeyModifiers = AppSettings.MinimizeKeyMods;
            }
            edtKey.ShowDialog();

            if (edtKey.DialogResult.GetValueOrDefault())
            {
                AppSettings.MinimizeKeyMods = edtKey.KeyModifiers;
                AppSettings.MinimizeKeyCode = edtKey.KeyCode;
                if (string.IsNullOrEmpty(edtKey.KeyCode)) { chkMinimizeHotKeyEnabled.IsChecked = false; }
                else { chkMinimizeHotKeyEnabled.IsChecked = true; }
                LoadMinimizeHotKeySettings();
                SIMMgr.HotKeyMgr.InitMinimizeKey();
            }
        }

        /// <summary>
        /// Clears the Minimize hot key only when DeactivateMinimizeKey returns true; a false result
        /// leaves the key, modifiers, label and Enabled box unchanged.
        /// </summary>
        private void btnMinimizeHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            if (SIMMgr.HotKeyMgr.DeactivateMinimizeKey())
            {
                lblMinimizeHotKey.Content = "Not Set";
                AppSettings.MinimizeHotKeyEnabled = false;
                AppSettings.MinimizeKeyCode = System.Windows.Input.Key.None.ToString();
                AppSettings.MinimizeKeyMods = ModifierKeys.None.ToString();
                chkMinimizeHotKeyEnabled.IsChecked = false;
            }
        }
    }
}
