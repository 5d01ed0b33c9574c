/*
 * Endless IEEE-float noise: each Read fills the requested range with uniform random values from 0
 * up to but not including VolumeLimit and always reports the full count, so it never signals end
 * of stream.
 */
using NAudio.Wave;

namespace Cydevex.Extensions.Audio.Wave;

public sealed class NoiseGenerateSampleProvider(int sampleRate, int channel, float volumeLimit = 0.00025f) : ISampleProvider
{
    public float VolumeLimit => volumeLimit;


    public int Read(float[] buffer, int offset, int count)
    {
        var span = buffer.AsSpan(offset, count);

        for (var i = 0; i < span.Length; i++)
        {
            span[i] = Random.Shared.NextSingle() * VolumeLimit;
        }

        return count;
    }

    public WaveFormat WaveFormat { get; } = WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channel);
}
