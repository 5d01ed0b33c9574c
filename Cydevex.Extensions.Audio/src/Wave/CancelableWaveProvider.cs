/*
 * Forwards byte reads to the wrapped wave provider until the token is cancelled; after that every
 * read returns 0 and the stream ends.
 */
using System.Threading;
using NAudio.Wave;

namespace Cydevex.Extensions.Audio.Wave {
    public class CancelableWaveProvider(
        IWaveProvider waveProvider,
        CancellationToken token)
        : IWaveProvider {
        public int Read(byte[] buffer, int offset, int count) {
            // Cancellation is seen only at the start of a call, and the inner provider is not read
            // again.
            if (token.IsCancellationRequested) return 0;
            return waveProvider.Read(
                buffer,
                offset,
                count
            );
        }

        public WaveFormat WaveFormat => waveProvider.WaveFormat;
    }
}
