using System;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;

namespace Cydevex.Extensions.Audio.Wave {
    /// <summary>
    /// Finds the pitch by average magnitude difference: the lag with the smallest summed difference
    /// between the signal and itself shifted by that lag.
    /// </summary>
    public sealed class AmdfPitchDetection(
        double minHz = 60,
        double maxHz = 250)
        : IPitchDetector16 {
        private readonly ILogger _logger = LogManager.CreateLogger(nameof(AmdfPitchDetection));

        public double DetectMaxHz { get; } = maxHz;
        public double DetectMinHz { get; } = minHz;

        /// <summary>
        /// Returns 0 when no positive lag was found; otherwise the frequency is sampleRate / lag,
        /// so a lag of 100 at 22050 Hz gives 220.5 Hz.
        /// </summary>
        public double DetectPitchFrequency(ReadOnlySpan<short> data, int sampleRate) {
            var index = DetectPitchIndex(data, sampleRate);
            if (index <= 0) return 0;
            return (double)sampleRate / index;
        }

        /// <summary>
        /// Calculate the error between the signal and its delayed version
        /// </summary>
        /// <param name="buf">short data span</param>
        /// <param name="offset">Sampling point of the delayed signal</param>
        /// <param name="length">Sum legth</param>
        /// <returns>Sum of difference between there signal by offset</returns>
        private static int GetDiffSum(ReadOnlySpan<short> buf, int offset, int length) {
            // Sums absolute differences in an int; the span must hold at least offset + length
            // samples or the indexer throws.
            var diff = 0;
            for (var i = 0; i < length; i++) {
                var v1 = buf[offset + i];
                var v2 = buf[i];
                var temp = v1 - v2;
                diff += Math.Abs(temp);
            }

            return diff;
        }

        /// <summary>
        /// Detect sound pitch frequency
        /// </summary>
        /// <param name="data">short data span</param>
        /// <param name="sampleRate">sample rate</param>
        /// <returns>time index by sampling as pich</returns>
        public int DetectPitchIndex(ReadOnlySpan<short> data, int sampleRate) {
            // Lags run from sampleRate / maxHz up to sampleRate / minHz; at 22050 Hz with 60 to
            // 250 Hz that is 88 to 367 samples.
            var offsetBase = (int)(sampleRate / DetectMaxHz);
            var calculateSumLength = (int)(sampleRate / DetectMinHz);
            var offset = offsetBase;
            var length = calculateSumLength;
            var minSum = int.MaxValue;
            // Each lag compares calculateSumLength samples, so data needs about twice sampleRate /
            // minHz samples.
            for (var i = offsetBase; i < length; i++) {
                var curSum = GetDiffSum(
                    data,
                    i,
                    calculateSumLength
                );
                // A strict comparison keeps the first, shortest lag among equal sums.
                if (curSum >= minSum) continue;
                minSum = curSum;
                offset = i;
            }

            return offset;
        }
    }
}
