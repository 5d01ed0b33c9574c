/*
 * Passes samples through from the inner provider. Once the inner provider returns 0, it pads with
 * zero samples until at least minimumCount samples in total have been returned. ReadSamples counts
 * both the real samples and the padding.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using NAudio.Wave;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.Extensions.Audio.Wave;

[Logging]
public sealed class MinimumCountSampleProvider(ISampleProvider sampleProvider, int minimumCount)
    : ISampleProvider {
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(MinimumCountSampleProvider));

    [IgnoreDataMember]
    private readonly ILogger<MinimumCountSampleProvider> _logger = LogManager.CreateLogger<MinimumCountSampleProvider>();

    public int ReadSamples { get; private set; }

    public int Read(float[] buffer, int offset, int count) {
        var readSize = sampleProvider.Read(
            buffer,
            offset,
            count
        );
        ReadSamples += readSize;

        // Every call asks the source first, so padding starts only on a call where the source
        // returns 0.
        if (readSize > 0) return readSize;

        return ReadRemains(buffer, offset, count);
    }

    public WaveFormat WaveFormat => sampleProvider.WaveFormat;

    private int ReadRemains(float[] buffer, int offset, int count) {
        // For example, with minimumCount 1000 after 600 real samples, a read of 512 gets 400 zeros
        // and the next read gets 0.
        var remain = minimumCount - ReadSamples;

        if (remain <= 0) return 0;

        var readRemains = Convert.ToInt32(Math.Min(remain, count));
        for (var i = offset; i < offset + readRemains; i++) buffer[i] = 0;
        ReadSamples += readRemains;

        return readRemains;
    }
}
