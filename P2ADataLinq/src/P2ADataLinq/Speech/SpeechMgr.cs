using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using NLog;

namespace P2ADataLinq.Speech
{
    /// <summary>
    /// Speaks the phrases of one COM channel: renders a phrase with its voice (a SAPI voice through
    /// System.Speech, a Polly voice through Amazon Polly) and plays it on the sound device, with the
    /// radio background under it. PhrasePlayStopped is raised when a phrase has been played, or at
    /// once when it could not be played. It also keeps what was last said on the channel, and the
    /// pilot's phrase waiting to be transmitted.
    /// </summary>
    public class SpeechMgr
    {
        public delegate void SpeechMgrEvent(object sender, StoppedEventArgs e);
        public event SpeechMgrEvent PhrasePlayStopped;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly ComChannel channel;
        private WaveOutEvent waveOut;
        private A.PollyHelper polly;

        public SpeechMgr(ComChannel channel)
        {
            this.channel = channel;
        }

        public bool IsSpeaking { get; private set; }
        public string LastSpokenPhrase { get; set; }
        /// <summary>The readback the pilot is expected to give to the last ATC call.</summary>
        public string LastSayItPhrase { get; set; }
        public Voice LastVoiceUsed { get; private set; }
        /// <summary>Readbacks still expected from the pilot, oldest first.</summary>
        public List<string> ReadbackPhrases { get; } = new List<string>();
        /// <summary>The last ATC call to each call sign.</summary>
        public Dictionary<string, string> LastTransmissions { get; } = new Dictionary<string, string>();
        /// <summary>The phrase the pilot chose to transmit next (phrase buttons, typed text).</summary>
        public string PilotPhrase { get; set; }
        /// <summary>Speak even while the pilot transmits.</summary>
        public bool BypassSpeechPauseCheck { get; set; }
        /// <summary>Above zero while the pilot transmits (PTT held): ATC speech waits.</summary>
        public int AudioInterruptCount { get; set; }

        public void SpeakPhrase(string phrase, Voice voice) => Speak(phrase, voice, true);

        /// <summary>The copilot (or pilot) says a phrase, with no radio background.</summary>
        public void SayPhrase(string phrase, Voice voice) => Speak(phrase, voice, false);

        /// <summary>Transmits the pilot's phrase to the active controller, as if spoken.</summary>
        public void SpeakPilotPhrase()
        {
            string phrase = PilotPhrase;
            PilotPhrase = "";
            if (!string.IsNullOrEmpty(phrase))
                ComChannelMgr.speechRecognizer?.InjectPilotSpeech(phrase);
        }

        public void InterruptAudio()
        {
            AudioInterruptCount++;
            if (!BypassSpeechPauseCheck)
                waveOut?.Pause();
        }

        public void UnInterruptAudio()
        {
            AudioInterruptCount = 0;
            if (waveOut != null && waveOut.PlaybackState == PlaybackState.Paused)
                waveOut.Play();
        }

        public void StopSpeaking()
        {
            polly?.Stop();
            waveOut?.Stop();
        }

        private void Speak(string phrase, Voice voice, bool radio)
        {
            StopSpeaking();
            LastSpokenPhrase = phrase;
            LastVoiceUsed = voice;
            if (string.IsNullOrWhiteSpace(phrase))
            {
                Stopped(null);
                return;
            }
            IsSpeaking = true;
            try
            {
                if (voice != null && voice.type == VoiceType.Polly)
                {
                    if (polly == null)
                    {
                        polly = new A.PollyHelper();
                        polly.PlaybackStopped += (s, e) => Stopped(e);
                    }
                    polly.Speak(phrase, voice);
                    if (!polly.IsPlaying)
                        System.Threading.Tasks.Task.Run(() => Stopped(null));
                    return;
                }
                var wav = Render(phrase, voice);
                waveOut?.Dispose();
                waveOut = new WaveOutEvent { DeviceNumber = SoundMgr.SoundOutputDeviceIndex };
                waveOut.PlaybackStopped += (s, e) => Stopped(e);
                waveOut.Init(new WaveFileReader(wav));
                if (radio)
                    SoundMgr.PlayRadioBackground(AppSettings.RadioBackgroundVolume, AppSettings.RadioBackgroundFreq);
                waveOut.Play();
            }
            catch (Exception ex)
            {
                // No speech engine or no sound device here: the phrase counts as said.
                logger.Info("Phrase not played (" + ex.Message + "): " + phrase);
                System.Threading.Tasks.Task.Run(() => Stopped(null));
            }
        }

        /// <summary>The phrase as WAV audio in the voice given (the default voice when it is not installed).</summary>
        private static MemoryStream Render(string phrase, Voice voice)
        {
            var ms = new MemoryStream();
            using (var synth = new System.Speech.Synthesis.SpeechSynthesizer())
            {
                try
                {
                    if (voice != null)
                    {
                        synth.SelectVoice(voice.VoiceName ?? voice.Name);
                        synth.Volume = Math.Max(0, Math.Min(100, voice.Volume));
                        synth.Rate = Math.Max(-10, Math.Min(10, (voice.Rate - 100) / 10));
                    }
                }
                catch (ArgumentException)
                {
                }
                synth.SetOutputToWaveStream(ms);
                // Phrases may hold speech markup (ATIS); SAPI is given the words only.
                synth.Speak(System.Text.RegularExpressions.Regex.Replace(phrase, "<[^>]*>", " "));
            }
            ms.Position = 0;
            return ms;
        }

        private void Stopped(StoppedEventArgs e)
        {
            IsSpeaking = false;
            SoundMgr.PauseRadioBackground();
            PhrasePlayStopped?.Invoke(this, e ?? new StoppedEventArgs());
        }
    }
}
