// Stand-in for AudioSwitcher.AudioApi.CoreAudio (not served by any registry here), the Windows
// sound-device layer. Plain: there are no devices, so none is ever made (the constructor is not
// public); the project's own SoundMgr supplies the (empty) device lists.
using System;

namespace AudioSwitcher.AudioApi
{
    public abstract class Device
    {
        public Guid Id { get; }
    }
}

namespace AudioSwitcher.AudioApi.CoreAudio
{
    public sealed class CoreAudioDevice : Device
    {
        private CoreAudioDevice() { }
    }
}
