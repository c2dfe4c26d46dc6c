/*
 * Speaks the AI side of a speech exchange through Windows speech synthesis and plays it back with
 * NAudio. SpeakExchange picks the phrase and voice, SpeakPhrase configures a fresh synthesizer,
 * and PlayPhrase renders the speech into an in-memory WAV stream, pauses channel chatter,
 * optionally starts radio background noise and plays the audio. When playback stops,
 * OnPhrasePlayStopped advances the shared currentExchange: after the initial phrase it calls
 * SpeakExchange again for a non-empty response, otherwise it clears the owning manager's
 * ProcessingExchange flag. The waveOut field holds the single current player, so starting a new
 * phrase disposes the previous one.
 */
using NAudio.Wave;
using P2ADataLinq.Speech;
using System;
using static P2ADataLinq.Speech.SpeechMgr;
using System.Speech.Synthesis;
using NLog;
using System.IO;
using System.Speech.AudioFormat;
using System.Linq;

namespace P2ADataLinq.Speech
{
    class AmazonSpeechExchangeMgr
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private SpeechExchangeMgr _speechExchangeMgr;
        private SpeechMgr _speechMgr;
        private SpeechExchangeMgr speechExchangeMgr
        {
            get
            {
                return _speechExchangeMgr;
            }
            set
            {
                _speechExchangeMgr = value;
            }
        }
        private SpeechMgr speechMgr
        {
            get
            {
                return _speechMgr;
            }
            set
            {
                _speechMgr = value;
            }
        }
        private SpeechSynthesizer synthesizer = new SpeechSynthesizer();
        public SpeechExchange currentExchange;

        public int audioDeviceIndex = -1;
        public string audioDeviceName = "";

        public event ExchangeStoppedHandler ExchangeStopped;
        public delegate void ExchangeStoppedHandler(object sender, StoppedEventArgs e);
        private EventHandler<StoppedEventArgs> stoppedCallback;
        private WaveOutEvent waveOut;

        public AmazonSpeechExchangeMgr(SpeechExchangeMgr exchangeMgr)
        {
            this.speechExchangeMgr = exchangeMgr;
            // The SpeechMgr is taken from the exchange manager, so that manager must already have
            // one when this constructor runs.
            this.speechMgr = this.speechExchangeMgr.speechMgr;
        }

        public void SpeakExchange(SpeechExchange exchange, EventHandler<StoppedEventArgs> onStopped = null)
        {
            // Only AI exchanges are spoken here. Returning early leaves currentExchange and the
            // event subscriptions unchanged.
            if (!exchange.isAIExchange) return;                   // bail if user exchange (that includes a command)
            this.currentExchange = exchange;

            // Unsubscribing first keeps the handler attached once, however many times
            // SpeakExchange is called.
            speechMgr.PhrasePlayStopped -= OnPhrasePlayStopped;
            speechMgr.PhrasePlayStopped += OnPhrasePlayStopped;

            // The first call speaks the opening phrase. OnPhrasePlayStopped then sets
            // InitialPhraseSpoken, so the call it makes afterwards falls through to the response
            // below.
            if (exchange.InitialPhraseSpoken == false)
            {
                if (exchange.isAIExchange == false)
                {                                                                                     // tuck in a callsign response to user's command, if needed
                    if (!CallSignMgr.PhraseContainsValidCallSign(exchange.ResponsePhrase))
                    {
                        exchange.ResponsePhrase += ", " + Data.DataMgr.userAcft.SpokenCallSign;
                        if (!CallSignMgr.PhraseContainsValidCallSign(exchange.DisplayResponsePhrase))
                        {
                            exchange.DisplayResponsePhrase += ", " + Data.DataMgr.userAcft.SpokenCallSign;
                        }
                    }

                }
                // opening statement  (either ATC or pilot)
                if (exchange.InitialPhraseIsATC)
                {
                    SpeakPhrase(exchange.InitialPhrase, exchange.CtlrVoice, true, onStopped);
                }
                else
                {
                    SpeakPhrase(exchange.InitialPhrase, exchange.CopilotVoice, true, onStopped);
                }
                return;
            }

            // response to user's opening statement
            if (exchange.InitialPhraseIsATC)
            {
                // The response uses the other party's voice. An ATC opening is answered in the
                // copilot voice, and a pilot opening in the controller voice.
                SpeakPhrase(exchange.ResponsePhrase, exchange.CopilotVoice, true, onStopped);
            }
            else
            {
                SpeakPhrase(exchange.ResponsePhrase, exchange.CtlrVoice, true, onStopped);
            }
        }



        public void StopPlayback()
        {
            // Removing the handler before pausing and disposing keeps any stop notification from
            // this teardown from reaching OnPhrasePlayStopped and advancing the exchange.
            if (waveOut != null)
            {
                waveOut.PlaybackStopped -= OnPhrasePlayStopped;
                waveOut.Pause();
                waveOut.Dispose();
                Speech.SoundMgr.PauseRadioBackground();
            }
        }

        private void SpeakPhrase(string phrase, Voice voice, bool playBackground, EventHandler<StoppedEventArgs> onStopped = null)
        {
            // set the voice and volume and rate per the passed parameters ////////////////////
            this.synthesizer = new SpeechSynthesizer();
            lock (this.synthesizer)
            {
                try
                {
                    // apply configured characteristics to the voice for this exchange
                    synthesizer.SelectVoice(voice.Name);                                  
                    synthesizer.Volume = voice.Volume;                                    
                    synthesizer.Rate = voice.Rate;                                        
                }
                catch
                {
                    // fallback: default male/neutral AND FORCE default volume and rate rather than use configured values
                    synthesizer.SelectVoiceByHints(VoiceGender.Neutral);                          // get 1st assigned voice on workstation
                    // In the fallback the configured voice values are ignored, and fixed defaults
                    // of volume 80 and rate 0 are used.
                    synthesizer.Volume = 80;
                    synthesizer.Rate = 0;
                }

                try
                {
                    // WINDOWS speech synthesis 
                    PlayPhrase(this.synthesizer, phrase, playBackground, onStopped);
                }
                catch (Exception c)
                {
                    // Synthesis or playback setup failures are only logged, so no stop event fires
                    // and the exchange does not advance.
                    logger.Error("Unable to process Voice Error, " + voice.VoiceName + ": " + c);
                }
            }
            this.synthesizer.Dispose();
        }

        private void PlayPhrase(SpeechSynthesizer synth, string phrase, bool playBackground, EventHandler<StoppedEventArgs> onStopped = null)
        {
            MemoryStream ms = new MemoryStream();

            try
            {
                synth.SetOutputToWaveStream(ms);
                // Speak is synchronous, so the whole phrase is written as WAV data into the memory
                // stream before the next step runs.
                synth.Speak(phrase);

                if (waveOut != null) waveOut.Dispose();
                // The stream is rewound so WaveFileReader starts reading at the WAV header.
                ms.Seek(0, SeekOrigin.Begin);

                WaveFileReader wr = new WaveFileReader(ms);
                waveOut = new WaveOutEvent();

                // Settings count devices one higher than the output does. For example, index 3
                // selects device 2, and the default of -1 stays -1. An index at or above the
                // DirectSound device count leaves the device number unchanged.
                if (audioDeviceIndex < DirectSoundOut.Devices.Count())
                    waveOut.DeviceNumber = Math.Max(audioDeviceIndex - 1, -1);

                stoppedCallback = onStopped;

                // Background chatter is paused so it does not talk over the phrase. The monitor
                // channel is paused only when it is activated.
                if (ComChannelMgr.ActiveChannel != null)
                {
                    ComChannelMgr.ActiveChannel.chatterMgr.PauseChatter();
                }
                if (ComChannelMgr.MonitorChannel != null)
                {
                    if (ComChannelMgr.MonitorChannel.isActivated) ComChannelMgr.MonitorChannel.chatterMgr.PauseChatter();
                }

                logger.Info("Speech Exchange Speak");
                // The completion handler is attached before Init and Play, so it sees the end of
                // this phrase.
                waveOut.PlaybackStopped += OnPhrasePlayStopped;
                waveOut.Init(wr);

                if (playBackground)
                    Speech.SoundMgr.PlayRadioBackground(AppSettings.RadioBackgroundVolume, AppSettings.RadioBackgroundFreq);
                waveOut.Play();
            }
            catch (Exception ex)
            {
                logger.Error("Sorry, unable to process that request " + ex.ToString());
            }
        }
        
        void OnPhrasePlayStopped(object sender, StoppedEventArgs e)
        {
            logger.Info("Started Exchange Completion");
            try
            {
                // Stops the player and the radio background before the exchange state is updated.
                waveOut.Stop();
                Speech.SoundMgr.PauseRadioBackground();

                if (this.currentExchange.InitialPhraseSpoken == false)
                {
                    this.currentExchange.InitialPhraseSpoken = true;
                    // An empty or null response means the exchange ends after its opening phrase.
                    if (string.IsNullOrEmpty(this.currentExchange.ResponsePhrase))
                    {
                        this.currentExchange.isExchangeComplete = true;
                    }
                    else
                    {
                        this.currentExchange.isExchangeComplete = false;
                    }
                }
                else
                {
                    // A stop that comes after the initial phrase was spoken is the end of the
                    // response, so the exchange is finished.
                    this.currentExchange.isExchangeComplete = true;
                }

                if (this.currentExchange.isExchangeComplete)
                {
                    speechExchangeMgr.ProcessingExchange = false;
                }
                else
                {
                    // Speaks the response. Its own stop event comes back here, takes the branch
                    // above and completes the exchange.
                    SpeakExchange(this.currentExchange, OnPhrasePlayStopped);
                }
            }
            catch (Exception exception)
            {
                logger.Error("Speech Issue - " + exception.ToString());
            }

        }
    }
}
