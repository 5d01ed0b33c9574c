/*
 * Time-stretches 16-bit audio bytes by fastRatio using the injected pitch detector. The work is
 * handed to PicolaTimeStretcher16Impl, and the input-to-output length ratio is logged at trace
 * level.
 */
using System;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;

namespace Cydevex.Extensions.Audio.Wave;

public class PicolaTimeStretcher(IPitchDetector16 pitchDetector16) : ITimeStretcher16 {
    private readonly ILogger<PicolaTimeStretcher> _logger = LogManager.CreateLogger<PicolaTimeStretcher>();

    public byte[] Stretch(byte[] source, int samplingRate, float fastRatio) {
        // Returns the same source array, not a copy, for ratios below 0.01 or within 0.01 of 1.
        if (fastRatio < 0.01) return source;
        if (Math.Abs(fastRatio - 1.0f) < 0.01) return source;

        var stretched = PicolaTimeStretcher16Impl.Stretch(source, fastRatio, samplingRate, pitchDetector16);

        // Because of ?., the interpolated message is built only when OnTrace() returns non-null.
        _logger.OnTrace()?.LogTrace(
            $"Source Length={source.Length}, Stretched Length={stretched.Length}, Ratio={fastRatio}, RealRatio={(double)source.Length / stretched.Length}"
        );

        return stretched;
    }
}
