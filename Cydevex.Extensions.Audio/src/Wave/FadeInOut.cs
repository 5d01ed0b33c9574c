/*
 * Mutes the edges of a 16-bit sample buffer in place: the same bytes are read and written as
 * shorts. Every other sample goes through a float round trip that returns the same value.
 */
using System;
using System.Runtime.InteropServices;

namespace Cydevex.Extensions.Audio.Wave;

public static class FadeInOut {
    public static void Apply16(byte[] wave) {
        ApplyFadeInOut(wave);
    }

    private static void ApplyFadeInOut(byte[] wave) {
        var byteSpan = wave.AsSpan();
        ReadOnlySpan<short> readSpan = MemoryMarshal.Cast<byte, short>(byteSpan);
        var writeSpan = MemoryMarshal.Cast<byte, short>(byteSpan);

        for (var i = 0; i < readSpan.Length; i++) {
            var processed = ToShort(Fade(ToSingle(readSpan[i]), i, readSpan.Length));

            writeSpan[i] = processed;
        }
    }

    private static float Fade(float sample, int i, int length) {
        var inFader = InFade(i);
        var outFader = OutFade(i, length);
        var fader = Math.Min(inFader, outFader);

        return sample * fader;
    }

    /// <summary>
    /// A hard cut, not a ramp: indices 0 to 44 and the last 44 samples get factor 0. For a length
    /// of 1000, indices 0 to 44 and 956 to 999 become silent.
    /// </summary>
    private static float InFade(int i) => i > 44 ? 1 : 0;
    private static float OutFade(int i, int length) => length - i > 44 ? 1 : 0;

    private static short ToShort(float d) {
        if (d > 1f) d = 1f;
        if (d < -1f) d = -1f;

        return d switch {
            > 0f => Convert.ToInt16(short.MaxValue * d),
            < 0f => Convert.ToInt16(-(short.MinValue * d)),
            _ => Convert.ToInt16(0)
        };
    }

    /// <summary>
    /// Positive values are divided by 32767 and negative values by 32768, matching ToShort so each
    /// sample survives the round trip; for example -32768 maps to -1 and back to -32768.
    /// </summary>
    private static float ToSingle(short s) {
        var sf = Convert.ToSingle(s);

        return sf switch {
            > 0f => sf / short.MaxValue,
            < 0f => -(sf / short.MinValue),
            _ => 0 / short.MaxValue
        };
    }
}
