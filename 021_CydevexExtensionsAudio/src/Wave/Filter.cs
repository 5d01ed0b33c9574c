using System;
using System.Buffers;
using System.IO.Pipelines;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using NAudio.Dsp;

namespace Cydevex.Extensions.Audio.Wave;

/// <summary>
/// Runs a biquad low-pass over 16-bit samples from a pipe until the pipe is cancelled or completed.
/// </summary>
public static class Filter {
    public static void LowPassFilter(
        PipeReader pipe,
        IBufferWriter<byte> writer,
        int sampleRate = 22050,
        float cutOffFrequency = 6000,
        float q = 0.3f) {
        var filter = BiQuadFilter.LowPassFilter(sampleRate, cutOffFrequency, q);

        while (true) {
            // When no data is ready the loop spins straight back to TryRead without waiting.
            if (!pipe.TryRead(out var result)) continue;

            if (result.IsCanceled) break;

            foreach (var buf in result.Buffer) {
                // Each segment is cast on its own, so a sample split across two segments is not
                // joined.
                ReadOnlySpan<short> readSpan = MemoryMarshal.Cast<byte, short>(buf.Span);
                var writeSpan = MemoryMarshal.Cast<byte, short>(writer.GetSpan(buf.Length));

                for (var i = 0; i < readSpan.Length; i++) writeSpan[i] = ToShort(filter.Transform(ToSingle(readSpan[i])));

                writer.Advance(buf.Length);
            }

            // Marks the whole buffer as consumed, because every segment was written out.
            pipe.AdvanceTo(result.Buffer.End);

            if (result.IsCompleted) break;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static short ToShort(float d) {
        if (d > 1f) d = 1f;
        if (d < -1f) d = -1f;

        return d switch {
            > 0f => Convert.ToInt16(short.MaxValue * d),
            < 0f => Convert.ToInt16(-(short.MinValue * d)),
            _ => Convert.ToInt16(0)
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static float ToSingle(short s) {
        var sf = Convert.ToSingle(s);

        return sf switch {
            > 0f => sf / short.MaxValue,
            < 0f => -(sf / short.MinValue),
            _ => 0 / short.MaxValue
        };
    }
}
