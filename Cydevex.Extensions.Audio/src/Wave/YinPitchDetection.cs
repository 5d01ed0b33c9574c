/*
 * Estimates the pitch of 16-bit or double sample blocks with two YIN implementations at once and
 * returns the answer of the single-precision float one. Each method first runs the typed
 * double-precision class, then copies the samples into a float array for the float class. It logs
 * both results with a mismatch flag at trace level. When no pitch is found, the index is -1 and
 * the frequency is 0.
 */
using Cydevex.Extensions.Logging;
using Microsoft.Extensions.Logging;

namespace Cydevex.Extensions.Audio.Wave;

public class YinPitchDetection : IPitchDetector16, IPitchDetector32D
{
    readonly Microsoft.Extensions.Logging.ILogger<YinPitchDetection> _logger = LogManager.CreateLogger<YinPitchDetection>();

    public int DetectPitchIndex(ReadOnlySpan<short> data, int sampleRate)
    {
        // Used only in the trace comparison; the value returned comes from the float path.
        int ngIndex = YinPitchDetectionImpl16.GetPitchIndex(data, sampleRate);

        float[] floatArray = new float[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            // Scales samples to about -1 to 1; -32768 maps slightly below -1.
            floatArray[i] = (float)data[i] / short.MaxValue;
        }
        float? betterTau = YinPitchDetectionImplOrigin.GetBetterTau(floatArray, 0.1f, 0.1f);
        int okIndex = -1;
        if (betterTau.HasValue)
        {
            // Math.Round rounds halves to even, so a tau of 2.5 gives 2 and a tau of 3.5 gives 4.
            okIndex = Convert.ToInt32(Math.Round(betterTau.Value));
        }
        // The null-conditional call skips building the message entirely when OnTrace returns null.
        _logger.OnTrace()?.LogTrace($" okIndex = {okIndex}, ngIndex = {ngIndex}, missmatch = {ngIndex != okIndex}");
        return okIndex;
    }

    public double DetectPitchFrequency(ReadOnlySpan<short> data, int sampleRate)
    {
        double pitch = YinPitchDetectionImpl16.GetPitchFrequency(data, sampleRate);
        float[] floatArray = new float[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            floatArray[i] = (float)data[i] / short.MaxValue;
        }
        float? originPitch = YinPitchDetectionImplOrigin.DetectPitch(floatArray, 0.1f, sampleRate, 0.1f);
        double okPitch = 0;
        if (originPitch.HasValue)
        {
            okPitch = originPitch.Value;
        }
        // Any difference above double.Epsilon counts as a mismatch, so float rounding alone can
        // set the flag.
        _logger.OnTrace()?.LogTrace($" okPitch = {okPitch}, ngPitch = {pitch}, missmatch = {Math.Abs(okPitch - pitch) > double.Epsilon}");
        return okPitch;
    }

    public int DetectPitchIndex(ReadOnlySpan<double> data, int sampleRate)
    {
        int ngIndex = YinPitchDetectionImpl32D.GetPitchIndex(data, sampleRate);

        float[] floatArray = new float[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            // Doubles are narrowed to float without rescaling, so the input keeps its own range.
            floatArray[i] = Convert.ToSingle(data[i]);
        }

        float? betterTau = YinPitchDetectionImplOrigin.GetBetterTau(floatArray, 0.1f, 0.1f);
        int okIndex = -1;
        if (betterTau.HasValue)
        {
            okIndex = Convert.ToInt32(Math.Round(betterTau.Value));
        }

        _logger.OnTrace()?.LogTrace($" okIndex = {okIndex}, ngIndex = {ngIndex}, missmatch = {okIndex != ngIndex}");
        return okIndex;
    }

    public double DetectPitchFrequency(ReadOnlySpan<double> data, int sampleRate)
    {
        double pitch = YinPitchDetectionImpl32D.GetPitchFrequency(data, sampleRate);

        float[] floatArray = new float[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            floatArray[i] = Convert.ToSingle(data[i]);
        }

        float? originPitch = YinPitchDetectionImplOrigin.DetectPitch(floatArray, 0.1f, sampleRate, 0.1f);
        double okPitch = 0;
        if (originPitch.HasValue)
        {
            okPitch = originPitch.Value;
        }

        _logger.OnTrace()?.LogTrace($" okPitch = {okPitch}, ngPitch = {pitch}, missmatch = {Math.Abs(okPitch - pitch) > double.Epsilon}");

        return okPitch;

    }
}
