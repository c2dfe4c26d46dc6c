/*
 * Plays a WaveStream repeatedly by rewinding it whenever it runs out, and exposes it as an
 * IWaveProvider. Looping is switched on in the constructor.
 */
using NAudio.Wave;

namespace P2ADataLinq.Speech
{
    public class AudioLoopStream : WaveOut, IWaveProvider
    {
        private WaveStream _sourceStream;

        public AudioLoopStream(WaveStream sourceWaveStream)
        {
            _sourceStream = sourceWaveStream;
            this.EnableLooping = true;
        }

        private bool _enableLooping;
        public bool EnableLooping
        {
            get { return _enableLooping; }
            set { _enableLooping = value; }
        }

        public long Length
        {
            get
            {
                return _sourceStream.Length;
            }
        }

        public long Position
        {
            get
            {
                return _sourceStream.Position;
            }
            set
            {
                _sourceStream.Position = value;
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            int totalBytesRead = 0;

            while (totalBytesRead < count)
            {
                int bytesRead = _sourceStream.Read(buffer, offset + totalBytesRead, count - totalBytesRead);
                // End of data is either a zero-byte read or a position past Length. Rewinding then
                // lets the while loop fill the rest of the buffer: if 1000 bytes are asked for
                // with 600 left, it reads 600, then 400 from the start.
                if (bytesRead == 0 || _sourceStream.Position > _sourceStream.Length)
                {
                    // Stopping when the position is already 0 keeps an empty source from spinning
                    // forever. With looping off, the short count is returned instead.
                    if (_sourceStream.Position == 0 || !EnableLooping)
                    {
                        break;
                    }
                    // loop
                    _sourceStream.Position = 0;
                }
                totalBytesRead += bytesRead;
            }
            return totalBytesRead;
        }

        public WaveFormat WaveFormat
        {
            get { return _sourceStream.WaveFormat; }
        }
    }
}
