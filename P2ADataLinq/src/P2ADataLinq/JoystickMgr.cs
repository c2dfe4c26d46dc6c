/*
 * Turns DirectInput button events into the program's named events. Init first lists the attached
 * game controllers. Each Init…Btn then reads one function's enabled flag, device GUID and button
 * number from AppSettings and asks Bind for a simJoystick watching that device. Bind passes on
 * only that one button's events to the function's event. Each function gets its own simJoystick,
 * so rebinding one function replaces only that binding. Close can keep the device list, so single
 * functions can be rebound later without listing devices again.
 */
using SharpDX.DirectInput;
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq
{
    /// <summary>A joystick button press or release; Joystick is null when a key stands for the button.</summary>
    public class JoystickButtonPressedEventArgs : EventArgs
    {
        public JoystickButtonPressedEventArgs(Joystick joystick, int buttonNumber)
        {
            Joystick = joystick;
            // This is the number Bind compares with the configured button before passing the event
            // on.
            ButtonNumber = buttonNumber;
        }

        public Joystick Joystick { get; }
        public int ButtonNumber { get; }
    }

    /// <summary>
    /// Binds the joystick buttons chosen in AppSettings (device GUID, button number, enabled flag)
    /// to the program's functions: each bound button raises its function's Pressed (and, for the
    /// push-to-talk, ident and sim-connect buttons, Released) event.
    /// </summary>
    public class JoystickMgr
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// One binding per function; null when that function's button is disabled or its device is
        /// not attached.
        /// </summary>
        private simJoystick pttJoy, simConnectJoy, identJoy, xpdrJoy, copilotSpeakJoy, playChatterJoy, minimizeJoy;

        public event EventHandler<JoystickButtonPressedEventArgs> PTTButtonPressed, PTTButtonReleased;
        public event EventHandler<JoystickButtonPressedEventArgs> SIMConnectButtonPressed, SIMConnectButtonReleased;
        public event EventHandler<JoystickButtonPressedEventArgs> IdentButtonPressed, IdentButtonReleased;
        public event EventHandler<JoystickButtonPressedEventArgs> XPDRButtonPressed, CopilotSpeakButtonPressed, PlayChatterButtonPressed, MinimizeButtonPressed;

        /// <summary>The attached game controllers, in the order simJoystick.ActiveDeviceIndex counts them.</summary>
        public List<DeviceInstance> JoystickDevices { get; private set; } = new List<DeviceInstance>();

        internal static List<DeviceInstance> FindDevices()
        {
            // Any DirectInput failure is logged and gives an empty list, which leaves every button
            // unbound instead of stopping Init.
            try
            {
                // Only attached game controllers are listed, and the DirectInput object is
                // disposed once the list is built.
                using (var directInput = new DirectInput())
                    return directInput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AttachedOnly).ToList();
            }
            catch (Exception ex)
            {
                logger.Error("JoystickMgr: cannot list the joysticks: " + ex.Message);
                return new List<DeviceInstance>();
            }
        }

        public void Init()
        {
            // The device list must be filled first, because Bind looks up each device's index in
            // it.
            JoystickDevices = FindDevices();
            InitPTTBtn();
            InitSIMConnectBtn();
            InitIdentBtn();
            InitXPDRModeBtn();
            InitCopilotSpeakBtn();
            InitPlayChatterBtn();
            InitMinimizeBtn();
        }

        /// <summary>Releases every bound joystick; clearDevices also forgets the device list.</summary>
        public void Close(bool clearDevices)
        {
            // Each binding is closed once. The fields are then nulled so that a later Bind's
            // old?.Close does not close them again.
            foreach (simJoystick j in new[] { pttJoy, simConnectJoy, identJoy, xpdrJoy, copilotSpeakJoy, playChatterJoy, minimizeJoy })
                j?.Close();
            pttJoy = simConnectJoy = identJoy = xpdrJoy = copilotSpeakJoy = playChatterJoy = minimizeJoy = null;
            // Keeping the list lets a single Init…Btn rebind after Close; clearing it makes every
            // Bind return null until Init runs again.
            if (clearDevices) JoystickDevices = new List<DeviceInstance>();
        }

        /// <summary>
        /// Can be called again after its settings change, because Bind closes the current binding
        /// before making the new one.
        /// </summary>
        public void InitPTTBtn() => pttJoy = Bind(pttJoy, AppSettings.PTTJoystickBtnEnabled, AppSettings.PTTJoyGUID, AppSettings.PTTBtnNum,
            e => PTTButtonPressed?.Invoke(this, e), e => PTTButtonReleased?.Invoke(this, e));

        public void InitSIMConnectBtn() => simConnectJoy = Bind(simConnectJoy, AppSettings.SIMConnectJoystickBtnEnabled, AppSettings.SIMConnectJoyGUID,
            AppSettings.SIMConnectBtnNum, e => SIMConnectButtonPressed?.Invoke(this, e), e => SIMConnectButtonReleased?.Invoke(this, e));

        public void InitIdentBtn() => identJoy = Bind(identJoy, AppSettings.IdentJoystickBtnEnabled, AppSettings.IdentJoyGUID, AppSettings.IdentBtnNum,
            e => IdentButtonPressed?.Invoke(this, e), e => IdentButtonReleased?.Invoke(this, e));

        /// <summary>
        /// A null release action: only presses reach XPDRButtonPressed.
        /// </summary>
        public void InitXPDRModeBtn() => xpdrJoy = Bind(xpdrJoy, AppSettings.XPDRModeJoystickBtnEnabled, AppSettings.XPDRModeJoyGUID,
            AppSettings.XPDRModeBtnNum, e => XPDRButtonPressed?.Invoke(this, e), null);

        public void InitCopilotSpeakBtn() => copilotSpeakJoy = Bind(copilotSpeakJoy, AppSettings.CopilotSpeakJoystickBtnEnabled,
            AppSettings.CopilotSpeakJoyGUID, AppSettings.CopilotSpeakBtnNum, e => CopilotSpeakButtonPressed?.Invoke(this, e), null);

        public void InitPlayChatterBtn() => playChatterJoy = Bind(playChatterJoy, AppSettings.PlayChatterJoystickBtnEnabled,
            AppSettings.PlayChatterJoyGUID, AppSettings.PlayChatterBtnNum, e => PlayChatterButtonPressed?.Invoke(this, e), null);

        public void InitMinimizeBtn() => minimizeJoy = Bind(minimizeJoy, AppSettings.MinimizeJoystickBtnEnabled, AppSettings.MinimizeJoyGUID,
            AppSettings.MinimizeBtnNum, e => MinimizeButtonPressed?.Invoke(this, e), null);

        /// <summary>
        /// Drops the old binding and, when the button is enabled and its device is attached, watches
        /// that device and passes on the presses and releases of that one button.
        /// </summary>
        private simJoystick Bind(simJoystick old, bool enabled, Guid deviceGuid, int buttonNumber,
            Action<JoystickButtonPressedEventArgs> pressed, Action<JoystickButtonPressedEventArgs> released)
        {
            // The old binding is closed even when no new one is made, so disabling a button in the
            // settings stops its events.
            old?.Close();
            // The index is the device's position in JoystickDevices, e.g. 1 when the configured
            // GUID belongs to the second attached controller, and -1 when it is not attached.
            int index = JoystickDevices.FindIndex(d => d.InstanceGuid == deviceGuid);
            // Button 0 is valid. A negative number, an empty GUID, a cleared enabled flag or a
            // missing device leaves the function unbound.
            if (!enabled || deviceGuid == Guid.Empty || buttonNumber < 0 || index < 0) return null;
            var joystick = new simJoystick { ActiveDeviceIndex = index };
            // Events for other button numbers are ignored; matching ones pass on with their args
            // unchanged.
            joystick.ButtonPressed += (s, e) => { if (e.ButtonNumber == buttonNumber) pressed(e); };
            // Functions given a null release action subscribe to presses only.
            if (released != null)
                joystick.ButtonReleased += (s, e) => { if (e.ButtonNumber == buttonNumber) released(e); };
            return joystick;
        }
    }
}
