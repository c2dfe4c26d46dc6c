/*
 * Wraps a wave stream so that playback reads pass through MySampleProvider with the given cut-off,
 * gain and distortion settings.
 */
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace P2ADataLinq.Speech
{
    /// <summary>A voice recording played through the radio distortion filter (MySampleProvider).</summary>
    public class MyWaveProvider : IWaveProvider
    {
        private readonly IWaveProvider output;

        public MyWaveProvider(WaveStream source, int cutOffFreq, float dbGain, float distortionIntensity)
        {
            // The source becomes float samples for the filter, then wave bytes again for the
            // output device.
            output = new SampleToWaveProvider(new MySampleProvider(source.ToSampleProvider(), cutOffFreq, dbGain, distortionIntensity));
        }

        public WaveFormat WaveFormat => output.WaveFormat;

        public int Read(byte[] buffer, int offset, int count) => output.Read(buffer, offset, count);
    }
}
