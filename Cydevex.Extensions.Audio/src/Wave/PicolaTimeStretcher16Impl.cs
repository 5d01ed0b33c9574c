/*
 * Changes the playback speed of 16-bit PCM audio held in one byte array, without changing its
 * pitch. Stretch sends ratios below 1 to Expand, which makes the output longer, and ratios above 1
 * to Shrink, which makes it shorter. Both slide a window of two lowest-pitch periods over the
 * input and ask the detector for a pitch period. They cross-fade one period with the next, then
 * use PointerOperate to copy lcp samples straight through before the next splice. SourceToTemp,
 * DeleteTemp and TempToOut move samples between the input span, the window and the output span,
 * and each advances the span it consumes, while err carries rounding error between cycles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Cydevex.Extensions.Audio.Wave;

internal static class PicolaTimeStretcher16Impl
{
    /// <summary>
    /// Size of one sample in bytes. The byte buffers are viewed as short spans, and sample counts
    /// are multiplied by this to get back to bytes.
    /// </summary>
    private static readonly int bytesPerSample = 2;
    /// <summary>
    /// The window holds two periods of this lowest pitch. At 48000 Hz a period is 48000/60 = 800
    /// samples, so the window is 1600 samples (3200 bytes).
    /// </summary>
    private static readonly int PitchMinHz = 60;

    /// <summary>
    /// Speed ratios within this distance of 1 leave the audio untouched, both in Stretch and in
    /// CalcCompRate.
    /// </summary>
    private const double OperationThreshold = 0.01;

    public static byte[] Stretch(byte[] source, float fastRatio, int samplingRate, IPitchDetector16 pitchDetector)
    {
        if (Math.Abs(fastRatio - 1d) < OperationThreshold)
        {
            // The same array is handed back, not a copy.
            return source;
        }


        // Below 1 the output gets longer (slower playback); above 1 it gets shorter.
        if (fastRatio < 1)
        {
            return Expand(source, fastRatio, samplingRate, pitchDetector);
        }
        return Shrink(source, fastRatio, samplingRate, pitchDetector);
    }

    /// <summary>
    /// Lengthens by inserting one cross-faded period every lcp samples. Each cycle writes pitch +
    /// lcp samples while consuming lcp input samples, so output/input = 1 + 1/compRate. With
    /// fastRatio 0.8, shrinkRatio is 1.25, compRate is 4, and the ratio is 1 + 1/4 = 1.25.
    /// </summary>
    static byte[] Expand(byte[] source, float fastRatio, int sampleRate, IPitchDetector16 pd)
    {
        var shrinkRatio = 1d / fastRatio;
        var compRate = CalcCompRate(shrinkRatio);
        if (Math.Abs(compRate) < double.Epsilon)
        {
            return source;
        }
        // The output is sized at ceil(ratio)+1 times the source, for example 3 times for 1.25,
        // which leaves room above the expected length.
        var framesToProcess = (int)(Math.Ceiling(shrinkRatio) + 1);
        var pitchMinFrame = sampleRate / PitchMinHz;
        var output = new byte[source.Length * framesToProcess];
        var temp = new byte[pitchMinFrame * 2 * bytesPerSample];
        // The byte arrays are viewed as native-endian shorts without copying. The spans are then
        // advanced as samples are consumed and written.
        ReadOnlySpan<short> input = MemoryMarshal.Cast<byte, short>(source.AsSpan());
        var outputSpan = MemoryMarshal.Cast<byte, short>(output.AsSpan());
        var tempSpan = MemoryMarshal.Cast<byte, short>(temp.AsSpan());

        // If the source is shorter than the window, nothing is loaded, the loop is skipped and the
        // source is copied out unchanged.
        var tooShort = SourceToTemp(ref input, tempSpan);

        var outputWriteSize = 0;
        var err = 0d;//誤差保持
        // Tracks whether the window still holds samples that have not been written. It is cleared
        // when PointerOperate has already flushed the window before giving up.
        var windowPending = !tooShort;
        while (!tooShort && input.Length > 0)
        {
            var pitch = pd.DetectPitchIndex(tempSpan, sampleRate);
            // The first period is written out before the blend changes it.
            outputWriteSize += TempToOut(tempSpan, ref outputSpan, pitch);

            // Blends period two into period one in place: dest[i] = P2[i]*(1 - i/pitch) +
            // P1[i]*(i/pitch). The blend starts like P2 and ends like P1, so it joins the P1 just
            // written and the P2 that still follows in the window. Each slice is read for pitch
            // samples, so pitch must not exceed half the window.
            OverlapAdd(pitch, tempSpan[pitch..^0], tempSpan[0..^0]);
            var lcp = GetLcp(pitch, compRate, ref err);
            // Writes lcp samples from the window, blend first, and slides the window forward by
            // lcp input samples. It returns true once the input can no longer fill the window.
            if (PointerOperate(ref input, ref outputSpan, tempSpan, lcp, ref outputWriteSize))
            {
                windowPending = false;
                break;
            }
        }
        // Reached when the loop ended because the input ran out exactly; the whole window is then
        // still unwritten.
        if (windowPending) outputWriteSize += TempToOut(tempSpan, ref outputSpan);
        // Any input too short to fill the window is copied through unprocessed at the end.
        outputWriteSize += TempToOut(input, ref outputSpan);

        // outputWriteSize counts samples, so it is multiplied back into bytes.
        return output.Take(outputWriteSize * bytesPerSample).ToArray();
    }

    /// <summary>
    /// Shortens by replacing two periods with one cross-fade. Each cycle consumes pitch + lcp input
    /// samples and writes lcp, so output/input = compRate/(1 + compRate). With fastRatio 1.25,
    /// compRatio is 0.8, compRate is 0.8/0.2 = 4, and the ratio is 4/5 = 0.8.
    /// </summary>
    static byte[] Shrink(byte[] source, float fastRatio, int sampleRate, IPitchDetector16 pd)
    {
        var compRatio = 1d / fastRatio;
        var compRate = CalcCompRate(compRatio);
        if (Math.Abs(compRate) < double.Epsilon)
        {
            return source;
        }
        var framesToProcess = (int)(Math.Ceiling(compRatio) + 1);
        var pitchMinFrame = sampleRate / PitchMinHz;
        var output = new byte[source.Length * framesToProcess];
        var temp = new byte[pitchMinFrame * 2 * bytesPerSample];
        ReadOnlySpan<short> input = MemoryMarshal.Cast<byte, short>(source.AsSpan());
        var outputSpan = MemoryMarshal.Cast<byte, short>(output.AsSpan());
        var tempSpan = MemoryMarshal.Cast<byte, short>(temp.AsSpan());

        var tooShort = SourceToTemp(ref input, tempSpan);

        var outputWriteSize = 0;
        var err = 0d;//誤差保持
        var windowPending = !tooShort;
        while (!tooShort && input.Length > 0)
        {

            var pitch = pd.DetectPitchIndex(tempSpan, sampleRate);
            // Computes dest[i] = P1[i]*(1 - i/pitch) + P2[i]*(i/pitch) and stores it over the
            // second period, so the blend begins like P1 and ends like P2.
            OverlapAdd(pitch, tempSpan[..pitch], tempSpan.Slice(pitch, pitch));
            // Drops the first period by shifting the window left by pitch. This leaves the blend
            // at the front and a free tail, pitch samples long, to refill.
            var tempDeleted = DeleteTemp(tempSpan, pitch);
            {
                // The refill reports true when the remaining input cannot fill the freed tail; the
                // loop then exits after the kept window contents are written.
                if (SourceToTemp(ref input, tempDeleted)) { outputWriteSize += TempToOut(tempSpan, ref outputSpan, tempSpan.Length - pitch); windowPending = false; break; } //残りのサンプルが足りなかったらとっとと抜けるんや
            }

            var lcp = GetLcp(pitch, compRate, ref err);
            if (PointerOperate(ref input, ref outputSpan, tempSpan, lcp, ref outputWriteSize))
            {
                windowPending = false;
                break;
            }
        }
        if (windowPending) outputWriteSize += TempToOut(tempSpan, ref outputSpan);
        outputWriteSize += TempToOut(input, ref outputSpan);
        return output.Take(outputWriteSize * bytesPerSample).ToArray();
    }

    //可変rateを0-inf (1/infは0に近似する)
    private static double CalcCompRate(double reverseRatio)
    {
        // Maps the length ratio to the number of periods copied through after each splice; a
        // result of 0 means no processing. Ratios within 0.01 of 1 are treated as 0 here.
        if (reverseRatio <= 0d)
            return 0;

        if (Math.Abs(reverseRatio - 1d) < OperationThreshold)
            return 0;

        // Ratios above 1: 1.25 gives 1/0.25 = 4, and 2 gives 1. An infinite ratio, from fastRatio
        // 0, gives 1/∞ = 0, so Expand returns the source.
        if (reverseRatio > 1)
            return 1d / (reverseRatio - 1);
        // Ratios between 0 and 1: 0.8 gives 0.8/0.2 = 4, and 0.5 gives 1.
        if (reverseRatio > 0)
            return reverseRatio / (1 - reverseRatio);
        return 0;
    }

    /// <summary>
    /// Returns the truncated pitch*compRate and keeps the lost fraction in err. It adds or removes
    /// one sample whenever the carried error reaches half a sample. With pitch 100 and compRate
    /// 10/3 (ratio 1.3), frame is 333.33. Successive calls return 333 (err −0.33), 334 (err −0.67 →
    /// +0.33) and 333 (err 0), totalling 1000.
    /// </summary>
    private static int GetLcp(int pitch, double compRate, ref double err)
    {
        var frame = pitch * compRate;
        var floor = (int)frame;
        err += floor - frame;
        if (err >= 0.5)
        {
            err -= 1;
            return floor - 1;
        }
        else if (err <= -0.5)
        {
            err += 1;
            return floor + 1;
        }
        return floor;
    }

    /// <summary>
    /// Copies lcp window samples to the output and advances the input by the same amount. While lcp
    /// covers a full window, whole windows are written and refilled. The remaining size samples are
    /// then written, the window is shifted left by size, and its tail is refilled. On true every
    /// valid window sample has been written, so callers skip the final window flush.
    /// </summary>
    private static bool PointerOperate(ref ReadOnlySpan<short> source, ref Span<short> output, Span<short> temp, int lcp, ref int writeSize)
    {
        var size = lcp;
        while (size >= temp.Length)
        {
            writeSize += TempToOut(temp, ref output);
            if (SourceToTemp(ref source, temp))
                return true;

            size -= temp.Length;
        }


        writeSize += TempToOut(temp, ref output, size);
        var tempDeleted = DeleteTemp(temp, size);
        {
            if (SourceToTemp(ref source, tempDeleted)) { writeSize += TempToOut(temp, ref output, temp.Length - size); return true; } //残りのサンプルが足りなかったらとっとと抜けるんや
        }

        return false;
    }

    /// <summary>
    /// Linear cross-fade over tp samples, with weight alpha = i/tp running from 0 up to (tp−1)/tp.
    /// For tp 4, alpha is 0, 0.25, 0.5 and 0.75. Weights summing to 1 keep the blend within short
    /// range, and the cast truncates toward zero.
    /// </summary>
    private static void OverlapAdd(int tp, ReadOnlySpan<short> srcSlice, Span<short> destSlice)
    {
        var rate = 1d / tp; //窓関数での重みつけを計算
        for (var i = 0; i < tp; i++)
        {
            var alpha = rate * i;
            var d1 = srcSlice[i] * (1 - alpha);
            var d2 = destSlice[i] * alpha;
            var result = d1 + d2;
            destSlice[i] = (short)result;
        }
    }


    /// <summary>
    /// Shifts the window left by deleteLength; Span.CopyTo handles the overlapping ranges. Returns
    /// the freed tail, deleteLength samples long, for refilling.
    /// </summary>
    private static Span<short> DeleteTemp(Span<short> temp, int deleteLength)
    {
        var tempSize = temp.Length - deleteLength;
        temp.Slice(deleteLength, tempSize).CopyTo(temp.Slice(0, tempSize));
        return temp[tempSize..^0];
    }



    /// <summary>
    /// Copies the whole span, moves output past it, and returns the number of samples written.
    /// </summary>
    private static int TempToOut(ReadOnlySpan<short> temp, ref Span<short> output)
    {
        temp.CopyTo(output);
        output = output[temp.Length..^0];
        return temp.Length;
    }

    private static int TempToOut(ReadOnlySpan<short> temp, ref Span<short> output, int length)
    {
        temp.Slice(0, length).CopyTo(output);
        output = output[length..^0];
        return length;
    }


    /// <summary>
    /// ソース→テンポラリに転送を試みる
    /// </summary>
    /// <returns>サンプルが足りなかったら true</returns>
    private static bool SourceToTemp(ref ReadOnlySpan<short> source, Span<short> temp)
    {
        // All or nothing: if the input can't fill temp, neither span changes and true is returned.
        // The leftover input then stays for the final pass-through copy.
        if (source.Length >= temp.Length)
        {
            source.Slice(0, temp.Length).CopyTo(temp);
            source = source[temp.Length..^0];
            return false;
        }
        return true;
    }
}
