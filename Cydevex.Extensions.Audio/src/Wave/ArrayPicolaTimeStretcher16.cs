/*
 * Time-stretches 16-bit samples by inserting or removing whole pitch periods. A window of two
 * minimum pitch periods sits in a temporary buffer, YinPitchDetectionImpl16 finds the period in
 * it, and Expand (ratio below 1) adds a crossfaded period while Shrink (ratio above 1) merges two
 * periods into one. After each edit GetLcp picks how many samples to copy unchanged and
 * PointerOperate copies them while refilling the window. Helpers move data by advancing spans
 * passed by ref; once the source cannot refill the window, the pending window and leftover source
 * are copied out unchanged.
 */
using System.Linq;
using System.Runtime.InteropServices;

namespace Cydevex.Extensions.Audio.Wave;

/// <summary>A class that implements Time-scale Modification Algorithm</summary>
public static class ArrayPicolaTimeStretcher16
{
    private static readonly int PitchMinHz = 60;
    private const double OperationThreshold = 0.01;
    private const int BytesPerSample = 2;

    public static byte[] Stretch(byte[] source, float fastRatio, int samplingRate)
    {
        // Ratios within 0.01 of 1 return the same array instance, not a copy.
        if (Math.Abs(fastRatio - 1.0) < OperationThreshold)
        {
            return source;
        }

        if (fastRatio < 1.0)
        {
            return Expand(source, fastRatio, samplingRate);
        }
        else
        {
            return Shrink(source, fastRatio, samplingRate);
        }
    }

    private static byte[] Expand(byte[] source, float fastRatio, int sampleRate)
    {
        var reverseRatio = 1.0 / fastRatio; // 倍率計算のため逆数にする
        var compRate = CalcCompRate(reverseRatio);

        if (Math.Abs(compRate) < double.Epsilon)
        {
            return source;
        }

        // The output buffer is the source length times ceil(1/fastRatio)+1, e.g. three times the
        // source for fastRatio 0.5, so the inserted periods fit.
        var n = (int)(Math.Ceiling(reverseRatio) + 1);

        // min is the fallback period in samples, e.g. 48000/60 = 800, and half the window: the
        // window holds 2*min shorts (1600 samples, 3200 bytes).
        var min = sampleRate / PitchMinHz;

        var sourceBuffer = new byte[source.Length * n];
        var tempBuffer = new byte[min * BytesPerSample * 2];

        ReadOnlySpan<short> sourceSpan = MemoryMarshal.Cast<byte, short>(source.AsSpan());
        var destSpan = MemoryMarshal.Cast<byte, short>(sourceBuffer.AsSpan());
        var tempSpan = MemoryMarshal.Cast<byte, short>(tempBuffer.AsSpan());

        // A source shorter than the window skips all processing and is copied unchanged at the
        // end.
        var filled = !SourceToTemp(ref sourceSpan, tempSpan);
        var totalWriteSize = 0;

        var err = 0.0;
        // Stays true only if the loop ends because the source ran out exactly, so the unwritten
        // window is flushed after the loop.
        var windowPending = filled;
        while (filled && sourceSpan.Length > 0)
        {
            var pitch = YinPitchDetectionImpl16.GetPitchIndex(tempSpan, sampleRate);
            if (pitch < 0)
            {
                pitch = min;
            }
            // The first period is written as is, then OverlapAdd overwrites it in the window with
            // a crossfade from the second period into the first, and PointerOperate writes that
            // blended period again as the start of its lcp samples; output gains one period while
            // the source advances only by lcp.
            totalWriteSize += TempToOut(tempSpan, ref destSpan, pitch);
            OverlapAdd(
                pitch,
                tempSpan.Slice(pitch, tempSpan.Length - pitch),
                tempSpan.Slice(0, tempSpan.Length)
            );

            var lcp = GetLcp(pitch, compRate, ref err);
            if (PointerOperate(ref sourceSpan, ref destSpan, tempSpan, lcp, ref totalWriteSize))
            {
                windowPending = false;
                break;
            }
        }

        if (windowPending)
        {
            totalWriteSize += TempToOut(tempSpan, ref destSpan);
        }

        totalWriteSize += TempToOut(sourceSpan, ref destSpan);

        // totalWriteSize counts 16-bit samples, hence BytesPerSample when trimming the oversized
        // buffer.
        return [.. sourceBuffer.Take(totalWriteSize * BytesPerSample)];
    }

    private static byte[] Shrink(byte[] source, float fastRatio, int sampleRate)
    {
        var reverseRatio = 1.0 / fastRatio; // 倍率計算のため逆数にする
        var compRate = CalcCompRate(reverseRatio);

        if (Math.Abs(compRate) < double.Epsilon)
        {
            return source;
        }

        var n = (int)(Math.Ceiling(reverseRatio) + 1);

        var min = sampleRate / PitchMinHz;

        var sourceBuffer = new byte[source.Length * n];
        var tempBuffer = new byte[min * BytesPerSample * 2];

        ReadOnlySpan<short> sourceSpan = MemoryMarshal.Cast<byte, short>(source.AsSpan());
        var destSpan = MemoryMarshal.Cast<byte, short>(sourceBuffer.AsSpan());
        var tempSpan = MemoryMarshal.Cast<byte, short>(tempBuffer.AsSpan());

        var filled = !SourceToTemp(ref sourceSpan, tempSpan);
        var totalWriteSize = 0;

        var err = 0.0;
        var windowPending = filled;
        while (filled && sourceSpan.Length > 0)
        {
            var pitch = YinPitchDetectionImpl16.GetPitchIndex(tempSpan, sampleRate);
            if (pitch < 0)
            {
                pitch = min;
            }

            // The second period becomes a crossfade from the first into it, then DeleteTemp drops
            // the first, so one period is consumed unwritten; with fastRatio 2, compRate is 1 and
            // each removed period is followed by one copied period, halving the length.
            OverlapAdd(
                pitch,
                tempSpan.Slice(0, pitch),
                tempSpan.Slice(pitch, pitch)
            ); // 削除する区間の波形重み付け
            var next = DeleteTemp(tempSpan, pitch);
            // If the freed tail cannot be refilled, the kept samples are written and the leftover
            // source is copied after the loop.
            if (SourceToTemp(ref sourceSpan, next))
            {
                totalWriteSize += TempToOut(tempSpan, ref destSpan, tempSpan.Length - pitch);
                windowPending = false;
                break;
            }

            var lcp = GetLcp(pitch, compRate, ref err);
            if (PointerOperate(ref sourceSpan, ref destSpan, tempSpan, lcp, ref totalWriteSize))
            {
                windowPending = false;
                break;
            }
        }

        if (windowPending)
        {
            totalWriteSize += TempToOut(tempSpan, ref destSpan);
        }

        totalWriteSize += TempToOut(sourceSpan, ref destSpan);

        return [.. sourceBuffer.Take(totalWriteSize * BytesPerSample)];
    }

    /// <summary>
    /// Converts the inverse ratio into the number of pitch periods to copy straight through per
    /// repeated or dropped period. For example, 1/r = 2 gives 1/(2-1) = 1, and 1/r = 0.5 gives
    /// 0.5/(1-0.5) = 1. A value within 0.01 of 1 gives 0, and callers then return the source
    /// unchanged.
    /// </summary>
    private static double CalcCompRate(double reverseRatio)
    {
        if (reverseRatio <= 0.0)
        {
            return 0.0;
        }

        if (Math.Abs(reverseRatio - 1.0) < OperationThreshold)
        {
            return 0.0;
        }

        if (reverseRatio > 1.0)
        {
            return 1 / (reverseRatio - 1);
        }
        else if (reverseRatio > 0.0)
        {
            return reverseRatio / (1 - reverseRatio);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>LCP (最小声音片)を計算する</summary>
    private static int GetLcp(int pitch, double compRate, ref double err)
    {
        // Truncation loss accumulates in err and is repaid one sample at a time: with pitch 100
        // and compRate 1/3, x is 33.33 and successive calls return 33, 34, 33, totalling 100.
        var x = pitch * compRate;
        var lcp = (int)x;
        err += (lcp - x);
        if (err >= 0.5)
        {
            err -= 1.0;
            return lcp - 1;
        }
        else if (err <= -0.5)
        {
            err += 1.0;
            return lcp + 1;
        }
        else
        {
            return lcp;
        }
    }

    /// <summary>LCPの値に基づいてオリジナル波形とポインタを操作する</summary>
    private static bool PointerOperate(
        ref ReadOnlySpan<short> source,
        ref Span<short> output,
        Span<short> temp,
        int lcp,
        ref int writeSize
    )
    {
        // Whole windows are written and refilled while lcp is at least a window long; then the
        // rest is written and the window is shifted by it and topped up. Returning true means the
        // source cannot refill, and every sample already in the window has been written.
        var remain = lcp;

        // tempを複数回出力して良い (次に移動する分がすごく遠いとき)
        while (remain >= temp.Length)
        {
            writeSize += TempToOut(temp, ref output);
            if (SourceToTemp(ref source, temp))
            {
                return true;
            }
            remain -= temp.Length;
        }

        writeSize += TempToOut(temp, ref output, remain);
        var next = DeleteTemp(temp, remain);

        if (SourceToTemp(ref source, next))
        {
            writeSize += TempToOut(temp, ref output, temp.Length - remain);
            return true;
        }

        return false;
    }

    /// <summary>波形の(線形)重ね合わせ</summary>
    private static void OverlapAdd(int tp, ReadOnlySpan<short> srcSlice, Span<short> destSlice)
    {
        // At i = 0 the result is srcSlice alone; the weight moves toward destSlice by 1/tp per
        // sample. Both slices need tp samples; the cast to short truncates toward zero.
        var d = 1.0 / tp;
        for (var i = 0; i < tp; i++)
        {
            var weightDest = (double)d * i; // destの線形重み (0→1)
            var weightSrc = 1 - weightDest; // sourceの線形重み (1→0)
            double oldSample = srcSlice[i];
            double newSample = destSlice[i];
            var d1 = oldSample * weightSrc;
            var d2 = newSample * weightDest;
            var weightedSample = d1 + d2;

            // 重みづけられた和を再度テンポラリに設定
            destSlice[i] = (short)weightedSample;
        }
    }

    /// <summary>一時領域のデータ削除</summary>
    private static Span<short> DeleteTemp(Span<short> temp, int deleteLength)
    {
        // Returns the freed tail, deleteLength samples long, for SourceToTemp to refill.
        var holdLength = temp.Length - deleteLength;

        temp.Slice(deleteLength, holdLength).CopyTo(temp.Slice(0, holdLength));

        return temp.Slice(holdLength, temp.Length - holdLength);
    }

    /// <summary>一時領域のデータを実データに反映させる</summary>
    private static int TempToOut(ReadOnlySpan<short> temp, ref Span<short> output)
    {
        temp.CopyTo(output);

        output = output.Slice(temp.Length, output.Length - temp.Length);
        return temp.Length;
    }

    /// <summary>一時領域のデータを実データに反映させる (長さ指定ver)</summary>
    private static int TempToOut(ReadOnlySpan<short> temp, ref Span<short> output, int length)
    {
        temp.Slice(0, length).CopyTo(output);

        output = output.Slice(length, output.Length - length);
        return length;
    }

    /// <summary>実データをTEMPへ転送</summary>
    private static bool SourceToTemp(ref ReadOnlySpan<short> source, Span<short> temp)
    {
        // When the source cannot fill all of temp, nothing moves and true signals the end; the
        // leftover stays in source for the final copy.
        if (source.Length >= temp.Length)
        {
            source.Slice(0, temp.Length).CopyTo(temp);

            source = source.Slice(temp.Length, source.Length - temp.Length);
            return false;
        }
        else
        {
            return true;
        }
    }
}
