/*
 * Synchronous encoder contract: the accepted wave format, a blocking write of a provider's audio,
 * and disposal.
 */
using NAudio.Wave;

namespace Cydevex.Extensions.Audio.Recording;

public interface ISyncStreamEncoder : IDisposable
{
    WaveFormat InputFormat { get; }

    void Write(IWaveProvider waveProvider);
}
