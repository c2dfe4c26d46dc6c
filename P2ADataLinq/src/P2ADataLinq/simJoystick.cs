/*
 * Polls one DirectInput joystick on a 50 ms timer and turns changes in its button array into
 * ButtonPressed and ButtonReleased events. Setting ActiveDeviceIndex closes any open device, looks
 * the index up in JoystickMgr.FindDevices, acquires that joystick and starts the timer. Close
 * stops the timer and releases the device. Poll runs on the timer's thread and compares each
 * reading with the previous one held in lastButtons. A read failure closes the device, so polling
 * stays off until an index is set again.
 */
using SharpDX.DirectInput;
using System;
using System.Collections.Generic;
using System.Timers;

namespace P2ADataLinq
{
    /// <summary>
    /// Watches one joystick (ActiveDeviceIndex into the attached game controllers) by polling it
    /// every 50 ms, and raises ButtonPressed/ButtonReleased for each button that changes.
    /// </summary>
    public class simJoystick
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly DirectInput directInput = new DirectInput();
        /// <summary>
        /// AutoReset keeps Elapsed firing every 50 ms until Close stops the timer.
        /// </summary>
        private readonly Timer pollTimer = new Timer(50) { AutoReset = true };
        /// <summary>
        /// Button states from the previous poll; null right after a device is acquired, so the
        /// first reading only sets a baseline and raises no events.
        /// </summary>
        private bool[] lastButtons;
        /// <summary>
        /// -1 means no device has been chosen yet.
        /// </summary>
        private int activeDeviceIndex = -1;

        public delegate void ButtonPressedEventHandler(object sender, JoystickButtonPressedEventArgs e);
        public delegate void ButtonReleasedEventHandler(object sender, JoystickButtonPressedEventArgs e);
        public event ButtonPressedEventHandler ButtonPressed;
        public event ButtonReleasedEventHandler ButtonReleased;

        public simJoystick()
        {
            pollTimer.Elapsed += (s, e) => Poll();
        }

        public Joystick ActiveJoystick { get; private set; }

        public Guid JoyInstanceGuid => ActiveJoystick?.Information.InstanceGuid ?? Guid.Empty;

        /// <summary>Switches to another device; an index with no device leaves no joystick active.</summary>
        public int ActiveDeviceIndex
        {
            get => activeDeviceIndex;
            set
            {
                // Close runs first so the old device is released and polling stopped; an
                // out-of-range index still gets stored but leaves no joystick active.
                Close();
                activeDeviceIndex = value;
                List<DeviceInstance> devices = JoystickMgr.FindDevices();
                if (value < 0 || value >= devices.Count) return;
                try
                {
                    ActiveJoystick = new Joystick(directInput, devices[value].InstanceGuid);
                    ActiveJoystick.Acquire();
                    lastButtons = null;
                    pollTimer.Start();
                }
                catch (Exception ex)
                {
                    logger.Error("simJoystick: cannot open " + devices[value].InstanceName + ": " + ex.Message);
                    ActiveJoystick = null;
                }
            }
        }

        public void Close()
        {
            pollTimer.Stop();
            if (ActiveJoystick == null) return;
            try { ActiveJoystick.Unacquire(); ActiveJoystick.Dispose(); } catch (Exception) { }
            ActiveJoystick = null;
        }

        private void Poll()
        {
            // Read the property once, so the rest of this poll works on one device even if Close
            // clears ActiveJoystick meanwhile.
            Joystick joystick = ActiveJoystick;
            if (joystick == null) return;
            try
            {
                joystick.Poll();
                bool[] buttons = joystick.GetCurrentState().Buttons;
                // For example, a previous reading [false, true] and a current one [true, false]
                // raise ButtonPressed for button 0 and ButtonReleased for button 1.
                for (int i = 0; lastButtons != null && i < buttons.Length; i++)
                {
                    if (buttons[i] && !lastButtons[i]) ButtonPressed?.Invoke(this, new JoystickButtonPressedEventArgs(joystick, i));
                    else if (!buttons[i] && lastButtons[i]) ButtonReleased?.Invoke(this, new JoystickButtonPressedEventArgs(joystick, i));
                }
                lastButtons = buttons;
            }
            catch (Exception ex)
            {
                // Close stops the timer, so a lost device is not polled again until
                // ActiveDeviceIndex is set anew.
                logger.Error("simJoystick: joystick lost: " + ex.Message);
                Close();
            }
        }
    }
}
