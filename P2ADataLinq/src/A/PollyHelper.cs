/*
 * Turns a phrase into speech through Polly and plays it on the configured output device. Speak
 * clamps the voice's rate and pitch and wraps them with the phrase into SSML. It sends a
 * standard-engine MP3 request using the static credentials held by PollyVoices, then hands the
 * buffered audio to PlayMp3. PlayMp3 builds a new WaveOutEvent, optionally routing the audio
 * through MyWaveProvider, and stores it in waveOut. When playback ends, OnPlaybackStopped disposes
 * that player and forwards the stop to PlaybackStopped subscribers.
 */
using Amazon;
using Amazon.Polly;
using Amazon.Polly.Model;
using A;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Speech.Synthesis;


namespace A
{
    class PollyHelper
    {
        /// <summary>
        /// Raised after the current player has been disposed, with the player's own
        /// StoppedEventArgs passed through unchanged.
        /// </summary>
        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        public PollyHelper()
        {
        }

        /// <summary>
        /// Blocks while the request is made, then starts playback and returns without waiting for
        /// the audio to finish. Any exception from the client, the request or playback is caught
        /// here and not rethrown, so callers get no sign of failure.
        /// </summary>
        public void Speak(string phrase, P2ADataLinq.Speech.Voice voice)
        {
            try
            {
                using (var client = new AmazonPollyClient(new Amazon.Runtime.BasicAWSCredentials(P2ADataLinq.Speech.PollyVoices.accessKey, P2ADataLinq.Speech.PollyVoices.secretKey), Amazon.RegionEndpoint.USWest1))
                {
                    int r = voice.Rate;
                    // Rate is held to 20..200, so a rate of 250 becomes 200 and 5 becomes 20.
                    r = Math.Max(Math.Min(200, r), 20);
                    // Rate and pitch both get the same suffix before being placed in the markup.
                    string rateString = r.ToString() + ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124193);

                    // Pitch is held to -100..100, so 150 becomes 100.
                    int p = Math.Min(Math.Max(-100, voice.Pitch), 100);
                    string pitchString = p.ToString() + ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124193);

                    // The SSML is made of fixed fragments with the rate, the pitch and the phrase
                    // inserted between them. The phrase goes in as given, because TextType is set
                    // to Ssml below.
                    string ssml = ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124196) + rateString + ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124241) + pitchString + ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124260) + phrase + ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124265);

                    // Build the request with data you want
                    SynthesizeSpeechRequest synthesizeSpeechRequest = new SynthesizeSpeechRequest()
                    {
                        Text = ssml,
                        OutputFormat = OutputFormat.Mp3,
                        VoiceId = voice.pollyVoiceIdValue,
                        Engine = Engine.Standard,
                        TextType = TextType.Ssml
                    };

                    SynthesizeSpeechResponse synthesizeSpeechResponse = client.SynthesizeSpeech(synthesizeSpeechRequest);
                    using (audioStream = new MemoryStream())

                    {
                        // The response stream is copied into memory before playback so the reader
                        // can work from a buffer. Disposing this buffer when the using block ends
                        // is harmless, because PlayMp3 reads from its own copy made with ToArray.
                        synthesizeSpeechResponse.AudioStream.CopyTo(audioStream);
                        PlayMp3(audioStream, voice);
                    }
                }
            }
            catch (Exception eo)
            {
                eo.ToString();
            }
        }

        /// <summary>
        /// False when no player exists, including after OnPlaybackStopped or Cleanup has cleared
        /// it.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                if (this.waveOut == null) return false;
                return (this.waveOut.PlaybackState == PlaybackState.Playing);
            }
        }

        /// <summary>
        /// Only requests a stop; disposal happens later in OnPlaybackStopped, when the player
        /// raises PlaybackStopped.
        /// </summary>
        public void Stop()
        {
            StopPlayback();
        }

        private void PlayMp3(System.IO.MemoryStream stream, P2ADataLinq.Speech.Voice voice)
        {
            try
            {
                // Reads from a fresh copy of the bytes, so the reader does not depend on the
                // caller's stream staying open.
                var mp3Reader = new Mp3FileReader(new MemoryStream(stream.ToArray()));
                // Each call replaces the field with a new player, so IsPlaying, Stop and Cleanup
                // act only on the most recent one.
                waveOut = new WaveOutEvent();
                waveOut.DeviceNumber = P2ADataLinq.Speech.SoundMgr.SoundOutputDeviceIndex;
                waveOut.NumberOfBuffers = 1;
                // Volume is treated as a percentage, so 80 becomes 0.8.
                waveOut.Volume = voice.Volume / 100.0f;
                // Removing the handler before adding it ensures it is attached once.
                waveOut.PlaybackStopped -= OnPlaybackStopped;
                waveOut.PlaybackStopped += OnPlaybackStopped;
                if (P2ADataLinq.AppSettings.EnableVoiceDistortion)
                {
                    if (voice != null)
                    {
                        // The copilot voice is matched by Name alone.
                        if (P2ADataLinq.AppSettings.CopilotVoice != null && P2ADataLinq.AppSettings.CopilotVoice.Name.Equals(voice.Name))
                        {
                            if (P2ADataLinq.AppSettings.EnableCopilotVoiceDistortion)
                            {
                                // The copilot voice uses the gender frequency lowered by 100 and
                                // its own intensity setting. The second argument is Volume divided
                                // by -50, so a volume of 100 gives -2.
                                var v = new P2ADataLinq.Speech.MyWaveProvider(mp3Reader, (voice.gender == VoiceGender.Female ? P2ADataLinq.AppSettings.FemaleVoiceDistortionFreq : P2ADataLinq.AppSettings.MaleVoiceDistortionFreq) - 100, voice.Volume / -50, P2ADataLinq.AppSettings.CopilotDistortionIntensity);
                                waveOut.Init(v);
                            }
                            else
                            {
                                waveOut.Init(mp3Reader);
                            }
                        }
                        else if (P2ADataLinq.AppSettings.EnableVoiceDistortion)
                        {

                            var v = new P2ADataLinq.Speech.MyWaveProvider(mp3Reader, voice.gender == VoiceGender.Female ? P2ADataLinq.AppSettings.FemaleVoiceDistortionFreq : P2ADataLinq.AppSettings.MaleVoiceDistortionFreq, voice.Volume / -50, P2ADataLinq.AppSettings.DistortionIntensity);
                            waveOut.Init(v);
                        }
                        else
                        {
                            waveOut.Init(mp3Reader);
                        }
                    }
                    else if (P2ADataLinq.AppSettings.EnableVoiceDistortion)
                    {
                        // With no voice there is no gender or volume to use, so the female
                        // frequency and a fixed -1 are used instead.
                        var v = new P2ADataLinq.Speech.MyWaveProvider(mp3Reader, P2ADataLinq.AppSettings.FemaleVoiceDistortionFreq, -1.0f, P2ADataLinq.AppSettings.DistortionIntensity);
                        waveOut.Init(v);
                    }
                    else
                    {
                        waveOut.Init(mp3Reader);
                    }
                }
                else
                {
                    waveOut.Init(mp3Reader);
                }

                waveOut.Play();
            }
            catch (Exception dx)
            {
                dx.ToString();
            }
        }

        /// <summary>
        /// Disposes the player that raised the event, falling back to the field when the sender is
        /// not a WaveOutEvent. The field is cleared only if it still points at that player, so a
        /// newer player started by a later Speak is kept.
        /// </summary>
        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            var stoppedPlayer = sender as WaveOutEvent ?? this.waveOut;
            if (stoppedPlayer != null)
            {
                stoppedPlayer.Dispose();
                if (ReferenceEquals(this.waveOut, stoppedPlayer))
                {
                    this.waveOut = null;
                }
            }

            if (this.waveChannel != null)
            {
                this.waveChannel.Dispose();
            }

            this.waveChannel = null;

            if (PlaybackStopped != null)
            {
                this.PlaybackStopped(this, e);
            }
        }

        /// <summary>
        /// Errors from Stop are ignored, so Stop can be called whenever a player exists.
        /// </summary>
        private void StopPlayback()
        {
            if (this.waveOut != null)
            {
                try
                {
                    this.waveOut.Stop();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Only acts once the player reports Stopped, so it never cuts off audio that is still
        /// playing.
        /// </summary>
        public void Cleanup()
        {
            if (this.waveOut != null && this.waveOut.PlaybackState == PlaybackState.Stopped)
            {
                if (this.waveOut != null)
                {
                    this.waveOut.Stop();
                    this.waveOut.Dispose();
                    this.waveOut = null;
                }

                if (this.waveChannel != null)
                {
                    this.waveChannel.Dispose();
                    this.waveChannel = null;
                }
            }
        }

        private WaveOutEvent waveOut;
        private MemoryStream audioStream;
        private WaveChannel32 waveChannel;


    }


}
