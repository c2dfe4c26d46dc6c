using AudioSwitcher.AudioApi;
using AudioSwitcher.AudioApi.CoreAudio;
using NAudio.Dsp;
using NAudio.Wave;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;

namespace P2ADataLinq.Speech
{
    /// <summary>
    /// The program's sounds: the tones (files in SoundDirectory\sound, volumes 0-100 from
    /// AppSettings), the radio background hiss under spoken phrases, and the sound-device lists.
    /// Playback goes to WaveOut device SoundOutputDeviceIndex; a device that cannot play is logged.
    /// </summary>
    public static class SoundMgr
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static CoreAudioController audioController;
        private static WaveOutEvent radioBackground;

        /// <summary>The program folder; the tones are in its sound folder and the chatter in CHATTER.</summary>
        public static string SoundDirectory => AppDomain.CurrentDomain.BaseDirectory;

        public static string AlertMsgFileName { get; set; } = "alert.wav";

        public static int SoundOutputDeviceIndex { get; set; }

        public static bool PlaySpeechTone => AppSettings.PlaySpeechRecognizedTone;

        private static CoreAudioController AudioController => audioController ?? (audioController = new CoreAudioController());

        public static IEnumerable<CoreAudioDevice> ActiveOutputDevices => AudioController.GetPlaybackDevices(DeviceState.Active);

        public static IEnumerable<CoreAudioDevice> ActiveInputDevices => AudioController.GetCaptureDevices(DeviceState.Active);

        /// <summary>Selects the sound devices saved in the settings.</summary>
        public static void Init()
        {
            AppSettings.LoadSelectedActiveSoundOutputDevice();
            AppSettings.LoadSelectedActiveSoundInputDevice();
        }

        public static void PlayRadioSwapTone() => PlayTone(AppSettings.ComRadioSwapToneFileName, AppSettings.ComRadioSwapToneVolume);

        public static void PlaySpeechRecognizedTone() => PlayTone(AppSettings.SpeechRecognizedToneFileName, AppSettings.SpeechRecognizedToneVolume);

        public static void PlayPTTPressedTone() => PlayTone(AppSettings.PTTPressedToneFileName, AppSettings.PTTPressedToneVolume);

        private static void PlayTone(string fileName, float volume)
        {
            if (!string.IsNullOrEmpty(fileName))
                PlaySystemSound(Path.IsPathRooted(fileName) ? fileName : Path.Combine(SoundDirectory, "sound", fileName), volume / 100f);
        }

        /// <summary>Plays a sound file once at volume (0-1), without waiting for it to end.</summary>
        public static void PlaySystemSound(string fileName, float volume)
        {
            try
            {
                var reader = new AudioFileReader(fileName) { Volume = volume };
                var output = new WaveOutEvent { DeviceNumber = SoundOutputDeviceIndex };
                output.PlaybackStopped += (s, e) => { output.Dispose(); reader.Dispose(); };
                output.Init(reader);
                output.Play();
            }
            catch (Exception ex)
            {
                logger.Error("SoundMgr.PlaySystemSound(" + fileName + "): " + ex.Message);
            }
        }

        /// <summary>Starts the radio hiss: noise at volume (0-100) below the cut-off frequency freq (Hz).</summary>
        public static void PlayRadioBackground(int volume, int freq)
        {
            PauseRadioBackground();
            try
            {
                radioBackground = new WaveOutEvent { DeviceNumber = SoundOutputDeviceIndex };
                radioBackground.Init(new RadioNoise(volume / 1000f, freq));
                radioBackground.Play();
            }
            catch (Exception ex)
            {
                logger.Error("SoundMgr.PlayRadioBackground: " + ex.Message);
                radioBackground = null;
            }
        }

        public static void PauseRadioBackground()
        {
            radioBackground?.Dispose();
            radioBackground = null;
        }

        /// <summary>Endless low-passed white noise.</summary>
        private class RadioNoise : ISampleProvider
        {
            private readonly Random random = new Random();
            private readonly BiQuadFilter filter;
            private readonly float gain;

            public RadioNoise(float gain, int cutOffFreq)
            {
                this.gain = gain;
                filter = BiQuadFilter.LowPassFilter(WaveFormat.SampleRate, Math.Max(cutOffFreq, 50), 1);
            }

            public WaveFormat WaveFormat { get; } = WaveFormat.CreateIeeeFloatWaveFormat(16000, 1);

            public int Read(float[] buffer, int offset, int count)
            {
                for (int i = 0; i < count; i++)
                    buffer[offset + i] = filter.Transform((float)(random.NextDouble() * 2 - 1) * gain);
                return count;
            }
        }
    }
}
