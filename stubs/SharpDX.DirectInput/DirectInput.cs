// Stand-in for SharpDX.DirectInput (not served by any registry here), the joystick device layer.
// Plain: no device is ever found, so no joystick can be made. GetDevices and the Joystick members
// are for the project's joystick wrappers (JoystickMgr, simJoystick).
using System;
using System.Collections.Generic;

namespace SharpDX.DirectInput
{
    public enum DeviceClass { GameControl = 4 }

    [Flags]
    public enum DeviceEnumerationFlags { AttachedOnly = 1 }

    public class DirectInput : IDisposable
    {
        public IList<DeviceInstance> GetDevices(DeviceClass deviceClass, DeviceEnumerationFlags flags) => new List<DeviceInstance>();

        public void Dispose() { }
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; }
        public string InstanceName { get; }
    }

    public class JoystickState
    {
        public bool[] Buttons { get; } = new bool[128];
    }

    public class Joystick : IDisposable
    {
        public Joystick(DirectInput directInput, Guid deviceGuid)
        {
            throw new ArgumentException("No joystick device has this instance GUID.", nameof(deviceGuid));
        }

        public DeviceInstance Information { get; }

        public void Acquire() { }

        public void Poll() { }

        public JoystickState GetCurrentState() => new JoystickState();

        public void Unacquire() { }

        public void Dispose() { }
    }
}
