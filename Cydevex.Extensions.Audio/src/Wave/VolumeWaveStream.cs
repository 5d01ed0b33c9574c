/*
 * Plays a wave stream through a volume stage: the source is turned into float samples, scaled by
 * Volume and turned back into bytes. The output keeps 8, 16 or 24-bit PCM or IEEE float where the
 * source uses it, and falls back to 16-bit PCM otherwise, including for a null format. Length,
 * Position and the time properties pass straight to the source. They therefore count source bytes,
 * which differ from the bytes Read returns when the sample width changes.
 */
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Cydevex.Extensions.Audio.Wave;

public sealed class VolumeWaveStream : WaveStream
{
    readonly WaveStream _sourceStream;
    readonly VolumeSampleProvider _volumeSampleProvider;
    readonly IWaveProvider _waveProvider;

    public VolumeWaveStream(WaveStream sourceStream)
    {
        _sourceStream = sourceStream;
        // Read pulls through this chain, so each read advances the source stream and with it
        // Position.
        var serSampleProvider = _sourceStream.ToSampleProvider();
        _volumeSampleProvider = new VolumeSampleProvider(serSampleProvider);
        _waveProvider = sourceStream.WaveFormat?.Encoding switch {
            WaveFormatEncoding.Pcm => sourceStream.WaveFormat.BitsPerSample switch {
                8 => new SampleToWaveProvider8(_volumeSampleProvider),
                16 => new SampleToWaveProvider16(_volumeSampleProvider),
                24 => new SampleToWaveProvider24(_volumeSampleProvider),
                _ => new SampleToWaveProvider16(_volumeSampleProvider),
            },
            WaveFormatEncoding.IeeeFloat => new SampleToWaveProvider(_volumeSampleProvider),
            _ => new SampleToWaveProvider16(_volumeSampleProvider),
        };
    }

    /// <summary>
    /// This reports the format of the bytes Read returns, which is 16-bit PCM whenever the
    /// default 16-bit branch above was used.
    /// </summary>
    public override WaveFormat WaveFormat => _waveProvider.WaveFormat;

    public override long Length => _sourceStream.Length;

    /// <summary>
    /// A multiplier applied to every sample: 1 leaves samples unchanged, and a new value applies to
    /// samples read after it is set.
    /// </summary>
    public float Volume {
        get => _volumeSampleProvider.Volume;
        set => _volumeSampleProvider.Volume = value;
    }

    public override long Position {
        get => _sourceStream.Position;
        set => _sourceStream.Position = value;
    }

    public override TimeSpan TotalTime => _sourceStream.TotalTime;
    public override TimeSpan CurrentTime { get => _sourceStream.CurrentTime; set => _sourceStream.CurrentTime = value; }

    public override int Read(byte[] buffer, int offset, int count)
    {
        return _waveProvider.Read(buffer, offset, count);
    }
}
