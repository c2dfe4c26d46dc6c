/*
 * Code-behind for a WPF settings panel that reads and writes the static AppSettings store and
 * passes some choices on to the main window's toggle buttons and to DataMgr.WxMgr. Folder and file
 * choices go through Windows Forms dialogs, and the chosen path is shown in a label next to the
 * button. Six input actions (PTT, Ident, XPDRMode, CopilotSpeak, PlayChatter, Minimize) can each
 * have a joystick button and a hot key. On load, the Load* methods draw their labels from
 * AppSettings. An EditSet handler opens JoystickEdit or HotKeyEdit modally, stores the result,
 * redraws the label and then calls the matching JoyStickMgr or HotKeyMgr Init method, while a
 * Clear handler resets the values. Saving calls AppSettings.SaveSettings and shows a confirmation
 * for three seconds.
 */
using P2ADataLinq.Speech;
using P2ADataLinq.Data;
using P2ADataLinq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Speech.Synthesis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using P2ADataLinq.P2AEnums;
using Microsoft.Win32;
using WelmeDor.Panels.Keyboards;
using TAlex.WPF.Controls;
using UserControl = System.Windows.Controls.UserControl;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;

namespace WelmeDor.Panels.Settings
{
    /// <summary>
    /// Interaction logic for SettingsPanel.xaml
    /// </summary>
    public partial class SettingsPanel : UserControl
    {
        /// <summary>
        /// NLog logger named after this class; it writes the start and end of construction, the PTT
        /// joystick load, and speech trainer failures.
        /// </summary>
        private NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set by the constructor and never changed afterwards. The display and copilot handlers
        /// and the placement code for every dialog read it, so all of them expect it to be
        /// non-null.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Gets a new DataMntPanel on each click of the data maintenance button; the previous
        /// instance is simply replaced.
        /// </summary>
        private DataMntPanel dataMnt;
        /// <summary>
        /// Kept between clicks, so one speech trainer window is reused while it stays loaded. After
        /// that window has closed, the next click creates a new one.
        /// </summary>
        private frmSpeechTrainer speechTrainer;
        /// <summary>
        /// Overwritten on every click, so each click opens another tracker window and only the
        /// newest one stays referenced here.
        /// </summary>
        private SIM.frmAITracker aiTracker;

        /// <summary>
        /// Each action gets a pair of members: an observable collection of device name strings and
        /// a list of SharpDX DirectInput device instances. The observable collection raises change
        /// notifications, so any list bound to it updates as names are added or removed.
        /// </summary>
        public ObservableCollection<string> PTTJoystickDeviceNames = new ObservableCollection<string>();
        public List<SharpDX.DirectInput.DeviceInstance> PTTJoystickDevices = new List<SharpDX.DirectInput.DeviceInstance>();
        public ObservableCollection<string> IdentJoystickDeviceNames = new ObservableCollection<string>();
        public List<SharpDX.DirectInput.DeviceInstance> IdentJoystickDevices = new List<SharpDX.DirectInput.DeviceInstance>();
        /// <summary>
        /// Dependency property behind XPDRModeKeyString. Its default of "Not Set" matches the text
        /// the hot key labels show when no key is assigned.
        /// </summary>
        public static readonly DependencyProperty XPDRModeKeyStringProperty = DependencyProperty.Register("XPDRModeKeyString", typeof(string), typeof(Window), new FrameworkPropertyMetadata("Not Set"));
        public ObservableCollection<string> CopilotSpeakJoystickDeviceNames = new ObservableCollection<string>();
        public List<SharpDX.DirectInput.DeviceInstance> CopilotSpeakJoystickDevices = new List<SharpDX.DirectInput.DeviceInstance>();
        /// <summary>
        /// Dependency property behind CopilotSpeakKeyString, with the same "Not Set" default as the
        /// XPDRMode one.
        /// </summary>
        public static readonly DependencyProperty CopilotSpeakKeyStringProperty = DependencyProperty.Register("CopilotSpeakKeyString", typeof(string), typeof(Window), new FrameworkPropertyMetadata("Not Set"));
        public ObservableCollection<string> PlayChatterJoystickDeviceNames = new ObservableCollection<string>();
        public List<SharpDX.DirectInput.DeviceInstance> PlayChatterJoystickDevices = new List<SharpDX.DirectInput.DeviceInstance>();
        public ObservableCollection<string> MinimizeJoystickDeviceNames = new ObservableCollection<string>();
        public List<SharpDX.DirectInput.DeviceInstance> MinimizeJoystickDevices = new List<SharpDX.DirectInput.DeviceInstance>();

        /// <summary>
        /// mainWindow is assigned before InitializeComponent. If the XAML sets IsChecked on a
        /// display or copilot checkbox, its Checked handler runs during InitializeComponent and
        /// dereferences mainWindow, so assigning mainWindow later would leave it null at that
        /// point.
        /// </summary>
        public SettingsPanel(MainWindow mainWin)
        {
            this.mainWindow = mainWin;

            this.InitializeComponent();

            _log.Info("SettingsPanel Initializing.");

            // Setting IsChecked raises the matching Checked handler, which writes the same unit
            // back to AppSettings. US, MetricFt and Metric are matched here. Any other value leaves
            // the radio group as the XAML built it.
            switch (AppSettings.UnitsOfMeasure)
            {
                case InternationalUnitValue.US:
                    this.rbUnitsUS.IsChecked = true;
                    break;
                case InternationalUnitValue.MetricFt:
                    this.rbUnitsMetricFt.IsChecked = true;
                    break;
                case InternationalUnitValue.Metric:
                    this.rbUnitsMetric.IsChecked = true;
                    break;
            }


            _log.Info("SettingsPanel Initialized.");
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name, so a property setter
        /// can call RaisePropertyChanged() without passing a string.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] String propertyName = "")
        {
            // With no subscribers the event is null and no notification is sent.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region BottomPanel

        /// <summary>
        /// Saves the whole AppSettings store, then shows "Save Succeeded" and starts the timer that
        /// hides it. The timer is not awaited, so the handler returns at once and the UI stays
        /// responsive.
        /// </summary>
        private async void btnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.SaveSettings();

            this.lblSaveSuccess.Content = "Save Succeeded";
            this.lblSaveSuccess.Visibility = Visibility.Visible;
            // Each click starts its own three-second timer. With clicks at 0 s and 2 s, the first
            // timer hides the label at 3 s, only 1 s after the second click.
            HideSaveSucceeded();
        }

        /// <summary>
        /// Waits on the UI thread's context with Task.Delay, so the label changes after the delay
        /// run back on the dispatcher thread that owns the label.
        /// </summary>
        private async void HideSaveSucceeded()
        {
            await Task.Delay(3000);
            this.lblSaveSuccess.Content = "";
            this.lblSaveSuccess.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The three unit handlers each write one fixed value to AppSettings.UnitsOfMeasure.
        /// Because the radio buttons raise Checked only when they become checked, just the newly
        /// selected unit is written.
        /// </summary>
        private void rbUnitsUS_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.UnitsOfMeasure = InternationalUnitValue.US;
        }

        private void rbUnitsMetricFt_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.UnitsOfMeasure = InternationalUnitValue.MetricFt;
        }

        private void rbUnitsMetric_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.UnitsOfMeasure = InternationalUnitValue.Metric;

        }

        #endregion BottomPanel

        #region Weather Folders

        /// <summary>
        /// Lets the user pick the X-Plane weather folder. The starting folder is read from
        /// AppSettings.XPWxFolder, but the chosen path is written to the label and to
        /// DataMgr.WxMgr.XplaneRootWXFolder.
        /// </summary>
        private void btnXPlaneWx_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderDlg = new FolderBrowserDialog();

            // An empty or null setting leaves SelectedPath at the dialog's default, so the browser
            // opens at its usual start location instead of a blank path.
            if (!string.IsNullOrEmpty(AppSettings.XPWxFolder))
            {
                folderDlg.SelectedPath = AppSettings.XPWxFolder;
            }

            folderDlg.ShowNewFolderButton = true;

            DialogResult result = folderDlg.ShowDialog();

            // Only OK applies the choice. Cancel or closing the dialog leaves both the label and
            // the WxMgr folder as they were.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.lblXPWxFolder.Content = folderDlg.SelectedPath;
                DataMgr.WxMgr.XplaneRootWXFolder = folderDlg.SelectedPath;

            }

            // The dialog is disposed on every path, including Cancel, after its result has been
            // read.
            folderDlg.Dispose();
        }

        /// <summary>
        /// Same pattern as the X-Plane picker: the start folder comes from AppSettings.ASNWxFolder,
        /// and the choice goes to DataMgr.WxMgr.ASNWeatherFolder.
        /// </summary>
        private void btnASNWx_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderDlg = new FolderBrowserDialog();

            if (!string.IsNullOrEmpty(AppSettings.ASNWxFolder))
            {
                folderDlg.SelectedPath = AppSettings.ASNWxFolder;
            }

            folderDlg.ShowNewFolderButton = true;

            DialogResult result = folderDlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.lblASNWxFolder.Content = folderDlg.SelectedPath;
                DataMgr.WxMgr.ASNWeatherFolder = folderDlg.SelectedPath;
            }

            folderDlg.Dispose();
        }

        /// <summary>
        /// Same pattern: the start folder comes from AppSettings.REXWxFolder, and the choice goes
        /// to DataMgr.WxMgr.REXWeatherFolder.
        /// </summary>
        private void btnREXWx_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderDlg = new FolderBrowserDialog();

            if (!string.IsNullOrEmpty(AppSettings.REXWxFolder))
            {
                folderDlg.SelectedPath = AppSettings.REXWxFolder;
            }

            folderDlg.ShowNewFolderButton = true;

            DialogResult result = folderDlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.lblREXWxFolder.Content = folderDlg.SelectedPath;
                DataMgr.WxMgr.REXWeatherFolder = folderDlg.SelectedPath;

            }

            folderDlg.Dispose();


        }

        /// <summary>
        /// Same pattern: the start folder comes from AppSettings.FSGWxFolder, and the choice goes
        /// to DataMgr.WxMgr.FSGRWFolder.
        /// </summary>
        private void btnFSGWx_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderDlg = new FolderBrowserDialog();

            if (!string.IsNullOrEmpty(AppSettings.FSGWxFolder))
            {
                folderDlg.SelectedPath = AppSettings.FSGWxFolder;
            }

            folderDlg.ShowNewFolderButton = true;

            DialogResult result = folderDlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.lblFSGWxFolder.Content = folderDlg.SelectedPath;
                DataMgr.WxMgr.FSGRWFolder = folderDlg.SelectedPath;
            }

            folderDlg.Dispose();

        }

        /// <summary>
        /// Same pattern: the start folder comes from AppSettings.OPUSWxFolder, and the choice goes
        /// to DataMgr.WxMgr.OPUSWeatherFolder.
        /// </summary>
        private void btnOPUSWx_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderDlg = new FolderBrowserDialog();
            if (!string.IsNullOrEmpty(AppSettings.OPUSWxFolder))
            {
                folderDlg.SelectedPath = AppSettings.OPUSWxFolder;
            }
            folderDlg.ShowNewFolderButton = true;

            DialogResult result = folderDlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.lblOPUSWxFolder.Content = folderDlg.SelectedPath;
                DataMgr.WxMgr.OPUSWeatherFolder = folderDlg.SelectedPath;
            }

            folderDlg.Dispose();
        }

        /// <summary>
        /// The five weather clear handlers each set only their label's Content to an empty string;
        /// none of them assigns a WxMgr property or an AppSettings folder.
        /// </summary>
        private void btnXPlaneWxClr_Click(object sender, RoutedEventArgs e)
        {
            lblXPWxFolder.Content = "";
        }

        private void btnASNlaneWxClr_Click(object sender, RoutedEventArgs e)
        {
            lblASNWxFolder.Content = "";
        }

        private void btnREXlaneWxClr_Click(object sender, RoutedEventArgs e)
        {
            lblREXWxFolder.Content = "";
        }

        private void btnFSGlaneWxClr_Click(object sender, RoutedEventArgs e)
        {
            lblFSGWxFolder.Content = "";
        }

        private void btnOPUSlaneWxClr_Click(object sender, RoutedEventArgs e)
        {
            lblOPUSWxFolder.Content = "";
        }

        #endregion Weather Folders

        #region Sounds

        /// <summary>
        /// Re-enumerates the sound devices, inputs first and then outputs, through AppSettings.
        /// </summary>
        private void btnReloadSoundDevices_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.RefreshSoundInputDevices();
            AppSettings.RefreshSoundOutputDevices();
        }

        #endregion Sounds

        #region Display

        /// <summary>
        /// The display checkboxes mirror their state onto toggle buttons in the main window, so
        /// changing either place keeps both showing the same option.
        /// </summary>
        private void chkDisplayPilotSpeech_Checked(object sender, RoutedEventArgs e)
        {
            this.mainWindow.btnDisplayPilotSpeech.IsChecked = true;
        }

        private void chkDisplayPilotSpeech_Unchecked(object sender, RoutedEventArgs e)
        {
            this.mainWindow.btnDisplayPilotSpeech.IsChecked = false;
        }

        /// <summary>
        /// The copilot responses checkbox drives the main window's btnDisplayPilotResponses button.
        /// </summary>
        private void chkDisplayCopilotResponses_Checked(object sender, RoutedEventArgs e)
        {
            this.mainWindow.btnDisplayPilotResponses.IsChecked = true;
        }

        private void chkDisplayCopilotResponses_Unchecked(object sender, RoutedEventArgs e)
        {
            this.mainWindow.btnDisplayPilotResponses.IsChecked = false;
        }

        #endregion Display

        #region Copilot

        /// <summary>
        /// Turning on radio responses also turns on frequency changes. Setting
        /// chkCopilotChangesFreq raises its own Checked handler, which checks btnCoPilotTuneRadio,
        /// so a responding copilot is always also tuning.
        /// </summary>
        private void chkCopilotRespondsToRadio_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, and the cast assumes a value. Inside a Checked event
            // it is true.
            if ((bool)this.chkCopilotRespondsToRadio.IsChecked)
            {
                this.chkCopilotChangesFreq.IsChecked = true;
                this.mainWindow.btnCoPilotRespondsToATC.IsChecked = true;
            }
        }

        /// <summary>
        /// Turning off responses leaves frequency changing as it is; only the main window's respond
        /// button is cleared.
        /// </summary>
        private void chkCopilotRespondsToRadio_Unchecked(object sender, RoutedEventArgs e)
        {
            this.mainWindow.btnCoPilotRespondsToATC.IsChecked = false;
        }

        private void chkCopilotChangesFreq_Checked(object sender, RoutedEventArgs e)
        {
            this.mainWindow.btnCoPilotTuneRadio.IsChecked = true;
        }

        /// <summary>
        /// The reverse of the rule above: turning off frequency changes unchecks radio responses.
        /// That in turn raises chkCopilotRespondsToRadio_Unchecked and clears
        /// btnCoPilotRespondsToATC as well.
        /// </summary>
        private void chkCopilotChangesFreq_Unchecked(object sender, RoutedEventArgs e)
        {
            this.chkCopilotRespondsToRadio.IsChecked = false;
            this.mainWindow.btnCoPilotTuneRadio.IsChecked = false;
        }

        /// <summary>
        /// Transponder changes are independent of the radio options and only mirror onto
        /// btnCoPilotTuneXPDR.
        /// </summary>
        private void chkCopilotChangesXPDR_Checked(object sender, RoutedEventArgs e)
        {
            this.mainWindow.btnCoPilotTuneXPDR.IsChecked = true;
        }

        private void chkCopilotChangesXPDR_Unchecked(object sender, RoutedEventArgs e)
        {
            this.mainWindow.btnCoPilotTuneXPDR.IsChecked = false;
        }
        #endregion

        #region ATC

        private void btnCloseSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        #region Common panel buttons

        /// <summary>
        /// Use this for buttons to set folder and textbox pairs. That is, a fixed position for the textbox, button is "relative."
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetFolder_Clicked(object sender, RoutedEventArgs e)
        {
            // Shared handler for any button that sits beside a TextBox in the same panel. No
            // starting folder is set, and on OK the path goes into the first TextBox found among
            // the button's parent's children.
            FolderBrowserDialog folderDlg = new FolderBrowserDialog();

            folderDlg.ShowNewFolderButton = true;

            DialogResult result = folderDlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The cast requires the handler to be wired to a Button; any other sender throws
                // InvalidCastException here.
                Button b = (Button)sender;
                TextBox txt = null;

                // find the textbox relative to the button
                int childCount = VisualTreeHelper.GetChildrenCount(b.Parent);

                // The exact type comparison matches only plain TextBox children; a control derived
                // from TextBox is skipped. The loop stops at the first match, so with two text
                // boxes in the parent the earlier one in child order receives the path.
                for (int i = 0; i < childCount; i++)
                {
                    if (VisualTreeHelper.GetChild(b.Parent, i).GetType() == typeof(TextBox))
                    {
                        txt = (TextBox)VisualTreeHelper.GetChild(b.Parent, i);
                        break;
                    }
                }

                // With no TextBox sibling the chosen path is discarded and nothing changes.
                if (txt != null)
                {
                    txt.Text = folderDlg.SelectedPath;
                }
            }

            folderDlg.Dispose();
        }

        /// <summary>
        /// Copied from the data maintenance view model after its dialog closes; it stays false
        /// until the dialog has been shown at least once.
        /// </summary>
        public bool AiracCycleUpdated { get; set; }
        #endregion Common panel buttons

        #region Data Mnt

        /// <summary>
        /// Opens a fresh data maintenance window modally, lined up with the top of the main window,
        /// and afterwards copies the AIRAC update flag from its view model.
        /// </summary>
        private void btnDataMnt_Click(object sender, RoutedEventArgs e)
        {
            dataMnt = new DataMntPanel();
            this.dataMnt.Top = this.mainWindow.Top;
            // Right-aligns the window under the main window's right edge. For example, main Left
            // 200 and Width 1200 give Left 200 + 1200 - 750 = 650.
            this.dataMnt.Left = this.mainWindow.Left + this.mainWindow.Width - 750;
            // Makes the dialog 30 units taller than this panel's current Height.
            this.dataMnt.Height = this.Height + 30;

            // The nearest airport is passed only when the user aircraft has one; otherwise the
            // view model keeps its own airport value.
            if (DataMgr.userAcft.NearestAirport != null)
            {
                dataMnt.dataMntVM.airport = DataMgr.userAcft.NearestAirport;
            }

            // ShowDialog blocks until the window closes, so the next line reads the flag's final
            // value.
            this.dataMnt.ShowDialog();

            this.AiracCycleUpdated = this.dataMnt.dataMntVM.AiracCycleUpdated;
        }
        #endregion Data Mnt

        #region Speech

        /// <summary>
        /// Shows the speech trainer, reusing the existing window while it is still loaded and
        /// creating a new one otherwise.
        /// </summary>
        private void btnSpeech_Click(object sender, RoutedEventArgs e)
        {
            // A window that has been closed reports IsLoaded as false. The null check covers the
            // first click.
            if (speechTrainer == null || !speechTrainer.IsLoaded)
            {
                try
                {
                    speechTrainer = new frmSpeechTrainer();
                }
                catch
                {
                    _log.Error("SpeechTrainer Create failed: " + e.ToString());
                }
            }

            // Show is in its own try. If creation failed on the first click, speechTrainer is
            // still null, and the resulting exception is caught and logged here rather than
            // escaping the click handler.
            try
            {
                speechTrainer.Show();
            }
            catch
            {
                _log.Error("SpeechTrainer Show failed: " + e.ToString());
            }
        }
        #endregion Speech

        #region AI Tracker

        /// <summary>
        /// Creates and shows a new non-modal tracker window on each click; earlier windows stay
        /// open.
        /// </summary>
        private void btnAITracker_Click(object sender, RoutedEventArgs e)
        {
            this.aiTracker = new SIM.frmAITracker();

            this.aiTracker.Show();
        }

        #endregion AI Tracker

        #endregion ATC

        #region AWS Voice

        /// <summary>
        /// The access key lives in both a PasswordBox and a TextBox stacked together. The checkbox
        /// only swaps which one is visible, and their contents are kept equal by the change
        /// handlers below.
        /// </summary>
        private void chkShowAccessKey_Checked(object sender, RoutedEventArgs e)
        {
            this.txtAccessKey.Visibility = Visibility.Visible;
            this.pwbAccessKey.Visibility = Visibility.Hidden;
        }

        private void chkShowAccessKey_Unchecked(object sender, RoutedEventArgs e)
        {
            this.txtAccessKey.Visibility = Visibility.Hidden;
            this.pwbAccessKey.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Copies the typed password into the TextBox and stores it in AppSettings.AWSAccessKey.
        /// </summary>
        private void pwbAccessKey_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The inequality check stops the two handlers from feeding each other. Typing in the
            // PasswordBox sets Text, which raises TextChanged; that handler then finds both values
            // equal and does nothing.
            if (this.pwbAccessKey.Password != this.txtAccessKey.Text)
            {
                this.txtAccessKey.Text = this.pwbAccessKey.Password;
                AppSettings.AWSAccessKey = this.pwbAccessKey.Password;
            }
        }

        /// <summary>
        /// Mirror of the handler above: text typed in the visible box is copied into the
        /// PasswordBox and stored, and the PasswordChanged that follows stops at its own equality
        /// check.
        /// </summary>
        private void txtAccessKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.pwbAccessKey.Password != this.txtAccessKey.Text)
            {
                this.pwbAccessKey.Password = this.txtAccessKey.Text;
                AppSettings.AWSAccessKey = this.txtAccessKey.Text;
            }
        }

        /// <summary>
        /// Same visibility swap as the access key, applied to the secret key pair.
        /// </summary>
        private void chkShowSecretKey_Checked(object sender, RoutedEventArgs e)
        {
            this.txtSecretKey.Visibility = Visibility.Visible;
            this.pwbSecretKey.Visibility = Visibility.Hidden;
        }

        private void chkShowSecretKey_Unchecked(object sender, RoutedEventArgs e)
        {
            this.txtSecretKey.Visibility = Visibility.Hidden;
            this.pwbSecretKey.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Same mirroring as the access key; the value goes to AppSettings.AWSSecretKey.
        /// </summary>
        private void pwbSecretKey_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (this.pwbSecretKey.Password != this.txtSecretKey.Text)
            {
                this.txtSecretKey.Text = this.pwbSecretKey.Password;
                AppSettings.AWSSecretKey = this.pwbSecretKey.Password;
            }
        }

        /// <summary>
        /// Text typed in the visible secret key box is copied into the PasswordBox and stored, and
        /// the equality check in both handlers ends the round trip after one pass.
        /// </summary>
        private void txtSecretKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.pwbSecretKey.Password != this.txtSecretKey.Text)
            {
                this.pwbSecretKey.Password = this.txtSecretKey.Text;
                AppSettings.AWSSecretKey = this.txtSecretKey.Text;
            }
        }

        #endregion AWS Voice

        #region Chatter

        /// <summary>
        /// Picks the ATC chatter folder. On OK the chosen path goes into the label, the chatter
        /// regions are rebuilt, and the default region combo is given
        /// AppSettings.DefaultChatterRegionSource again.
        /// </summary>
        private void btnSetATCChatterFolder_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();

            // Unlike the weather pickers, SelectedPath is set without an empty check, so the
            // dialog opens at whatever AppSettings.ChatterFolderName holds.
            folderDlg.SelectedPath = AppSettings.ChatterFolderName;
            folderDlg.ShowNewFolderButton = true;

            System.Windows.Forms.DialogResult result = folderDlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.lblChatterFolder.Content = folderDlg.SelectedPath;
                // The combo's ItemsSource is reassigned after PopulateChatterRegions has run, so
                // it points at whatever source that call leaves in DefaultChatterRegionSource.
                AppSettings.PopulateChatterRegions();
                this.comboDefaultChatterRegion.ItemsSource = AppSettings.DefaultChatterRegionSource;
            }

            folderDlg.Dispose();
        }

        /// <summary>
        /// Only the chatter label is emptied; the region list and the combo keep their current
        /// items.
        /// </summary>
        private void btnClearATCChatterFolder_Click(object sender, RoutedEventArgs e)
        {
            this.lblChatterFolder.Content = "";
        }

        #endregion Chatter

        /// <summary>
        /// Empties the conversation file label and changes no setting here.
        /// </summary>
        private void btnConversationTextFilePathClear_Click(object sender, RoutedEventArgs e)
        {
            this.lblConversationTextFilePath.Content = "";
        }

        /// <summary>
        /// Chooses a file for the conversation text through a Save dialog, so the user can name a
        /// file that does not exist yet. On OK the full path goes into the label only.
        /// </summary>
        private void btnConversationTextFilePath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDlg = new System.Windows.Forms.SaveFileDialog();

            // CheckPathExists makes the dialog refuse a name whose folder does not exist.
            saveFileDlg.CheckPathExists = true;

            // The current name is offered only when that file already exists on disk; otherwise
            // the dialog opens without a preset name.
            if (!string.IsNullOrEmpty(AppSettings.ConversationTextFileName) && File.Exists(AppSettings.ConversationTextFileName))
            {
                saveFileDlg.FileName = AppSettings.ConversationTextFileName;
            }

            DialogResult result = saveFileDlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.lblConversationTextFilePath.Content = saveFileDlg.FileName;
            }

            saveFileDlg.Dispose();
        }

        #region Tones

        /// <summary>
        /// The three tone buttons each play one SoundMgr tone, so the user can hear it from the
        /// settings page.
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

        #endregion Tones 

        /// <summary>
        /// Fills the joystick and hot key labels for all six actions from AppSettings each time the
        /// panel loads. Loaded can fire again when the control is re-added to the visual tree, so
        /// the labels are redrawn then too.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadPTTJoystickSettings();
            LoadPTTHotKeySettings();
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
        }

        /// <summary>
        /// Redraws all six joystick name labels. A label gets its GUID suffix when
        /// AppSettings.ShowJoystickGUID is true and that action has a non-empty GUID string.
        /// </summary>
        private void chkShowJoystickGUID_Checked(object sender, RoutedEventArgs e)
        {
            // IsLoaded is false while the XAML is being built and before UserControl_Loaded runs,
            // so a check state set there changes nothing; the Load* methods draw the labels once
            // the panel has loaded.
            if (this.IsLoaded)
            {
                this.lblCopilotSpeakJoystickDeviceName.Content = AppSettings.CopilotSpeakJoyName;
                // The suffix follows AppSettings.ShowJoystickGUID, not this checkbox directly. A
                // joystick named Stick shows as "Stick  {" + its GUID string + "}", with two
                // spaces before the brace.
                if (AppSettings.ShowJoystickGUID && !string.IsNullOrEmpty(AppSettings.CopilotSpeakJoyGUIDStr))
                {
                    this.lblCopilotSpeakJoystickDeviceName.Content += "  {" + AppSettings.CopilotSpeakJoyGUIDStr + "}";
                }

                this.lblIdentJoystickDeviceName.Content = AppSettings.IdentJoyName;
                if (AppSettings.ShowJoystickGUID && !string.IsNullOrEmpty(AppSettings.IdentJoyGUIDStr))
                {
                    this.lblIdentJoystickDeviceName.Content += "  {" + AppSettings.IdentJoyGUIDStr + "}";
                }

                this.lblPlayChatterJoystickDeviceName.Content = AppSettings.PlayChatterJoyName;
                if (AppSettings.ShowJoystickGUID && !string.IsNullOrEmpty(AppSettings.PlayChatterJoyGUIDStr))
                {
                    this.lblPlayChatterJoystickDeviceName.Content += "  {" + AppSettings.PlayChatterJoyGUIDStr + "}";
                }

                this.lblPTTJoystickDeviceName.Content = AppSettings.PTTJoyName;
                if (AppSettings.ShowJoystickGUID && !string.IsNullOrEmpty(AppSettings.PTTJoyGUIDStr))
                {
                    this.lblPTTJoystickDeviceName.Content += "  {" + AppSettings.PTTJoyGUIDStr + "}";
                }

                this.lblXPDRModeJoystickDeviceName.Content = AppSettings.XPDRModeJoyName;
                if (AppSettings.ShowJoystickGUID && !string.IsNullOrEmpty(AppSettings.XPDRModeJoyGUIDStr))
                {
                    this.lblXPDRModeJoystickDeviceName.Content += "  {" + AppSettings.XPDRModeJoyGUIDStr + "}";
                }

                this.lblMinimizeJoystickDeviceName.Content = AppSettings.MinimizeJoyName;
                if (AppSettings.ShowJoystickGUID && !string.IsNullOrEmpty(AppSettings.MinimizeJoyGUIDStr))
                {
                    this.lblMinimizeJoystickDeviceName.Content += "  {" + AppSettings.MinimizeJoyGUIDStr + "}";
                }
            }
        }

        /// <summary>
        /// Resets the six joystick labels to the bare device names with no GUID suffix; it is
        /// guarded by IsLoaded for the same reason as the Checked handler.
        /// </summary>
        private void chkShowJoystickGUID_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded)
            {
                this.lblCopilotSpeakJoystickDeviceName.Content = AppSettings.CopilotSpeakJoyName;
                this.lblIdentJoystickDeviceName.Content = AppSettings.IdentJoyName;
                this.lblPlayChatterJoystickDeviceName.Content = AppSettings.PlayChatterJoyName;
                this.lblPTTJoystickDeviceName.Content = AppSettings.PTTJoyName;
                this.lblXPDRModeJoystickDeviceName.Content = AppSettings.XPDRModeJoyName;
                this.lblMinimizeJoystickDeviceName.Content = AppSettings.MinimizeJoyName;
            }
        }

        #region PTT Joystick
        /// <summary>
        /// Draws the PTT joystick device label. A non-empty PTTJoyName shows that name, with a GUID
        /// suffix when enabled; an empty name shows "Not Set".
        /// </summary>
        private void LoadPTTJoystickSettings()
        {
            _log.Info("Settings Panel LoadPTTJoystickSettings.  PTT Joystick Name: " + AppSettings.PTTJoyName);

            if (!string.IsNullOrEmpty(AppSettings.PTTJoyName))
            {
                this.lblPTTBtnNumber.Content = AppSettings.PTTBtnNum;

                this.lblPTTJoystickDeviceName.Content = AppSettings.PTTJoyName;

                // The GUID suffix needs both the display option and a non-empty PTTJoyGUIDStr, so
                // a device with no stored GUID shows only its name.
                if (AppSettings.ShowJoystickGUID && !string.IsNullOrEmpty(AppSettings.PTTJoyGUIDStr))
                {
                    this.lblPTTJoystickDeviceName.Content += "  {" + AppSettings.PTTJoyGUIDStr + "}";
                }
            }
            else
            {
                this.lblPTTBtnNumber.Content = "-1";
                this.lblPTTJoystickDeviceName.Content = "Not Set";
            }

            // This runs after both branches and replaces their button number, so the label always
            // shows PTTBtnNum as text. For example, with no joystick name and PTTBtnNum -1 it
            // shows "-1", and with PTTBtnNum 3 it shows "3".
            this.lblPTTBtnNumber.Content = AppSettings.PTTBtnNum.ToString();
        }

        /// <summary>
        /// Edits the PTT joystick button in a modal JoystickEdit that starts from the current
        /// button and device. Only a true dialog result changes settings.
        /// </summary>
        private void btnPTTBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit joyEdit = new JoystickEdit();

            // Places the editor 100 units below the main window's top and 750 units left of its
            // right edge, the same offset used for the data maintenance window.
            joyEdit.Top = this.mainWindow.Top + 100;
            joyEdit.Left = this.mainWindow.Left + this.mainWindow.Width - 750;
            // Pre-loads the current button and device GUID before Load, so the editor opens
            // showing the existing assignment.
            joyEdit.JoyBtnNum = AppSettings.PTTBtnNum;
            joyEdit.JoyInstanceGUID = AppSettings.PTTJoyGUID;
            joyEdit.Load();
            joyEdit.ShowDialog();

            // DialogResult is a nullable bool. Closing the editor without accepting leaves it
            // false or null, and every PTT setting stays unchanged.
            if (joyEdit.DialogResult == true)
            {
                AppSettings.PTTJoyName = joyEdit.JoyInstanceName;
                AppSettings.PTTBtnNum = joyEdit.JoyBtnNum;
                AppSettings.PTTJoyGUID = joyEdit.JoyInstanceGUID;

                // The label is redrawn before JoyStickMgr.InitPTTBtn runs, and InitPTTBtn runs
                // after the name, button and GUID are stored in AppSettings.
                LoadPTTJoystickSettings();

                JoyStickMgr.InitPTTBtn();

                // A button number of -1 means no button. Both a device name and a button of 0 or
                // more are needed to enable the checkbox and show the success message.
                if (!string.IsNullOrEmpty(AppSettings.PTTJoyName) && AppSettings.PTTBtnNum > -1)
                {
                    this.chkPTTBtnEnabled.IsChecked = true;
                    System.Windows.MessageBox.Show(this.mainWindow, "PTT Button Set Success");
                }
                else
                {
                    this.chkPTTBtnEnabled.IsChecked = false;
                }
            }
        }

        #endregion

        #region PTT Key
        /// <summary>
        /// Formats the PTT hot key as modifiers, a space, then the key. For example, mods "Control"
        /// and code "F1" give "Control F1", and mods "None" with code "F1" give just "F1".
        /// </summary>
        private void LoadPTTHotKeySettings()
        {
            // An empty key code or the text "None" both count as unset and show "Not Set".
            if (!string.IsNullOrEmpty(AppSettings.PTTKeyCode) && AppSettings.PTTKeyCode != "None")
            {
                lblPTTHotKey.Content = (AppSettings.PTTKeyMods == "None" ? "" : AppSettings.PTTKeyMods + " ") + AppSettings.PTTKeyCode;
            }
            else
            {
                lblPTTHotKey.Content = "Not Set";
            }
        }

        #endregion

        /// <summary>
        /// Resets the PTT joystick assignment in both the labels and AppSettings: button -1, empty
        /// name, empty GUID, disabled. JoyStickMgr is not called here.
        /// </summary>
        private void btnPTTBtnClear_Click(object sender, RoutedEventArgs e)
        {
            this.lblPTTBtnNumber.Content = "-1";
            this.lblPTTJoystickDeviceName.Content = "Not Set";
            this.chkPTTBtnEnabled.IsChecked = false;

            AppSettings.PTTBtnNum = -1;
            AppSettings.PTTJoyName = "";
            AppSettings.PTTJoyGUID = Guid.Empty;
            AppSettings.PTTJoystickBtnEnabled = false;
        }

        /// <summary>
        /// Edits the PTT hot key in a modal HotKeyEdit dialog placed at the same offset as the
        /// joystick editor.
        /// </summary>
        private void btnPTTHotKeyEditSet_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit hotKeyEditDialog = new HotKeyEdit();

            hotKeyEditDialog.Top = this.mainWindow.Top + 100;
            hotKeyEditDialog.Left = this.mainWindow.Left + this.mainWindow.Width - 750;

            // The current key and modifiers are passed to the dialog only when a key code is
            // stored. A cleared key is stored as "None", which is not empty, so the dialog is
            // still pre-filled then.
            if (!string.IsNullOrEmpty(AppSettings.PTTKeyCode))
            {
                hotKeyEditDialog.KeyCode = AppSettings.PTTKeyCode;
                hotKeyEditDialog.KeyModifiers = AppSettings.PTTKeyMods;
            }

            hotKeyEditDialog.ShowDialog();
            
            // Only an accepted dialog stores the new key and modifiers.
            if (hotKeyEditDialog.DialogResult == true)
            {
                AppSettings.PTTKeyMods = hotKeyEditDialog.KeyModifiers;
                AppSettings.PTTKeyCode = hotKeyEditDialog.KeyCode;

                // The enable checkbox follows whether the dialog returned a key code; an empty
                // code leaves the hot key disabled.
                if (string.IsNullOrEmpty(hotKeyEditDialog.KeyCode))
                {
                    chkPTTHotKeyEnabled.IsChecked = false;
                }
                else
                {
                    chkPTTHotKeyEnabled.IsChecked = true;
                }

                LoadPTTHotKeySettings();

                // Runs last, after AppSettings holds the new key and modifiers and the label has
                // been redrawn.
                HotKeyMgr.InitPTTKey();
            }
        }

        /// <summary>
        /// Clears the PTT hot key without asking HotKeyMgr for anything first. The XPDRMode,
        /// CopilotSpeak, PlayChatter and Minimize clear handlers act only when their HotKeyMgr
        /// deactivate call returns true.
        /// </summary>
        private void btnPTTHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            lblPTTHotKey.Content = "Not Set";
            AppSettings.PTTHotKeyEnabled = false;
            // Key.None and ModifierKeys.None convert to the text "None", which the
            // Load*HotKeySettings methods treat as unset.
            AppSettings.PTTKeyCode = System.Windows.Input.Key.None.ToString();
            AppSettings.PTTKeyMods = System.Windows.Input.ModifierKeys.None.ToString();
            this.chkPTTHotKeyEnabled.IsChecked = false;
        }

        #region Ident Joystick

        /// <summary>
        /// Same drawing rules as the PTT joystick label, using the Ident settings; the button label
        /// ends up showing IdentBtnNum as text in every case.
        /// </summary>
        private void LoadIdentJoystickSettings()
        {
            if (!string.IsNullOrEmpty(AppSettings.IdentJoyName))
            {
                this.lblIdentBtnNumber.Content = AppSettings.IdentBtnNum;

                 this.lblIdentJoystickDeviceName.Content = AppSettings.IdentJoyName;

                 if (AppSettings.ShowJoystickGUID && !string.IsNullOrEmpty(AppSettings.IdentJoyGUIDStr))
                 {
                     this.lblIdentJoystickDeviceName.Content += "  {" + AppSettings.IdentJoyGUIDStr + "}";
                 }
            }
            else
            {
                this.lblIdentBtnNumber.Content = "-1";
                this.lblIdentJoystickDeviceName.Content = "Not Set";
            }

            this.lblIdentBtnNumber.Content = AppSettings.IdentBtnNum.ToString();
        }

        /// <summary>
        /// Ident editor flow. Unlike PTT, the enable checkbox is set before the label is redrawn
        /// and before JoyStickMgr.InitIdentBtn, and the same test is repeated afterwards to pick
        /// the success message.
        /// </summary>
        private void btnIdentBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit joyEdit = new JoystickEdit();

            joyEdit.Top = this.mainWindow.Top + 100;
            joyEdit.Left = this.mainWindow.Left + this.mainWindow.Width - 750;
            joyEdit.JoyBtnNum = AppSettings.IdentBtnNum;
            joyEdit.JoyInstanceGUID = AppSettings.IdentJoyGUID;
            joyEdit.Load();
            joyEdit.ShowDialog();

            if (joyEdit.DialogResult == true)
            {
                AppSettings.IdentJoyName = joyEdit.JoyInstanceName;
                AppSettings.IdentJoyGUID = joyEdit.JoyInstanceGUID;
                AppSettings.IdentBtnNum = joyEdit.JoyBtnNum;
                
                // A device name plus a button number of 0 or more enables the checkbox; -1 or an
                // empty name disables it.
                if (!string.IsNullOrEmpty(AppSettings.IdentJoyName) && AppSettings.IdentBtnNum > -1)
                {
                    this.chkIdentBtnEnabled.IsChecked = true;
                }
                else
                {
                    this.chkIdentBtnEnabled.IsChecked = false;
                }

                LoadIdentJoystickSettings();

                // Called after the new Ident name, GUID and button are stored in AppSettings.
                JoyStickMgr.InitIdentBtn();

                if (!string.IsNullOrEmpty(AppSettings.IdentJoyName) && AppSettings.IdentBtnNum > -1)
                {
                    System.Windows.MessageBox.Show(this.mainWindow, "Ident Button Set Success");
                }
                else
                {
                    this.chkIdentBtnEnabled.IsChecked = false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Same formatting as the PTT hot key label, for example "Shift F2", or just the key when
        /// the modifiers are "None".
        /// </summary>
        private void LoadIdentHotKeySettings()
        {
            if (!string.IsNullOrEmpty(AppSettings.IdentKeyCode) && AppSettings.IdentKeyCode != "None")
            {
                lblIdentHotKey.Content = (AppSettings.IdentKeyMods == "None" ? "" : AppSettings.IdentKeyMods + " ") + AppSettings.IdentKeyCode;
            }
            else
            {
                lblIdentHotKey.Content = "Not Set";
            }
        }

        /// <summary>
        /// Resets the Ident joystick assignment to button -1, an empty name and an empty GUID, and
        /// disables it, without calling JoyStickMgr.
        /// </summary>
        private void btnIdentBtnClear_Click(object sender, RoutedEventArgs e)
        {
            this.lblIdentBtnNumber.Content = "-1";
            this.lblIdentJoystickDeviceName.Content = "Not Set";
            this.chkIdentBtnEnabled.IsChecked = false;
            
            AppSettings.IdentBtnNum = -1;
            AppSettings.IdentJoyName = "";
            AppSettings.IdentJoyGUID = Guid.Empty;
            AppSettings.IdentJoystickBtnEnabled = false;
        }

        /// <summary>
        /// Same flow as the PTT hot key editor, applied to the Ident settings and
        /// HotKeyMgr.InitIdentKey.
        /// </summary>
        private void btnIdentHotKeyEditSet_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit hotKeyEditDialog = new HotKeyEdit();

            hotKeyEditDialog.Top = this.mainWindow.Top + 100;
            hotKeyEditDialog.Left = this.mainWindow.Left + this.mainWindow.Width - 750;

            if (!string.IsNullOrEmpty(AppSettings.IdentKeyCode))
            {
                hotKeyEditDialog.KeyCode = AppSettings.IdentKeyCode;
                hotKeyEditDialog.KeyModifiers = AppSettings.IdentKeyMods;
            }

            hotKeyEditDialog.ShowDialog();
            
            if (hotKeyEditDialog.DialogResult == true)
            {
                AppSettings.IdentKeyMods = hotKeyEditDialog.KeyModifiers;
                AppSettings.IdentKeyCode = hotKeyEditDialog.KeyCode;

                if (string.IsNullOrEmpty(hotKeyEditDialog.KeyCode))
                {
                    chkIdentHotKeyEnabled.IsChecked = false;
                }
                else
                {
                    chkIdentHotKeyEnabled.IsChecked = true;
                }

                LoadIdentHotKeySettings();

                HotKeyMgr.InitIdentKey();
            }
        }

        /// <summary>
        /// Clears the Ident hot key unconditionally, storing "None" for both the key and the
        /// modifiers, as the PTT clear handler does.
        /// </summary>
        private void btnIdentHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            lblIdentHotKey.Content = "Not Set";
            AppSettings.IdentHotKeyEnabled = false;
            AppSettings.IdentKeyCode = System.Windows.Input.Key.None.ToString();
            AppSettings.IdentKeyMods = System.Windows.Input.ModifierKeys.None.ToString();
            this.chkIdentHotKeyEnabled.IsChecked = false;
        }

        /// <summary>
        /// XPDRMode joystick editor, with the same flow as Ident: the checkbox is set, the label
        /// redrawn, JoyStickMgr.InitXPDRModeBtn called, and then the message or an uncheck.
        /// </summary>
        private void btnXPDRModeBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit joyEdit = new JoystickEdit();

            joyEdit.Top = this.mainWindow.Top + 100;
            joyEdit.Left = this.mainWindow.Left + this.mainWindow.Width - 750;
            joyEdit.JoyBtnNum = AppSettings.XPDRModeBtnNum;
            joyEdit.JoyInstanceGUID = AppSettings.XPDRModeJoyGUID;
            joyEdit.Load();
            joyEdit.ShowDialog();

            if (joyEdit.DialogResult == true)
            {
                AppSettings.XPDRModeJoyName = joyEdit.JoyInstanceName;
                AppSettings.XPDRModeJoyGUID = joyEdit.JoyInstanceGUID;
                AppSettings.XPDRModeBtnNum = joyEdit.JoyBtnNum;

                if (!string.IsNullOrEmpty(AppSettings.XPDRModeJoyName) && AppSettings.XPDRModeBtnNum > -1)
                {
                    this.chkXPDRModeBtnEnabled.IsChecked = true;
                }
                else
                {
                    this.chkXPDRModeBtnEnabled.IsChecked = false;
                }

                LoadXPDRModeJoystickSettings();

                JoyStickMgr.InitXPDRModeBtn();

                if (!string.IsNullOrEmpty(AppSettings.XPDRModeJoyName) && AppSettings.XPDRModeBtnNum > -1)
                {
                    System.Windows.MessageBox.Show(this.mainWindow, "XPDRMode Button Set Success");
                }
                else
                {
                    this.chkXPDRModeBtnEnabled.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Resets the XPDRMode joystick button, name and GUID to their unset values and disables
        /// it.
        /// </summary>
        private void btnXPDRModeBtnClear_Click(object sender, RoutedEventArgs e)
        {
            this.lblXPDRModeBtnNumber.Content = "-1";
            this.lblXPDRModeJoystickDeviceName.Content = "Not Set";
            this.chkXPDRModeBtnEnabled.IsChecked = false;
            
            AppSettings.XPDRModeBtnNum = -1;
            AppSettings.XPDRModeJoyName = "";
            AppSettings.XPDRModeJoyGUID = Guid.Empty;
            AppSettings.XPDRModeJoystickBtnEnabled = false;
        }

        /// <summary>
        /// Same key label formatting as the other actions; an empty code or "None" shows "Not Set".
        /// </summary>
        private void LoadXPDRModeHotKeySettings()
        {
            if (!string.IsNullOrEmpty(AppSettings.XPDRModeKeyCode) && AppSettings.XPDRModeKeyCode != "None")
            {
                lblXPDRModeHotKey.Content = (AppSettings.XPDRModeKeyMods == "None" ? "" : AppSettings.XPDRModeKeyMods + " ") + AppSettings.XPDRModeKeyCode;
            }
            else
            {
                lblXPDRModeHotKey.Content = "Not Set";
            }
        }

        /// <summary>
        /// Same drawing rules as the other joystick labels; the final line leaves the button label
        /// showing XPDRModeBtnNum as text.
        /// </summary>
        private void LoadXPDRModeJoystickSettings()
        {
            if (!string.IsNullOrEmpty(AppSettings.XPDRModeJoyName))
            {
                this.lblXPDRModeBtnNumber.Content = AppSettings.XPDRModeBtnNum;

                this.lblXPDRModeJoystickDeviceName.Content = AppSettings.XPDRModeJoyName;
                if (AppSettings.ShowJoystickGUID && !string.IsNullOrEmpty(AppSettings.XPDRModeJoyGUIDStr))
                {
                    this.lblXPDRModeJoystickDeviceName.Content += "  {" + AppSettings.XPDRModeJoyGUIDStr + "}";
                }
            }
            else
            {
                this.lblXPDRModeBtnNumber.Content = "-1";
                this.lblXPDRModeJoystickDeviceName.Content = "Not Set";
            }

            this.lblXPDRModeBtnNumber.Content = AppSettings.XPDRModeBtnNum.ToString();
        }

        /// <summary>
        /// Edits the XPDRMode hot key. Unlike the PTT editor, the enable test reads
        /// AppSettings.XPDRModeKeyCode after it has been stored, and it is checked again after
        /// HotKeyMgr.InitXPDRModeKey.
        /// </summary>
        private void btnXPDRModeHotKeyEdit_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit hotKeyEditDialog = new HotKeyEdit();

            hotKeyEditDialog.Top = this.mainWindow.Top + 100;
            hotKeyEditDialog.Left = this.mainWindow.Left + this.mainWindow.Width - 750;

            if (!string.IsNullOrEmpty(AppSettings.XPDRModeKeyCode))
            {
                hotKeyEditDialog.KeyCode = AppSettings.XPDRModeKeyCode;
                hotKeyEditDialog.KeyModifiers = AppSettings.XPDRModeKeyMods;
            }

            hotKeyEditDialog.ShowDialog();
            
            if (hotKeyEditDialog.DialogResult == true)
            {
                AppSettings.XPDRModeKeyMods = hotKeyEditDialog.KeyModifiers;
                AppSettings.XPDRModeKeyCode = hotKeyEditDialog.KeyCode;

                if (string.IsNullOrEmpty(AppSettings.XPDRModeKeyCode))
                {
                    chkXPDRModeHotKeyEnabled.IsChecked = false;
                }
                else
                {
                    chkXPDRModeHotKeyEnabled.IsChecked = true;
                }
                
                LoadXPDRModeHotKeySettings();

                HotKeyMgr.InitXPDRModeKey();

                if (string.IsNullOrEmpty(hotKeyEditDialog.KeyCode))
                {
                    chkXPDRModeHotKeyEnabled.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Settings are cleared only when HotKeyMgr.DeactivateXPDRModeKey returns true; a false
        /// result leaves the label, the key and the checkbox as they were.
        /// </summary>
        private void btnXPDRModeHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            if (HotKeyMgr.DeactivateXPDRModeKey())
            {
                lblXPDRModeHotKey.Content = "Not Set";
                AppSettings.XPDRModeHotKeyEnabled = false;
                AppSettings.XPDRModeKeyCode = System.Windows.Input.Key.None.ToString();
                AppSettings.XPDRModeKeyMods = System.Windows.Input.ModifierKeys.None.ToString();
                this.chkXPDRModeHotKeyEnabled.IsChecked = false;
            }
        }

        /// <summary>
        /// CLR wrapper over the dependency property; reads and writes go through GetValue and
        /// SetValue, so bindings and the "Not Set" default apply.
        /// </summary>
        public string XPDRModeKeyString
        {
            get { return (string)GetValue(XPDRModeKeyStringProperty); }
            set { SetValue(XPDRModeKeyStringProperty, value); }
        }

        /// <summary>
        /// A plain auto-property, separate from the dependency property above; setting it raises no
        /// change notification.
        /// </summary>
        public string XPDRModeKeyStr { get; set; }

        #region CopilotSpeak Joystick

        /// <summary>
        /// CopilotSpeak joystick editor, following the same steps as Ident and XPDRMode but ending
        /// in JoyStickMgr.InitCopilotSpeakBtn.
        /// </summary>
        private void btnCopilotSpeakBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit joyEdit = new JoystickEdit();

            joyEdit.Top = this.mainWindow.Top + 100;
            joyEdit.Left = this.mainWindow.Left + this.mainWindow.Width - 750;
            joyEdit.JoyBtnNum = AppSettings.CopilotSpeakBtnNum;
            joyEdit.JoyInstanceGUID = AppSettings.CopilotSpeakJoyGUID;
            joyEdit.Load();
            joyEdit.ShowDialog();

            if (joyEdit.DialogResult == true)
            {
                AppSettings.CopilotSpeakJoyName = joyEdit.JoyInstanceName;
                AppSettings.CopilotSpeakBtnNum = joyEdit.JoyBtnNum;
                AppSettings.CopilotSpeakJoyGUID = joyEdit.JoyInstanceGUID;

                if (!string.IsNullOrEmpty(AppSettings.CopilotSpeakJoyName) && AppSettings.CopilotSpeakBtnNum > -1)
                {
                    this.chkCopilotSpeakBtnEnabled.IsChecked = true;
                }
                else
                {
                    this.chkCopilotSpeakBtnEnabled.IsChecked = false;
                }

                LoadCopilotSpeakJoystickSettings();

                JoyStickMgr.InitCopilotSpeakBtn();

                if (!string.IsNullOrEmpty(AppSettings.CopilotSpeakJoyName) && AppSettings.CopilotSpeakBtnNum > -1)
                {
                    System.Windows.MessageBox.Show(this.mainWindow, "CopilotSpeak Button Set Success");
                }
                else
                {
                    this.chkCopilotSpeakBtnEnabled.IsChecked = false;
                }

            }
        }

        /// <summary>
        /// Resets the CopilotSpeak joystick assignment to button -1, an empty name, an empty GUID
        /// and disabled.
        /// </summary>
        private void btnCopilotSpeakBtnClear_Click(object sender, RoutedEventArgs e)
        {
            this.lblCopilotSpeakBtnNumber.Content = "-1";
            this.lblCopilotSpeakJoystickDeviceName.Content = "Not Set";
            this.chkCopilotSpeakBtnEnabled.IsChecked = false;

            AppSettings.CopilotSpeakBtnNum = -1;
            AppSettings.CopilotSpeakJoyName = "";
            AppSettings.CopilotSpeakJoyGUID = Guid.Empty;
            AppSettings.CopilotSpeakJoystickBtnEnabled = false;
        }

        /// <summary>
        /// Same key label formatting, with "Not Set" for an empty code or "None".
        /// </summary>
        private void LoadCopilotSpeakHotKeySettings()
        {
            if (!string.IsNullOrEmpty(AppSettings.CopilotSpeakKeyCode) && AppSettings.CopilotSpeakKeyCode != "None")
            {
                lblCopilotSpeakHotKey.Content = (AppSettings.CopilotSpeakKeyMods == "None" ? "" : AppSettings.CopilotSpeakKeyMods + " ") + AppSettings.CopilotSpeakKeyCode;
            }
            else
            {
                lblCopilotSpeakHotKey.Content = "Not Set";
            }
        }

        /// <summary>
        /// Same joystick label rules; the button label ends up showing CopilotSpeakBtnNum as text
        /// in both branches.
        /// </summary>
        private void LoadCopilotSpeakJoystickSettings()
        {
            if (!string.IsNullOrEmpty(AppSettings.CopilotSpeakJoyName))
            {
                this.lblCopilotSpeakBtnNumber.Content = AppSettings.CopilotSpeakBtnNum;

                this.lblCopilotSpeakJoystickDeviceName.Content = AppSettings.CopilotSpeakJoyName;
                if (AppSettings.ShowJoystickGUID && !string.IsNullOrEmpty(AppSettings.CopilotSpeakJoyGUIDStr))
                {
                    this.lblCopilotSpeakJoystickDeviceName.Content += "  {" + AppSettings.CopilotSpeakJoyGUIDStr + "}";
                }
            }
            else
            {
                this.lblCopilotSpeakBtnNumber.Content = "-1";
                this.lblCopilotSpeakJoystickDeviceName.Content = "Not Set";
            }

            this.lblCopilotSpeakBtnNumber.Content = AppSettings.CopilotSpeakBtnNum.ToString();
        }

        /// <summary>
        /// Same hot key editor flow as PTT; the enable checkbox follows the dialog's key code, and
        /// HotKeyMgr.InitCopilotSpeakKey runs last.
        /// </summary>
        private void btnCopilotSpeakHotKeyEdit_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit hotKeyEditDialog = new HotKeyEdit();

            hotKeyEditDialog.Top = this.mainWindow.Top + 100;
            hotKeyEditDialog.Left = this.mainWindow.Left + this.mainWindow.Width - 750;

            if (!string.IsNullOrEmpty(AppSettings.CopilotSpeakKeyCode))
            {
                hotKeyEditDialog.KeyCode = AppSettings.CopilotSpeakKeyCode;
                hotKeyEditDialog.KeyModifiers = AppSettings.CopilotSpeakKeyMods;
            }

            hotKeyEditDialog.ShowDialog();
            
            if (hotKeyEditDialog.DialogResult == true)
            {
                AppSettings.CopilotSpeakKeyMods = hotKeyEditDialog.KeyModifiers;
                AppSettings.CopilotSpeakKeyCode = hotKeyEditDialog.KeyCode;

                if (string.IsNullOrEmpty(hotKeyEditDialog.KeyCode))
                {
                    chkCopilotSpeakHotKeyEnabled.IsChecked = false;
                }
                else
                {
                    chkCopilotSpeakHotKeyEnabled.IsChecked = true;
                }

                LoadCopilotSpeakHotKeySettings();

                HotKeyMgr.InitCopilotSpeakKey();

            }
        }

        /// <summary>
        /// Acts only when HotKeyMgr.DeactivateCopilotSpeakKey returns true; on false, nothing on
        /// the panel or in AppSettings changes.
        /// </summary>
        private void btnCopilotSpeakHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            if (HotKeyMgr.DeactivateCopilotSpeakKey())
            {
                lblCopilotSpeakHotKey.Content = "Not Set";
                AppSettings.CopilotSpeakHotKeyEnabled = false;
                AppSettings.CopilotSpeakKeyCode = System.Windows.Input.Key.None.ToString();
                AppSettings.CopilotSpeakKeyMods = System.Windows.Input.ModifierKeys.None.ToString();
                this.chkCopilotSpeakHotKeyEnabled.IsChecked = false;
            }
        }

        /// <summary>
        /// CLR wrapper over CopilotSpeakKeyStringProperty; it reads the registered default "Not
        /// Set" until a value is set.
        /// </summary>
        public string CopilotSpeakKeyString
        {
            get { return (string)GetValue(CopilotSpeakKeyStringProperty); }
            set { SetValue(CopilotSpeakKeyStringProperty, value); }
        }

        /// <summary>
        /// Plain auto-property with no link to the dependency property above.
        /// </summary>
        public string CopilotSpeakKeyStr { get; set; }
        #endregion

        #region PlayChatter Joystick

        /// <summary>
        /// PlayChatter joystick editor, with the same flow: store the values, set the checkbox,
        /// redraw, call JoyStickMgr.InitPlayChatterBtn, then confirm or uncheck.
        /// </summary>
        private void btnPlayChatterBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit joyEdit = new JoystickEdit();

            joyEdit.Top = this.mainWindow.Top + 100;
            joyEdit.Left = this.mainWindow.Left + this.mainWindow.Width - 750;
            joyEdit.JoyBtnNum = AppSettings.PlayChatterBtnNum;
            joyEdit.JoyInstanceGUID = AppSettings.PlayChatterJoyGUID;
            joyEdit.Load();
            joyEdit.ShowDialog();

            if (joyEdit.DialogResult == true)
            {
                AppSettings.PlayChatterJoyName = joyEdit.JoyInstanceName;
                AppSettings.PlayChatterBtnNum = joyEdit.JoyBtnNum;
                AppSettings.PlayChatterJoyGUID = joyEdit.JoyInstanceGUID;

                if (!string.IsNullOrEmpty(AppSettings.PlayChatterJoyName) && AppSettings.PlayChatterBtnNum > -1)
                {
                    this.chkPlayChatterBtnEnabled.IsChecked = true;
                }
                else
                {
                    this.chkPlayChatterBtnEnabled.IsChecked = false;
                }

                LoadPlayChatterJoystickSettings();

                JoyStickMgr.InitPlayChatterBtn();

                if (!string.IsNullOrEmpty(AppSettings.PlayChatterJoyName) && AppSettings.PlayChatterBtnNum > -1)
                {
                    System.Windows.MessageBox.Show(this.mainWindow, "PlayChatter Button Set Success");
                }
                else
                {
                    this.chkPlayChatterBtnEnabled.IsChecked = false;
                }

            }
        }

        /// <summary>
        /// Resets the PlayChatter joystick assignment to its unset values and disables it.
        /// </summary>
        private void btnPlayChatterBtnClear_Click(object sender, RoutedEventArgs e)
        {
            this.lblPlayChatterBtnNumber.Content = "-1";
            this.lblPlayChatterJoystickDeviceName.Content = "Not Set";
            this.chkPlayChatterBtnEnabled.IsChecked = false;

            AppSettings.PlayChatterBtnNum = -1;
            AppSettings.PlayChatterJoyName = "";
            AppSettings.PlayChatterJoyGUID = Guid.Empty;
            AppSettings.PlayChatterJoystickBtnEnabled = false;
        }

        /// <summary>
        /// Same hot key label formatting as the other actions.
        /// </summary>
        private void LoadPlayChatterHotKeySettings()
        {
            if (!string.IsNullOrEmpty(AppSettings.PlayChatterKeyCode) && AppSettings.PlayChatterKeyCode != "None")
            {
                lblPlayChatterHotKey.Content = (AppSettings.PlayChatterKeyMods == "None" ? "" : AppSettings.PlayChatterKeyMods + " ") + AppSettings.PlayChatterKeyCode;
            }
            else
            {
                lblPlayChatterHotKey.Content = "Not Set";
            }
        }

        /// <summary>
        /// Same joystick label rules; PlayChatterBtnNum is shown as text after either branch.
        /// </summary>
        private void LoadPlayChatterJoystickSettings()
        {
            if (!string.IsNullOrEmpty(AppSettings.PlayChatterJoyName))
            {
                this.lblPlayChatterBtnNumber.Content = AppSettings.PlayChatterBtnNum;

                this.lblPlayChatterJoystickDeviceName.Content = AppSettings.PlayChatterJoyName;
                
                if (AppSettings.ShowJoystickGUID && !string.IsNullOrEmpty(AppSettings.PlayChatterJoyGUIDStr))
                {
                    this.lblPlayChatterJoystickDeviceName.Content += "  {" + AppSettings.PlayChatterJoyGUIDStr + "}";
                }
            }
            else
            {
                this.lblPlayChatterBtnNumber.Content = "-1";
                this.lblPlayChatterJoystickDeviceName.Content = "Not Set";
            }

            this.lblPlayChatterBtnNumber.Content = AppSettings.PlayChatterBtnNum.ToString();
        }

        /// <summary>
        /// Like the XPDRMode editor, the enable test reads the stored
        /// AppSettings.PlayChatterKeyCode rather than the dialog's value.
        /// </summary>
        private void btnPlayChatterHotKeyEdit_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit hotKeyEditDialog = new HotKeyEdit();

            hotKeyEditDialog.Top = this.mainWindow.Top + 100;
            hotKeyEditDialog.Left = this.mainWindow.Left + this.mainWindow.Width - 750;

            if (!string.IsNullOrEmpty(AppSettings.PlayChatterKeyCode))
            {
                hotKeyEditDialog.KeyCode = AppSettings.PlayChatterKeyCode;
                hotKeyEditDialog.KeyModifiers = AppSettings.PlayChatterKeyMods;
            }

            hotKeyEditDialog.ShowDialog();
            
            if (hotKeyEditDialog.DialogResult == true)
            {
                AppSettings.PlayChatterKeyMods = hotKeyEditDialog.KeyModifiers;
                AppSettings.PlayChatterKeyCode = hotKeyEditDialog.KeyCode;

                if (string.IsNullOrEmpty(AppSettings.PlayChatterKeyCode))
                {
                    chkPlayChatterHotKeyEnabled.IsChecked = false;
                }
                else
                {
                    chkPlayChatterHotKeyEnabled.IsChecked = true;
                }

                LoadPlayChatterHotKeySettings();

                HotKeyMgr.InitPlayChatterKey();
            }
        }

        /// <summary>
        /// Clears only after HotKeyMgr.DeactivatePlayChatterKey returns true.
        /// </summary>
        private void btnPlayChatterHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            if (HotKeyMgr.DeactivatePlayChatterKey())
            {
                lblPlayChatterHotKey.Content = "Not Set";
                AppSettings.PlayChatterHotKeyEnabled = false;
                AppSettings.PlayChatterKeyCode = System.Windows.Input.Key.None.ToString();
                AppSettings.PlayChatterKeyMods = System.Windows.Input.ModifierKeys.None.ToString();
                this.chkPlayChatterHotKeyEnabled.IsChecked = false;
            }
        }

        /// <summary>
        /// Plain auto-property; this action has no matching dependency property in the class.
        /// </summary>
        public string PlayChatterKeyStr { get; set; }

        #endregion

        #region Minimize Joystick

        /// <summary>
        /// Minimize joystick editor, ordered like PTT: the label is redrawn and
        /// JoyStickMgr.InitMinimizeBtn called before the checkbox is set and the success message
        /// shown.
        /// </summary>
        private void btnMinimizeBtnEditSet_Click(object sender, RoutedEventArgs e)
        {
            JoystickEdit joyEdit = new JoystickEdit();

            joyEdit.Top = this.mainWindow.Top + 100;
            joyEdit.Left = this.mainWindow.Left + this.mainWindow.Width - 750;
            joyEdit.JoyBtnNum = AppSettings.MinimizeBtnNum;
            joyEdit.JoyInstanceGUID = AppSettings.MinimizeJoyGUID;
            joyEdit.Load();
            joyEdit.ShowDialog();

            if (joyEdit.DialogResult == true)
            {
                AppSettings.MinimizeJoyName = joyEdit.JoyInstanceName;
                AppSettings.MinimizeBtnNum = joyEdit.JoyBtnNum;
                AppSettings.MinimizeJoyGUID = joyEdit.JoyInstanceGUID;

                LoadMinimizeJoystickSettings();

                JoyStickMgr.InitMinimizeBtn();

                // Both a device name and a button of 0 or more are required; otherwise the
                // checkbox is cleared and no message appears.
                if (!string.IsNullOrEmpty(AppSettings.MinimizeJoyName) && AppSettings.MinimizeBtnNum > -1)
                {
                    this.chkMinimizeBtnEnabled.IsChecked = true;
                    System.Windows.MessageBox.Show(this.mainWindow, "Minimize Button Set Success");
                }
                else
                {
                    this.chkMinimizeBtnEnabled.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Resets the Minimize joystick assignment to button -1, an empty name and an empty GUID,
        /// and disables it.
        /// </summary>
        private void btnMinimizeBtnClear_Click(object sender, RoutedEventArgs e)
        {
            this.lblMinimizeBtnNumber.Content = "-1";
            this.lblMinimizeJoystickDeviceName.Content = "Not Set";
            this.chkMinimizeBtnEnabled.IsChecked = false;
            
            AppSettings.MinimizeBtnNum = -1;
            AppSettings.MinimizeJoyName = "";
            AppSettings.MinimizeJoyGUID = Guid.Empty;
            AppSettings.MinimizeJoystickBtnEnabled = false;
        }

        /// <summary>
        /// Same formatting as the other hot key labels, for example "Alt M", or "Not Set" when the
        /// code is empty or "None".
        /// </summary>
        private void LoadMinimizeHotKeySettings()
        {
            if (!string.IsNullOrEmpty(AppSettings.MinimizeKeyCode) && AppSettings.MinimizeKeyCode != "None")
            {
                lblMinimizeHotKey.Content = (AppSettings.MinimizeKeyMods == "None" ? "" : AppSettings.MinimizeKeyMods + " ") + AppSettings.MinimizeKeyCode;
            }
            else
            {
                lblMinimizeHotKey.Content = "Not Set";
            }
        }

        /// <summary>
        /// Same joystick label rules; the button label ends up showing MinimizeBtnNum as text.
        /// </summary>
        private void LoadMinimizeJoystickSettings()
        {
            if (!string.IsNullOrEmpty(AppSettings.MinimizeJoyName))
            {
                this.lblMinimizeBtnNumber.Content = AppSettings.MinimizeBtnNum;

                this.lblMinimizeJoystickDeviceName.Content = AppSettings.MinimizeJoyName;

                if (AppSettings.ShowJoystickGUID && !string.IsNullOrEmpty(AppSettings.MinimizeJoyGUIDStr))
                {
                    this.lblMinimizeJoystickDeviceName.Content += "  {" + AppSettings.MinimizeJoyGUIDStr + "}";
                }
            }
            else
            {
                this.lblMinimizeBtnNumber.Content = "-1";
                this.lblMinimizeJoystickDeviceName.Content = "Not Set";
            }

            this.lblMinimizeBtnNumber.Content = AppSettings.MinimizeBtnNum.ToString();
        }

        /// <summary>
        /// Same flow as the PTT hot key editor, ending with HotKeyMgr.InitMinimizeKey after the new
        /// key is stored.
        /// </summary>
        private void btnMinimizeHotKeyEdit_Click(object sender, RoutedEventArgs e)
        {
            HotKeyEdit hotKeyEditDialog = new HotKeyEdit();

            hotKeyEditDialog.Top = this.mainWindow.Top + 100;
            hotKeyEditDialog.Left = this.mainWindow.Left + this.mainWindow.Width - 750;

            if (!string.IsNullOrEmpty(AppSettings.MinimizeKeyCode))
            {
                hotKeyEditDialog.KeyCode = AppSettings.MinimizeKeyCode;
                hotKeyEditDialog.KeyModifiers = AppSettings.MinimizeKeyMods;
            }

            hotKeyEditDialog.ShowDialog();
            
            if (hotKeyEditDialog.DialogResult == true)
            {
                AppSettings.MinimizeKeyMods = hotKeyEditDialog.KeyModifiers;
                AppSettings.MinimizeKeyCode = hotKeyEditDialog.KeyCode;

                if (string.IsNullOrEmpty(hotKeyEditDialog.KeyCode))
                {
                    chkMinimizeHotKeyEnabled.IsChecked = false;
                }
                else
                {
                    chkMinimizeHotKeyEnabled.IsChecked = true;
                }

                LoadMinimizeHotKeySettings();

                HotKeyMgr.InitMinimizeKey();
            }
        }

        /// <summary>
        /// Clears the Minimize hot key only when HotKeyMgr.DeactivateMinimizeKey returns true,
        /// storing "None" for the key and the modifiers.
        /// </summary>
        private void btnMinimizeHotKeyClear_Click(object sender, RoutedEventArgs e)
        {
            if (HotKeyMgr.DeactivateMinimizeKey())
            {
                lblMinimizeHotKey.Content = "Not Set";
                AppSettings.MinimizeHotKeyEnabled = false;
                AppSettings.MinimizeKeyCode = System.Windows.Input.Key.None.ToString();
                AppSettings.MinimizeKeyMods = System.Windows.Input.ModifierKeys.None.ToString();
                chkMinimizeHotKeyEnabled.IsChecked = false;
            }
        }

        #endregion

    }
}
