/*
 * A WaveStream with no data. Read always returns 0 and Length stays 0. The format defaults to
 * 22050 Hz, 16-bit mono unless one is passed in.
 */
using System.Buffers;
using NAudio.Wave;

namespace Cydevex.Extensions.Audio.Wave {
    public sealed class EmptyWaveStream : WaveStream {
        public EmptyWaveStream() : this(new WaveFormat(22050, 16, 1)) {
        }

        public EmptyWaveStream(WaveFormat waveFormat) {
            WaveFormat = waveFormat;
        }

        public override WaveFormat WaveFormat { get; }
        /// <summary>
        /// Never assigned, so it is always 0. Position can be set but does not affect Read.
        /// </summary>
        public override long Length { get; }

        public override long Position { get; set; }

        public override int Read(byte[] buffer, int offset, int count) {
            return 0;
        }
    }
}
