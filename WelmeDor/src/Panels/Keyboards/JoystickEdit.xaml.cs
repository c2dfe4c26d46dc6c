/*
 * Dialog that binds a joystick button to a device. Load lists the devices from SIMMgr.JoyStickMgr,
 * selects the one matching JoyInstanceGUID and starts a simJoystick whose press and release events
 * drive the capture. A button counts only when it is released after a recorded press, and picking
 * another device resets the button to -1. CanSetButton is raised through INotifyPropertyChanged
 * whenever the button or device GUID changes, and btnEditSet_Click applies the same test to
 * DialogResult.
 */
using NLog;
using P2ADataLinq;
using SharpDX.DirectInput;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WelmeDor.Panels.Keyboards
{
    /// <summary>
    /// Interaction logic for JoystickEdit.xaml
    /// </summary>
    public partial class JoystickEdit : Window, INotifyPropertyChanged
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Listener created in Load only when at least one device exists; until then it stays null,
        /// which the selection handler checks.
        /// </summary>
        private simJoystick mJoyStick = null;

        #region "Properties"

        /// <summary>
        /// Each setter raises only on a real change. JoyBtnNum and JoyInstanceGUID also raise
        /// CanSetButton, because that value is derived from them.
        /// </summary>
        public int JoyBtnNum { get { return _JoyBtnNum; } set { if (_JoyBtnNum != value) { _JoyBtnNum = value; RaisePropertyChanged("CanSetButton"); RaisePropertyChanged("JoyBtnNum"); } } }
        private int _JoyBtnNum;
        public int JoyIndex { get { return _joystickIndex; } set { if (_joystickIndex != value) { _joystickIndex = value; RaisePropertyChanged("JoyIndex"); } } }
        private int _joystickIndex;
        public string JoyInstanceName { get { return _joyInstName; } set { if (_joyInstName != value) { _joyInstName = value; RaisePropertyChanged("JoyInstanceName"); } } }
        private string _joyInstName;
        public Guid JoyInstanceGUID { get { return _joystickGUID; } set { if (_joystickGUID != value) { _joystickGUID = value; RaisePropertyChanged("CanSetButton"); RaisePropertyChanged("JoyInstanceGUID"); } } }
        private Guid _joystickGUID;

        #endregion "Properties"

        public ObservableCollection<string> JoystickDeviceNames = new ObservableCollection<string>();

        #region "Event Regitration"

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

            #endregion "Event Regitration"
        }

        public JoystickEdit()
        {
            InitializeComponent();
            Topmost = true;
        }

        internal void Load()
        {
            JoystickDeviceNames.Clear();
            // With the setting on, each entry is the name followed by the GUID in braces, which
            // the selection handler strips off again.
            if (P2ADataLinq.AppSettings.ShowJoystickGUID)
                SIMMgr.JoyStickMgr.JoystickDevices.ForEach(d => JoystickDeviceNames.Add(d.InstanceName + "{" + d.InstanceGuid.ToString()+"}"));
            else
            SIMMgr.JoyStickMgr.JoystickDevices.ForEach(j => JoystickDeviceNames.Add(j.InstanceName));
            if (JoystickDeviceNames.Count > 0)
            {
                comboJoystickDevices.ItemsSource = JoystickDeviceNames;
                if (JoyInstanceGUID != Guid.Empty)
                {
                    // Combo indexes match the device list because the names were added from it in
                    // the same order. An unknown GUID gives -1, which leaves nothing selected and
                    // the name unchanged.
                    comboJoystickDevices.SelectedIndex = SIMMgr.JoyStickMgr.JoystickDevices.FindIndex(d => d.InstanceGuid == JoyInstanceGUID);
                    if (comboJoystickDevices.SelectedItem != null)
                        JoyInstanceName = comboJoystickDevices.SelectedItem.ToString();
                }
                else comboJoystickDevices.SelectedIndex = -1;

                // Label for Joystick Button Number
                lblBtnNumber.Content = JoyBtnNum.ToString();
                
                mJoyStick = new simJoystick();
                if (JoyInstanceGUID != Guid.Empty)
                    mJoyStick.ActiveDeviceIndex = SIMMgr.JoyStickMgr.JoystickDevices.FindIndex(j => j.InstanceGuid == JoyInstanceGUID);
                // Removing each handler before adding it keeps it attached once.
                mJoyStick.ButtonPressed -= new simJoystick.ButtonPressedEventHandler(onJoystickBtnPressed);
                mJoyStick.ButtonPressed += new simJoystick.ButtonPressedEventHandler(onJoystickBtnPressed);
                mJoyStick.ButtonReleased -= new simJoystick.ButtonReleasedEventHandler(onJoystickBtnReleased);
                mJoyStick.ButtonReleased += new simJoystick.ButtonReleasedEventHandler(onJoystickBtnReleased);
            }
            // Raised even when there are no devices, so listeners re-read CanSetButton after every
            // load.
            RaisePropertyChanged("CanSetButton");
        }

        // this button release could be for a button we pressed before window opened
        private void onJoystickBtnReleased(object sender, JoystickButtonPressedEventArgs e)
        {
            Log.Info("Button Released: "+e.ButtonNumber.ToString() + " on " + e.Joystick.Information.InstanceName + "  {" + e.Joystick.Information.InstanceGuid +"}");
            // Commits only when the release matches the last recorded press. The value -1 means no
            // press was seen, so a button held down before the dialog opened is ignored. Pressing
            // 3 and then releasing 3 stores 3, along with the releasing device's name and GUID.
            if (_pressedBtnNum!=-1 && _pressedBtnNum == e.ButtonNumber)
            {
                JoyBtnNum = e.ButtonNumber;
                JoyInstanceName = e.Joystick.Information.InstanceName;
                JoyInstanceGUID = e.Joystick.Information.InstanceGuid;
                // The label is set through the application dispatcher so the control is touched on
                // the UI thread.
                Application.Current.Dispatcher.Invoke(() => lblBtnNumber.Content = JoyBtnNum);
                RaisePropertyChanged("CanSetButton");
            }
        }

        /// <summary>
        /// Last button number reported as pressed; -1 until the first press.
        /// </summary>
        private int _pressedBtnNum = -1;
        private void onJoystickBtnPressed(object sender, JoystickButtonPressedEventArgs e)
        {
            Log.Info("Button Pressed: " + e.ButtonNumber.ToString() + " on " + e.Joystick.Information.InstanceName + "  {" + e.Joystick.Information.InstanceGuid + "}");
            _pressedBtnNum = e.ButtonNumber;
        }

        private void comboJoystickDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Log.Info("SettingsPanel.comboJoystickDevices_SelectionChanged");
            if (!IsInitialized || !this.IsVisible)
                return; // stop this happening when the window is loading for the first time.

            JoyIndex = comboJoystickDevices.SelectedIndex;
            if (null != mJoyStick)
            {
                // Switches the listener to the newly picked device and takes the GUID from it.
                mJoyStick.ActiveDeviceIndex = JoyIndex;
                JoyInstanceGUID = mJoyStick.JoyInstanceGuid;
                if (null != mJoyStick.ActiveJoystick)
                    JoyInstanceName = mJoyStick.ActiveJoystick.Information.InstanceName;
                else
                {
                    // Without an active joystick, the name comes from the combo text cut at the
                    // first "{", so "Pad{...}" becomes "Pad".
                    JoyInstanceName = comboJoystickDevices.SelectedItem.ToString();
                    if (JoyInstanceName.Contains("{"))
                        JoyInstanceName = JoyInstanceName.Substring(0, JoyInstanceName.IndexOf("{"));
                }
                    
            }
            // A button captured on the previous device no longer applies, so it is cleared and
            // CanSetButton becomes false.
            JoyBtnNum = -1;
            lblBtnNumber.Content = "-1";
            Log.Info("SettingsPanel.comboJoystickDevices_SelectionChanged Complete");
        }


        /// <summary>
        /// Set needs both a captured button (0 or more) and a known device GUID.
        /// </summary>
        public bool CanSetButton { get { return JoyBtnNum > -1 && JoyInstanceGUID != Guid.Empty; } }

        private void btnEditSet_Click(object sender, RoutedEventArgs e)
        {
            // Same test as CanSetButton, so clicking Set without a full binding closes the dialog
            // as cancelled.
            if (JoyInstanceGUID != Guid.Empty && JoyBtnNum > -1) DialogResult = true; else DialogResult = false;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

    }
}
