/*
 * Finds the pitch period of a block of 16-bit samples with the YIN steps, computed in double
 * precision. Step1 sizes a work buffer from the sample count, and Step2 fills it with the
 * difference function. Step3 normalizes that buffer in place, Step4 picks the first dip below 0.1,
 * and Step5 refines that lag by parabolic interpolation. GetPitchFrequency divides the sample rate
 * by the lag and GetPitchIndex rounds it; they return 0 and -1 respectively when Step4 finds
 * nothing.
 */
using System.Runtime.CompilerServices;

namespace Cydevex.Extensions.Audio.Wave;

[System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名スタイル", Justification = "<保留中>")]
internal static class YinPitchDetectionImpl16
{
    static readonly double threshold = 0.1;
    static readonly double probabilityThreshold = 0.1;

    public static double GetPitchFrequency(ReadOnlySpan<short> source, int sampleRate)
    {
        // 1.判定条件
        double[] yinBuffer = Step1(source.Length);

        // 2.差分関数
        Step2(yinBuffer, source);

        // 3.差分関数を累積平均式に伝達
        Step3(yinBuffer);

        // 4.ピッチ測定
        var tauEstimate = Step4(yinBuffer);

        if (!tauEstimate.HasValue)
        {
            return 0;
        }

        // 5.補間によりピッチ周期を推計
        double tau = Step5(yinBuffer, tauEstimate.Value);

        // Example: a refined lag of 100.25 at 44100 Hz gives about 439.9 Hz.
        return sampleRate / tau;
    }

    public static int GetPitchIndex(ReadOnlySpan<short> source, int sampleRate)
    {
        // 1.判定条件
        double[] yinBuffer = Step1(source.Length);

        // 2.差分関数
        Step2(yinBuffer, source);

        // 3.差分関数を累積平均式に伝達
        Step3(yinBuffer);

        // 4.ピッチ測定
        var tauEstimate = Step4(yinBuffer);

        if (!tauEstimate.HasValue)
        {
            return -1;
        }

        // 5.補間によりピッチ周期を推計
        double tau = Step5(yinBuffer, tauEstimate.Value);

        // Math.Round rounds halves to even, so a lag of 100.5 gives 100.
        var index = (int)Math.Round(tau);

        return index;
    }


    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static double[] Step1(int sampleCount)
    {
        int bufferSizeCalculation = 1;
        while (bufferSizeCalculation < sampleCount)
        {
            bufferSizeCalculation *= 2;
        }

        bufferSizeCalculation = bufferSizeCalculation / 2;

        return new double[bufferSizeCalculation / 2];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static void Step2(Span<double> yinBuffer, ReadOnlySpan<short> source)
    {
        for (int i = 0; i < yinBuffer.Length; ++i)
        {
            yinBuffer[i] = 0;
        }

        // d(tau) sums squared differences between the first yinBuffer.Length samples and the same
        // window shifted by tau; index 0 stays 0.
        for (int tau = 1; tau < yinBuffer.Length; ++tau)
        {
            for (int i = 0; i < yinBuffer.Length; ++i)
            {
                var delta = source[i] - source[i + tau];
                // Sums of squared 16-bit differences are kept in double so loud or long blocks stay
                // in range.
                yinBuffer[tau] += ((double)delta * delta);
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static void Step3(Span<double> yinBuffer)
    {
        // Forcing index 1 to 1 makes the running sum start at 1, so it is never zero and the
        // division below always has a nonzero divisor.
        yinBuffer[0] = 1;
        yinBuffer[1] = 1;
        double runningSum = 0;
        for (int tau = 1; tau < yinBuffer.Length; ++tau)
        {
            runningSum += yinBuffer[tau];
            // tau / runningSum is floating-point division, so each value is normalized by the
            // cumulative mean.
            yinBuffer[tau] *= (tau / runningSum);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static int? Step4(ReadOnlySpan<double> yinBuffer)
    {
        double probability = 0;
        int tau = 0;

        for (tau = 2; tau < yinBuffer.Length; ++tau)
        {
            // Values below threshold 0.1 pass this test.
            if (yinBuffer[tau] < threshold)
            {
                // Walks right while the values keep falling, so tau lands on the bottom of the dip
                // rather than on its first point under the threshold.
                while (tau + 1 < yinBuffer.Length &&
                        yinBuffer[tau + 1] < yinBuffer[tau])
                {
                    ++tau;
                }

                probability = 1 - yinBuffer[tau];
                break;
            }
        }

        // tau equals Length only when nothing dipped below the threshold. An all-zero block
        // normalizes to 0 from lag 2 onward, so lag 2 is returned.
        if (tau == yinBuffer.Length || yinBuffer[tau] >= threshold)
        {
            return null;
        }

        if (probability < probabilityThreshold)
        {
            return null;
        }

        return tau;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static double Step5(ReadOnlySpan<double> yinBuffer, int tau)
    {
        int x0 = 0;
        int x2 = 0;

        if (tau < 1)
        {
            x0 = tau;
        }
        else
        {
            x0 = tau - 1;
        }

        if (tau + 1 < yinBuffer.Length)
        {
            x2 = tau + 1;
        }
        else
        {
            x2 = tau;
        }

        double betterTau = 0;
        if (x0 == tau)
        {
            if (yinBuffer[tau] <= yinBuffer[x2])
            {
                betterTau = tau;
            }
            else
            {
                betterTau = x2;
            }
        }
        else if (x2 == tau)
        {
            if (yinBuffer[tau] <= yinBuffer[x0])
            {
                betterTau = tau;
            }
            else
            {
                betterTau = x0;
            }
        }
        else
        {
            // Example: s0 0.3, s1 0.05 and s2 0.2 give -0.1 / -0.8 = 0.125, so the lag becomes tau
            // + 0.125.
            double s0 = yinBuffer[x0];
            double s1 = yinBuffer[tau];
            double s2 = yinBuffer[x2];
            // Parabolic vertex offset.
            betterTau = tau + ((s2 - s0) / (2 * ((2 * s1) - s2 - s0)));
        }

        return betterTau;
    }
}
