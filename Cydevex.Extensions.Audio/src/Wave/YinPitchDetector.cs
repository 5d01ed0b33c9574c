/*
 * Estimates a buffer's fundamental period with the YIN method and returns it as a lag index or a
 * frequency. Short samples are first scaled to floats. GetBetterTau then builds a difference
 * function, normalizes it by its cumulative mean, and takes the first dip under the threshold,
 * walked down to its local minimum. It refines that dip by parabolic interpolation. Each call
 * allocates its own buffers and shares no state.
 */
#region

using System;

#endregion

namespace Cydevex.Extensions.Audio.Wave;

public static class YinPitchDetector
{
    public static int? GetPitchIndex(ReadOnlySpan<short> shortAudioBuffer, float threshold = 0.1f,
        float probabilityThreshold = 0.1f)
    {
        // Whole buffer goes on the heap, so very long inputs cannot exhaust stack space.
        Span<float> floatAudioBuffer = new float[shortAudioBuffer.Length];
        for (int i = 0; i < floatAudioBuffer.Length; i++)
        {
            // Scales samples to roughly -1..1, and -32768 lands just below -1.
            floatAudioBuffer[i] = shortAudioBuffer[i] / 32767f;
        }

        return GetPitchIndex(floatAudioBuffer, threshold, probabilityThreshold);
    }

    public static float? DetectPitch(ReadOnlySpan<short> shortAudioBuffer
        , int sampleRate = 44100, float threshold = 0.1f, float probabilityThreshold = 0.1f)
    {
        Span<float> floatAudioBuffer = new float[shortAudioBuffer.Length];
        for (int i = 0; i < floatAudioBuffer.Length; i++)
        {
            floatAudioBuffer[i] = shortAudioBuffer[i] / 32767f;
        }

        return DetectPitch(floatAudioBuffer, sampleRate, threshold, probabilityThreshold);
    }


    public static int? GetPitchIndex(ReadOnlySpan<float> inputBuffer,
        float threshold = 0.1f, float probabilityThreshold = 0.1f)
    {
        float? fTau = GetBetterTau(inputBuffer, threshold, probabilityThreshold);
        if (fTau == null)
        {
            return null;
        }

        // Math.Round uses banker's rounding, so a refined tau of 100.5 gives 100.
        int index = (int)Math.Round(fTau.Value);

        return index;
    }


    public static float? DetectPitch(ReadOnlySpan<float> inputBuffer,
        int sampleRate = 44100, float threshold = 0.1f, float probabilityThreshold = 0.1f)
    {
        float? fTau = GetBetterTau(inputBuffer, threshold, probabilityThreshold);
        if (fTau == null)
        {
            return null;
        }

        // Converts the period in samples to hertz, so 44100 / 100.5 gives about 438.8 Hz.
        float predominantFrequency = sampleRate / fTau.Value;

        return predominantFrequency;
    }


    public static float? GetBetterTau(ReadOnlySpan<float> inputBuffer,
        float threshold = 0.1f, float probabilityThreshold = 0.1f)
    {
        Span<float> yinBuffer = new float[GetYinBufferSize(inputBuffer.Length)];

        FillDefferToYinBuffer(inputBuffer, yinBuffer);
        ApplyEnvelope(yinBuffer);

        if (FindTau(yinBuffer, threshold, probabilityThreshold, out int tau))
        {
            return FindBetterTau(tau, yinBuffer);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Takes the smallest power of two not below the length and divides it by four. For example,
    /// 1000 samples give 1024 and then 256. Staying under half the length keeps i + t inside the
    /// input. Inputs need at least 5 samples so ApplyEnvelope has two entries to write.
    /// </summary>
    private static int GetYinBufferSize(int sampleLength)
    {
        int power = 1;
        while (power < sampleLength)
        {
            power *= 2;
        }

        power = power / 2;

        return power / 2;
    }

    private static void FillDefferToYinBuffer(ReadOnlySpan<float> shortAudioBuffer, Span<float> yinBuffer)
    {
        for (int t = 0; t < yinBuffer.Length; t++)
        {
            if (t == 0)
            {
                yinBuffer[t] = 0;
                continue;
            }

            // Sums the squared difference between the signal and itself shifted by t, which costs
            // window-squared operations.
            for (int i = 0; i < yinBuffer.Length; i++)
            {
                float delta = shortAudioBuffer[i] - shortAudioBuffer[i + t];
                yinBuffer[t] += delta * delta;
            }
        }
    }

    private static void ApplyEnvelope(Span<float> yinBuffer)
    {
        yinBuffer[0] = 1;
        yinBuffer[1] = 1;

        // Index 1 is seeded with 1, so runningSum starts at 1 and only grows, which rules out
        // division by zero. For example, d(2)=3 gives 3*2/4 = 1.5.
        float runningSum = 0;
        for (int t = 1; t < yinBuffer.Length; t++)
        {
            runningSum += yinBuffer[t];
            yinBuffer[t] *= t / runningSum;
        }
    }

    private static bool FindTau(ReadOnlySpan<float> yinBuffer, float threshold, float probabilityThreshold, out int tau)
    {
        float probability = 0;

        // Starts at lag 2 because the envelope fixes lags 0 and 1 at 1.
        tau = 2;
        while (tau < yinBuffer.Length)
        {
            if (yinBuffer[tau] < threshold)
            {
                // Walks downhill from the first value under the threshold to the local minimum.
                while (tau + 1 < yinBuffer.Length && yinBuffer[tau + 1] < yinBuffer[tau])
                {
                    ++tau;
                }

                probability = 1 - yinBuffer[tau];

                break;
            }

            ++tau;
        }

        if (tau == yinBuffer.Length || yinBuffer[tau] >= threshold)
        {
            tau = -1;
            return false;
        }

        // With the default thresholds this cannot fail, because a value under 0.1 gives a
        // probability above 0.9.
        if (probability < probabilityThreshold)
        {
            return false;
        }

        return true;
    }

    private static float FindBetterTau(int tau, ReadOnlySpan<float> yinBuffer)
    {
        float betterTau;

        int x0, x2;

        if (tau < 1)
        {
            x0 = tau;
        }
        else
        {
            x0 = tau - 1;
        }

        if ((tau + 1) < yinBuffer.Length)
        {
            x2 = tau + 1;
        }
        else
        {
            x2 = tau;
        }

        // At an edge lag, picks the smaller of the available neighbours.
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
            if ((yinBuffer[tau] <= yinBuffer[x0]))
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
            float s0 = yinBuffer[x0];
            float s1 = yinBuffer[tau];
            float s2 = yinBuffer[x2];

            // Takes the vertex of the parabola through the three points. For example, s0=0.3,
            // s1=0.1 and s2=0.2 give about tau + 0.17, toward the lower neighbour.
            betterTau = tau + (s2 - s0) / (2 * (2 * s1 - s2 - s0));
        }

        return betterTau;
    }
}
