using System.Runtime.CompilerServices;

namespace Cydevex.Extensions.Audio.Wave;

[System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名スタイル", Justification = "<保留中>")]
static class YinPitchDetectionImplOrigin
{
    /// <summary>
    /// Determines the tau where the threshold is reached for the specified float32AudioBuffer.
    /// </summary>
    /// <param name="float32AudioBuffer">The float32 audio buffer.</param>
    /// <param name="threshold">The threshold.</param>
    /// <returns>the tau value (this should be matched with pitch frequency).</returns>
    public static float? GetBetterTau(ReadOnlySpan<float> float32AudioBuffer, float threshold = 0.1f, float probabilityThreshold = 0.1f)
    {
        //判定条件
        int bufferSizeCalculation = 1;
        while (bufferSizeCalculation < float32AudioBuffer.Length)
        {
            bufferSizeCalculation *= 2;
        }

        bufferSizeCalculation = bufferSizeCalculation / 2;

        // Example: 4096 samples give 4096, halved to 2048, so 1024 lags; the highest source index
        // read is 2046.
        int yinBufferLength = bufferSizeCalculation / 2;
        float[] yinBuffer = new float[yinBufferLength];
        float probability = 0;
        int tau = 0;

        //Initialization of the differential function
        for (int i = 0; i < yinBufferLength; ++i)
        {
            yinBuffer[i] = 0;
        }

        //Differential function for step 2
        for (int tau1 = 1; tau1 < yinBufferLength; ++tau1)
        {
            for (int i = 0; i < yinBufferLength; ++i)
            {
                var delta = float32AudioBuffer[i] - float32AudioBuffer[i + tau1];
                yinBuffer[tau1] += (delta * delta);
            }
        }

        // Cumulative average function for differential function (step 3)
        yinBuffer[0] = 1;
        // Needs yinBufferLength of at least 2, which means at least 4 input samples.
        yinBuffer[1] = 1;
        var runningSum = 0.0f;
        for (int tau2 = 1; tau2 < yinBufferLength; ++tau2)
        {
            runningSum += yinBuffer[tau2];
            // Float running sum; if every difference is 0, the division gives NaN or infinity and
            // no lag passes the threshold.
            yinBuffer[tau2] *= (tau2 / runningSum);
        }

        // Measurement of fundamental frequency (step 4)
        for (tau = 2; tau < yinBufferLength; ++tau)
        {
            if (yinBuffer[tau] < threshold)
            {
                while (tau + 1 < yinBufferLength &&
                        yinBuffer[tau + 1] < yinBuffer[tau])
                {
                    ++tau;
                }

                // found tau, exit loop and return
                // store the probability
                probability = 1 - yinBuffer[tau];
                break;
            }
        }

        // if no pitch found, return null
        if (tau == yinBufferLength || yinBuffer[tau] >= threshold)
        {
            return null;
        }
        else if (probability < probabilityThreshold)
        {
            return null;
        }

        // Pitch period of the desired triad by interpolation (step 5)
        float betterTau = 0;
        int x0;
        int x2;

        //implements quadratic interpolation
        if (tau < 1)
        {
            x0 = tau;
        }
        else
        {
            x0 = tau - 1;
        }

        // Calculate p1 based on samples left to examine
        if (tau + 1 < yinBufferLength)
        {
            x2 = tau + 1;
        }
        else
        {
            x2 = tau;
        }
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
            float s0, s1, s2;
            s0 = yinBuffer[x0];
            s1 = yinBuffer[tau];
            s2 = yinBuffer[x2];
            // fixed AUBIO implementation:
            // (2.0f * s1 - s2 - s0) was incorrectly multiplied with -1
            betterTau = tau + ((s2 - s0) / (2 * ((2 * s1) - s2 - s0)));
        }
        return betterTau;
    }


    /// <summary>
    /// The sampleRate default of 44100 only applies when the caller omits it; the result is in Hz.
    /// </summary>
    public static float? DetectPitch(float[] float32AudioBuffer, float threshold = 0.1f, float sampleRate = 44100, float probabilityThreshold = 0.1f)
    {
        //Step 1: determination condition
        float? tau = GetBetterTau(float32AudioBuffer, threshold, probabilityThreshold);

        if (tau == null)
        {
            return null;
        }

        // Step 6: Final estimate of the pitch frequency value
        return sampleRate / tau;
    }

}
