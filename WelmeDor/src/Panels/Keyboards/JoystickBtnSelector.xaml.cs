/*
 * User control for picking a joystick device and button number. Load copies the device list from
 * SIMMgr.JoyStickMgr into the bindable collection and picks a device, and a joystick press fills
 * SelectedBtnNumber only while BtnEditing is true.
 */
using P2ADataLinq;
using SharpDX.DirectInput;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace WelmeDor.Panels.Keyboards
{
    /// <summary>
    /// Interaction logic for JoysticBtnSelector.xaml
    /// </summary>
    public partial class JoystickBtnSelector : UserControl
    {
        /// <summary>
        /// Bindable copy of the joystick manager's device list, emptied and refilled on each Load.
        /// </summary>
        public ObservableCollection<DeviceInstance> JoystickDevices = new ObservableCollection<DeviceInstance>();
        private bool BtnEditing = false;

        public JoystickBtnSelector()
        {
            InitializeComponent();
        }

        private void Load(DeviceInstance selectedDevice, int btnNumber)
        {
            JoystickDevices.Clear();
            SIMMgr.JoyStickMgr.JoystickDevices.ForEach(x => JoystickDevices.Add(x));
            // A null device falls back to the first entry in the list.
            if (null != selectedDevice) comboJoystickDevices.SelectedItem = selectedDevice;
            else comboJoystickDevices.SelectedIndex = 0;
            SelectedBtnNumber = btnNumber.ToString();
        }

        public string SelectedBtnNumber { get; set; }
        public SharpDX.DirectInput.DeviceInstance SelectedDevice { get; set; }


        private void onJoystickBtnPressed(object sender, JoystickButtonPressedEventArgs e)
        {
            if (BtnEditing)
                SelectedBtnNumber = e.ButtonNumber.ToString();
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // An empty string, not "0", marks that no button is chosen.
            SelectedBtnNumber = "";
        }

        private void btnSet_Click(object sender, RoutedEventArgs e)
        {
        }

    }
}
