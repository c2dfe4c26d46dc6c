// Stand-in for SharpDX.DirectInput (not served by any registry here), the joystick device layer.
// Plain: no device is ever found, so no joystick can be made. GetDevices and the Joystick
// constructor are for the project's joystick wrappers (SIMMgr.JoyStickMgr, simJoystick).
using System;
using System.Collections.Generic;

namespace SharpDX.DirectInput
{
    public class DirectInput : IDisposable
    {
        public IList<DeviceInstance> GetDevices() => new List<DeviceInstance>();

        public void Dispose() { }
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; }
        public string InstanceName { get; }
    }

    public class Joystick
    {
        public Joystick(DirectInput directInput, Guid deviceGuid)
        {
            throw new ArgumentException("No joystick device has this instance GUID.", nameof(deviceGuid));
        }

        public DeviceInstance Information { get; }
    }
}
