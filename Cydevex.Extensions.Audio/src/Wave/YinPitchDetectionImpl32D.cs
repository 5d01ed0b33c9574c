/*
 * Runs the YIN steps on double samples in double precision. Step1 sizes the lag buffer, Step2
 * fills it with squared differences, and Step3 turns those into cumulative-mean-normalized values.
 * Step4 receives the class's two 0.1 thresholds as arguments and picks the bottom of the first dip
 * below them. Step5 refines that lag by parabolic interpolation. The frequency path returns 0 and
 * the index path returns -1 when no dip is found.
 */
using System.Runtime.CompilerServices;

namespace Cydevex.Extensions.Audio.Wave;

[System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名スタイル", Justification = "<保留中>")]
static class YinPitchDetectionImpl32D
{
    static readonly double threshold = 0.1;
    static readonly double probabilityThreshold = 0.1;

    public static double GetPitchFrequency(ReadOnlySpan<double> source, int sampleRate)
    {
        // 1.判定条件
        double[] yinBuffer = Step1(source.Length);

        // 2.差分関数
        Step2(yinBuffer, source);

        // 3.差分関数を累積平均式に伝達
        Step3(yinBuffer);

        // 4.ピッチ測定
        var tauEstimate = Step4(yinBuffer, threshold, probabilityThreshold);

        if (!tauEstimate.HasValue)
        {
            return 0;
        }

        // 5.補間によりピッチ周期を推計
        double tau = Step5(yinBuffer, tauEstimate.Value);

        // Example: 48000 Hz over a lag of 120 gives 400 Hz.
        return sampleRate / tau;
    }

    public static int GetPitchIndex(ReadOnlySpan<double> source, int sampleRate)
    {
        // 1.判定条件
        double[] yinBuffer = Step1(source.Length);

        // 2.差分関数
        Step2(yinBuffer, source);

        // 3.差分関数を累積平均式に伝達
        Step3(yinBuffer);

        // 4.ピッチ測定
        var tauEstimate = Step4(yinBuffer, threshold, probabilityThreshold);

        if (!tauEstimate.HasValue)
        {
            return -1;
        }

        // 5.補間によりピッチ周期を推計
        double tau = Step5(yinBuffer, tauEstimate.Value);

        // Math.Round rounds halves to even, so a lag of 120.5 becomes 120.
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
    static void Step2(Span<double> yinBuffer, ReadOnlySpan<double> source)
    {
        for (int i = 0; i < yinBuffer.Length; ++i)
        {
            yinBuffer[i] = 0;
        }

        for (int tau = 1; tau < yinBuffer.Length; ++tau)
        {
            // Cost grows with the square of the lag count: 512 lags take about 262,000
            // multiply-adds.
            for (int i = 0; i < yinBuffer.Length; ++i)
            {
                var delta = source[i] - source[i + tau];
                yinBuffer[tau] += (delta * delta);
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static void Step3(Span<double> yinBuffer)
    {
        // After this step d'(tau) = d(tau) * tau / running sum. Values near 1 mean no periodicity
        // at that lag, and dips toward 0 mark candidate periods.
        yinBuffer[0] = 1;
        yinBuffer[1] = 1;
        var runningSum = 0.0;
        for (int tau = 1; tau < yinBuffer.Length; ++tau)
        {
            runningSum += yinBuffer[tau];
            yinBuffer[tau] *= (tau / runningSum);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static int? Step4(ReadOnlySpan<double> yinBuffer, double threshold, double probabilityThreshold)
    {
        double probability = 0.0;
        int tau = 0;

        for (tau = 2; tau < yinBuffer.Length; ++tau)
        {
            if (yinBuffer[tau] < threshold)
            {
                while (tau + 1 < yinBuffer.Length &&
                        yinBuffer[tau + 1] < yinBuffer[tau])
                {
                    ++tau;
                }

                probability = 1 - yinBuffer[tau];
                break;
            }
        }

        // The walk stops while tau + 1 is still in range, so tau reaches Length only when the
        // first loop never broke.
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
            // Example: s0 0.2, s1 0.04 and s2 0.1 give -0.1 / (2 * -0.22) = about 0.227, which is
            // added to tau.
            double s0 = yinBuffer[x0];
            double s1 = yinBuffer[tau];
            double s2 = yinBuffer[x2];
            // fixed AUBIO implementation:
            // (2.0f * s1 - s2 - s0) was incorrectly multiplied with -1
            betterTau = tau + ((s2 - s0) / (2 * ((2 * s1) - s2 - s0)));
        }

        return betterTau;
    }
}
