/*
 * Changes the speed of 16-bit audio without changing its pitch, using the PICOLA method. A window
 * of two minimum pitch periods moves over the source. Each cycle finds a pitch period with
 * YinPitchDetector, crossfades to repeat one period (Expand) or drop one (Shrink), then copies lcp
 * more samples unchanged. The lcp count sets the average speed ratio. The window lives in one
 * rented buffer and is returned at the end. The window, the remaining source and GetLcp's rounding
 * error are passed between helpers by span and by ref.
 */
using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Cydevex.Extensions.Audio.Wave;

public static class LegacyPicolaTimeStretcher {
    private static readonly int bytesPerSample = 2;
    private static readonly int PitchMinHz = 60;

    private const double OperationThreshold = 0.01;

    public static void Stretch(
        ReadOnlySpan<byte> source,
        IBufferWriter<byte> writer,
        float fastRatio,
        int samplingRate) {
        // A ratio within 0.01 of 1 writes the source unchanged. A ratio below 1 slows the audio
        // (longer output), and a ratio above 1 speeds it up.
        if (Math.Abs(fastRatio - 1.0) < OperationThreshold) {
            writer.Write(source);
            return;
        }

        if (fastRatio < 1) {
            Expand(source, writer, fastRatio, samplingRate);
            return;
        }

        Shrink(source, writer, fastRatio, samplingRate);
    }

    /// <summary>
    /// After writing one pitch period, the overlap rewrites the window's first period as a
    /// crossfade that starts from the second period and ends on the first. PointerOperate then
    /// writes from the window's start, so one period's material is output twice and the output
    /// grows by pitch samples each cycle.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void Expand(ReadOnlySpan<byte> source, IBufferWriter<byte> writer, float fastRatio, int sampleRate) {
        var compRate = CalcCompRate(1.0 / fastRatio);
        if (Math.Abs(compRate) < double.Epsilon) {
            writer.Write(source);
            return;
        }

        // Window size example: at 22050 Hz, pitchMinLength is 367, so the window holds 734 samples
        // (1468 bytes).
        var pitchMinLength = sampleRate / PitchMinHz;
        var tempLength = pitchMinLength * 2 * bytesPerSample;
        var tempBuffer = ArrayPool<byte>.Shared.Rent(tempLength);
        var tempByteSpan = tempBuffer.AsSpan(0, tempLength);

        ReadOnlySpan<short> readSource = MemoryMarshal.Cast<byte, short>(source);
        var tempSpan = MemoryMarshal.Cast<byte, short>(tempByteSpan);
        // If the source is shorter than one window, the loop never runs and the whole source is
        // written unchanged at the end.
        var sourceTooShort = SourceToTemp(ref readSource, tempSpan);

        var writeSize = 0;
        double error = 0;
        var windowPending = !sourceTooShort;
        while (!sourceTooShort && readSource.Length > 0) {
            var pitch = YinPitchDetector.GetPitchIndex(tempSpan, 0.1f, 0.1f).GetValueOrDefault(pitchMinLength);

            writeSize += TempToOut(tempSpan, writer, pitch);

            // Do Overlap & Add
            OverlapAdd(
                pitch,
                tempSpan[pitch..],
                tempSpan[..]
            );

            var lcp = GetLcp(pitch, compRate, ref error);

            if (PointerOperate(ref readSource, writer, tempSpan, lcp, ref writeSize)) {
                windowPending = false;
                break;
            }
        }

        // The window is still full of unwritten samples only when the loop ended because the
        // source ran out exactly. Any tail shorter than a window is then copied unchanged.
        if (windowPending) writeSize += TempToOut(tempSpan, writer);

        writeSize += TempToOut(readSource, writer);

        ArrayPool<byte>.Shared.Return(tempBuffer);
    }

    /// <summary>
    /// Crossfades the window's first period into its second, deletes the first, and refills the
    /// freed tail from the source. This turns two periods into one and shortens the output by pitch
    /// samples each cycle.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void Shrink(ReadOnlySpan<byte> source, IBufferWriter<byte> writer, float fastRatio, int sampleRate) {
        var compRate = CalcCompRate(1.0 / fastRatio);
        if (Math.Abs(compRate) < double.Epsilon) {
            writer.Write(source);
            return;
        }

        var pitchMinLength = sampleRate / PitchMinHz;
        var tempLength = pitchMinLength * 2 * bytesPerSample;
        var tempBuffer = ArrayPool<byte>.Shared.Rent(tempLength);
        var tempByteSpan = tempBuffer.AsSpan(0, tempLength);

        ReadOnlySpan<short> readSource = MemoryMarshal.Cast<byte, short>(source);
        var tempSpan = MemoryMarshal.Cast<byte, short>(tempByteSpan);

        var writeSize = 0;
        double error = 0;
        var sourceTooShort = SourceToTemp(ref readSource, tempSpan);
        var windowPending = !sourceTooShort;
        while (!sourceTooShort && readSource.Length > 0) {
            var pitch = YinPitchDetector.GetPitchIndex(tempSpan, 0.1f, 0.1f).GetValueOrDefault(pitchMinLength);

            // Do Overlap & Add
            OverlapAdd(
                pitch,
                tempSpan[..pitch],
                tempSpan[pitch..(pitch + pitch)]
            );

            var temp = DeleteTemp(tempSpan, pitch);

            // If the source cannot refill the tail, only the valid part of the window (its length
            // minus pitch) is written before stopping.
            if (SourceToTemp(ref readSource, temp)) {
                writeSize += TempToOut(tempSpan, writer, tempSpan.Length - temp.Length);
                windowPending = false;
                break;
            }

            var lcp = GetLcp(pitch, compRate, ref error);

            if (PointerOperate(ref readSource, writer, tempSpan, lcp, ref writeSize)) {
                windowPending = false;
                break;
            }
        }

        if (windowPending) writeSize += TempToOut(tempSpan, writer);

        writeSize += TempToOut(readSource, writer);

        ArrayPool<byte>.Shared.Return(tempBuffer);
    }

    /// <summary>
    /// Gives the number of samples to copy unchanged per repeated or dropped period. A speed of 0.8
    /// gives 1/(1.25-1) = 4, and a speed of 2 gives 0.5/(1-0.5) = 1. A result of 0 makes the caller
    /// pass the source through.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static double CalcCompRate(double reverseRatio) {
        const double delta = OperationThreshold; //mezzanine value

        if (reverseRatio <= 0) return 0; //invalid setting

        if (Math.Abs(reverseRatio - 1) < delta) return 0; //compress rate is too small

        if (reverseRatio > 1) return 1 / (reverseRatio - 1);

        if (reverseRatio > 0) return reverseRatio / (1 - reverseRatio);

        return 0;
    }

    /// <summary>
    /// Truncates pitch times compRate and carries the fraction in err so the rounding averages out.
    /// For example, pitch 101 with compRate 1.333 gives 134.67; err becomes -0.67, which reaches
    /// -0.5, so 135 is returned and err becomes 0.33.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int GetLcp(int pitch, double compRate, ref double err) {
        var theoreticalLength = pitch * compRate;
        var lcp = (int)theoreticalLength;
        err += lcp - theoreticalLength;

        if (err >= +0.5) {
            err -= 1;
            return lcp - 1;
        }

        if (err <= -0.5) {
            err += 1;
            return lcp + 1;
        }

        return lcp;
    }

    /// <summary>
    /// Writes lcp samples from the window unchanged while keeping the window full. It flushes and
    /// refills whole windows while lcp is at least a window long, then writes the remainder, shifts
    /// the window left and refills its tail. It returns true once the source cannot refill, after
    /// writing what is still valid, so the caller must not write the window again.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool PointerOperate(
        ref ReadOnlySpan<short> source,
        IBufferWriter<byte> writer,
        Span<short> temp,
        int lcp,
        ref int writeSize) {
        var lcpRemain = lcp;

        while (lcpRemain >= temp.Length) {
            writeSize += TempToOut(temp, writer);

            if (SourceToTemp(ref source, temp)) return true;

            lcpRemain -= temp.Length;
        }

        writeSize += TempToOut(temp, writer, lcpRemain);
        var temp2 = DeleteTemp(temp, lcpRemain);

        if (SourceToTemp(ref source, temp2)) {
            writeSize += TempToOut(temp, writer, temp.Length - lcpRemain);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Linear crossfade over tp samples: weight starts on srcSlice and moves to destSlice. Each
    /// result is a weighted mean of two shorts, so the cast cannot overflow.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void OverlapAdd(int tp, ReadOnlySpan<short> srcSlice, Span<short> destSlice) {
        int j;
        var weight = 1.0 / tp;
        for (j = 0; j < tp; j++) {
            var ratio = weight * j;
            var readRatio = srcSlice[j] * (1 - ratio);
            var writeRatio = destSlice[j] * ratio;

            var added = readRatio + writeRatio;

            destSlice[j] = (short)added;
        }
    }

    /// <summary>
    /// Shifts the window left by deleteLength and returns the freed tail, which is deleteLength
    /// samples long, for refilling.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static Span<short> DeleteTemp(Span<short> temp, int deleteLength) {
        var writeLength = temp.Length - deleteLength;

        temp[deleteLength..].CopyTo(temp[..writeLength]);

        return temp[writeLength..];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int TempToOut(ReadOnlySpan<short> temp, IBufferWriter<byte> writer) {
        writer.Write(MemoryMarshal.AsBytes(temp));

        return temp.Length;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int TempToOut(ReadOnlySpan<short> temp, IBufferWriter<byte> writer, int length) {
        writer.Write(MemoryMarshal.AsBytes(temp[..length]));

        return length;
    }

    /// <summary>
    /// Returns true without copying when the source is shorter than the target span. Otherwise it
    /// fills the span and advances the source past the copied samples.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool SourceToTemp(ref ReadOnlySpan<short> source, Span<short> temp) {
        if (source.Length < temp.Length) return true;

        source[..temp.Length].CopyTo(temp);
        source = source[temp.Length..];

        return false;
    }
}
