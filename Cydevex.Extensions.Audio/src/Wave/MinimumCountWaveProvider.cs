/*
 * The byte version of minimum-length padding: it forwards the source until the source returns 0,
 * then adds zero bytes until minimumCount bytes in total have been returned.
 */
using System;
using NAudio.Wave;

namespace Cydevex.Extensions.Audio.Wave {
    internal class MinimumCountWaveProvider(
        IWaveProvider waveProvider,
        int minimumCount)
        : IWaveProvider {
        /// <summary>
        /// Set the first time the source returns 0; after that the source is never read again and
        /// only padding is served.
        /// </summary>
        private bool done;

        public int ReadSamples { get; private set; }

        public int Read(byte[] buffer, int offset, int count) {
            if (!done) {
                var readSize = waveProvider.Read(buffer, offset, count);
                ReadSamples += readSize;

                if (readSize > 0) return readSize;

                done = true;
            }

            return ReadRemains(buffer, offset, count);
        }

        public WaveFormat WaveFormat => waveProvider.WaveFormat;

        private int ReadRemains(byte[] buffer, int offset, int count) {
            // Counts are in bytes here; for example a minimum of 4410 after 4000 bytes gives 410
            // zero bytes in total.
            var remain = minimumCount - ReadSamples;

            if (remain <= 0) return 0;

            var readRemains = Convert.ToInt32(Math.Min(remain, count));
            for (var i = offset; i < offset + readRemains; i++) buffer[i] = 0;
            ReadSamples += readRemains;

            return readRemains;
        }
    }
}
