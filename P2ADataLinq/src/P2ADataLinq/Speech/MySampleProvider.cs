/*
 * Passes samples from a source provider through one peaking-EQ biquad per channel, which boosts or
 * cuts the center band by Gain decibels. The filter's Q comes from the intensity argument, scaled
 * by the distance between the active channel's controller and the user's aircraft. Update runs
 * only from the constructors, so that distance is read once per instance.
 */
using System;
using NAudio.Wave;
using NAudio.Dsp;
using NAudio.Wave.SampleProviders;
using System.Windows.Media;
using P2ADataLinq.Speech;
using P2ADataLinq.Data;

namespace P2ADataLinq.Speech
{
    public class MySampleProvider : ISampleProvider
    {
        private ISampleProvider source;
        private float cuttOffFreq, Gain;
        private int _channels;

        private BiQuadFilter[] filters;

        public MySampleProvider(ISampleProvider sourceProvider, int cutOffFreq, float dbGain, float distortionIntensity)
        {
            source = sourceProvider;
            cuttOffFreq = cutOffFreq;
            Gain = dbGain;
            _channels = sourceProvider.WaveFormat.Channels;
            filters = new BiQuadFilter[_channels];
            Update(distortionIntensity);
        }

        public MySampleProvider(SmbPitchShiftingSampleProvider sourceProvider, int cutOffFreq, float dbGain, float distortionIntensity)
        {
            source = sourceProvider;
            cuttOffFreq = cutOffFreq;
            Gain = dbGain;
            _channels = sourceProvider.WaveFormat.Channels;
            filters = new BiQuadFilter[_channels];
            Update(distortionIntensity);
        }

        /// <summary>
        /// Converts a bandwidth in octaves to Q as sqrt(2^N)/(2^N - 1). An input of 1 gives about
        /// 1.41, and 0 makes the denominator zero.
        /// </summary>
        private float calcSpeechIntensity(float dbGain)
        {
            return (float)(Math.Sqrt(Math.Pow(2, dbGain)) / (Math.Pow(2, dbGain) - 1));
        }

        void Update(float dbGain)
        {
            var db = dbGain;

            if(ComChannelMgr.ActiveChannel != null && ComChannelMgr.ActiveChannel.controller != null && ComChannelMgr.ActiveChannel.controller.Position != null)
            {
                // Distance over 250 is clamped to 0.25 through 1. A distance of 100 gives 0.4,
                // which scales the intensity to 40 percent, and at 250 or more the intensity is
                // left unchanged.
                var r = Math.Min(1.0, Math.Max(0.25, DataMgr.userAcft.DistanceTo(ComChannelMgr.ActiveChannel.controller.Position, true) / 250.0));
                db = dbGain * (float)r;
            }

            for (int n = 0; n < _channels; n++)
            {
                // Each channel's filter is created on first use and retuned in place after that.
                if (filters[n] == null)
                {
                    filters[n] = BiQuadFilter.PeakingEQ(source.WaveFormat.SampleRate, cuttOffFreq, calcSpeechIntensity(db), Gain);
                }
                else
                {
                    filters[n].SetPeakingEq(source.WaveFormat.SampleRate, cuttOffFreq, calcSpeechIntensity(db), Gain);
                }
            }
        }

        public WaveFormat WaveFormat { get { return source.WaveFormat; } }

        public int Read(float[] buffer, int offset, int count)
        {
            // assuming everything is 32 bit floating poing - can check the wave format to confirm
            var samplesRead = source.Read(buffer, offset, count);
            for (int n = 0; n < samplesRead; n++)
            {
                // Samples are interleaved, so n % _channels picks the filter for the right
                // channel, provided each read starts on a frame boundary.
                buffer[offset + n] = filters[n % _channels].Transform(buffer[offset + n]);
            }
            return samplesRead;
        }
    }
}
