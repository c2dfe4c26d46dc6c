// Stand-in for AudioSwitcher.AudioApi.CoreAudio (not served by any registry here), the Windows
// sound-device layer. Plain: there are no devices, so the controller lists none and no device is
// ever made (the constructor is not public).
using System;
using System.Collections.Generic;

namespace AudioSwitcher.AudioApi
{
    public abstract class Device
    {
        public Guid Id { get; }
    }

    [Flags]
    public enum DeviceState { Active = 1 }
}

namespace AudioSwitcher.AudioApi.CoreAudio
{
    public sealed class CoreAudioDevice : Device
    {
        private CoreAudioDevice() { }
    }

    public sealed class CoreAudioController
    {
        public IEnumerable<CoreAudioDevice> GetPlaybackDevices(DeviceState state) => new CoreAudioDevice[0];

        public IEnumerable<CoreAudioDevice> GetCaptureDevices(DeviceState state) => new CoreAudioDevice[0];
    }
}
