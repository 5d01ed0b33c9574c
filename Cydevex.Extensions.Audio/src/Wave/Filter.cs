/*
 * Streams 16-bit samples from a PipeReader through one NAudio low-pass BiQuadFilter into a buffer
 * writer, until the pipe completes or a read is cancelled. Each sample is scaled to the range -1
 * to 1, filtered, then clamped and scaled back. The single filter instance keeps its state across
 * segments and reads, so the output is one continuous filtered signal. An odd byte at the end of a
 * segment is kept in pending and joined with the first byte of the next segment.
 */
using System;
using System.Buffers;
using System.IO.Pipelines;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using NAudio.Dsp;

namespace Cydevex.Extensions.Audio.Wave;

public static class Filter {
    public static void LowPassFilter(
        PipeReader pipe,
        IBufferWriter<byte> writer,
        int sampleRate = 22050,
        float cutOffFrequency = 6000,
        float q = 0.3f) {
        var filter = BiQuadFilter.LowPassFilter(sampleRate, cutOffFrequency, q);
        var pending = -1;
        Span<byte> pair = stackalloc byte[2];

        while (true) {
            // TryRead does not wait; when nothing is buffered, the loop tries again at once.
            if (!pipe.TryRead(out var result)) continue;

            if (result.IsCanceled) break;

            foreach (var buf in result.Buffer) {
                // A sample split across two segments is joined from the byte kept in pending.
                var bytes = buf.Span;
                // The kept byte is the low-address half of the sample and the new segment's first
                // byte is the other half, read in native byte order.
                if (pending >= 0 && !bytes.IsEmpty) {
                    pair[0] = (byte)pending;
                    pair[1] = bytes[0];
                    MemoryMarshal.Cast<byte, short>(writer.GetSpan(2))[0] =
                        ToShort(filter.Transform(ToSingle(MemoryMarshal.Read<short>(pair))));
                    writer.Advance(2);
                    bytes = bytes.Slice(1);
                    pending = -1;
                }

                // Rounds down to an even count; for example a 5-byte segment filters 4 bytes (two
                // samples) and keeps byte 4. If the next segment has 3 bytes, it yields the joined
                // sample and then one more.
                var even = bytes.Length & ~1;
                if (bytes.Length != even) pending = bytes[even];

                ReadOnlySpan<short> readSpan = MemoryMarshal.Cast<byte, short>(bytes.Slice(0, even));
                var writeSpan = MemoryMarshal.Cast<byte, short>(writer.GetSpan(even));

                for (var i = 0; i < readSpan.Length; i++) writeSpan[i] = ToShort(filter.Transform(ToSingle(readSpan[i])));

                writer.Advance(even);
            }

            // Marks the whole buffer as consumed, because every segment was written out or kept in pending.
            pipe.AdvanceTo(result.Buffer.End);

            // Tested after AdvanceTo, so the final buffer is marked consumed before the loop
            // exits.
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
