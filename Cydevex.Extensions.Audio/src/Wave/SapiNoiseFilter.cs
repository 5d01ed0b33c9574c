/*
 * Runs a biquad low-pass filter (6000 Hz cutoff, Q 0.3) in place over a byte array of 16-bit
 * samples, converting each to a float in [-1, 1] and back. One filter instance carries its state
 * across all samples in order.
 */
using System;
using System.Runtime.InteropServices;
using NAudio.Dsp;

namespace Cydevex.Extensions.Audio.Wave;

public static class SapiNoiseFilter
{
    public static void Apply16(byte[] wave, int sampleRate)
    {

        Apply16LowPass(wave, sampleRate);
    }

    static void Apply16LowPass(byte[] wave, int sampleRate)
    {
        var byteSpan = (Span<byte>)wave;
        var readShortSpan = (ReadOnlySpan<short>)MemoryMarshal.Cast<byte, short>(byteSpan);
        var writeShortSpan = MemoryMarshal.Cast<byte, short>(byteSpan);
        var filter = BiQuadFilter.LowPassFilter(sampleRate, 6000, 0.3f);

        for (var i = 0; i < readShortSpan.Length; i++)
        {
            var s = readShortSpan[i];
            var f = ToSingle(s);
            var transformedSample = filter.Transform(f);
            var transSample = ToShort(transformedSample);
            writeShortSpan[i] = transSample;
        }
    }

    /// <summary>
    /// Clamps to [-1, 1]. Positives scale by 32767 and negatives by 32768, so -1 maps to -32768.
    /// Convert.ToInt16 rounds to the nearest value.
    /// </summary>
    static short ToShort(float d)
    {
        if (d > 1)
            d = 1f;
        if (d < -1)
            d = -1f;

        if (d > 0)
            return Convert.ToInt16(short.MaxValue*d);
        if (d < 0)
            return Convert.ToInt16(-(short.MinValue*d));
        return 0;
    }

    /// <summary>
    /// Inverse of ToShort: -32768 maps to -1 and 32767 to 1.
    /// </summary>
    private static float ToSingle(short s)
    {
        var float32 = Convert.ToSingle(s);
        if (float32 > 0)
            return float32 / short.MaxValue;
        if (float32 < 0)
            return -(float32 / short.MinValue);
        return 0;
    }
}
