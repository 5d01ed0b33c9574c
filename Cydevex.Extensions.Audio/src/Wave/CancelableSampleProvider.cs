/*
 * Forwards sample reads to the wrapped provider until the token is cancelled; after that every
 * read returns 0, which ends the stream for the reader.
 */
using System.Threading;
using NAudio.Wave;

namespace Cydevex.Extensions.Audio.Wave {
    public class CancelableSampleProvider(
        ISampleProvider sampleProvider,
        CancellationToken token)
        : ISampleProvider {
        public int Read(float[] buffer, int offset, int count) {
            // Checked only when a read starts, so a read already running in the inner provider
            // finishes normally.
            if (token.IsCancellationRequested) return 0;
            return sampleProvider.Read(
                buffer,
                offset,
                count
            );
        }

        public WaveFormat WaveFormat => sampleProvider.WaveFormat;
    }
}
