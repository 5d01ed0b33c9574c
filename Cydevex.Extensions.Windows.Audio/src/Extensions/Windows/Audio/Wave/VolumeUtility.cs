/*
 * Measures the peak absolute sample of media files and turns peaks into gain factors, using
 * 20·log10 to convert between amplitude and decibels. GetRelativeVolume matches one file's peak to
 * another's plus a dB offset. Normalize moves a file's peak to a target dB.
 */
using Microsoft.Extensions.Logging;

using NAudio.Wave;

using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;

using System;
using System.Linq;

namespace Cydevex.Extensions.Windows.Audio.Wave;

public static class VolumeUtility
{
    private static readonly ILogger Logger = LogManager.CreateLogger(nameof(VolumeUtility));

    public static float GetRelativeVolume(FilePath baseMedia, FilePath relativeMedia, float volumeDiffDb)
    {
        if (baseMedia.NotExists())
        {
            // A missing file on either side yields 0, a gain that silences the output, not the
            // neutral 1.0.
            return 0;
        }

        if (relativeMedia.NotExists())
        {
            return 0;
        }

        // 基準音量とその音量
        var baseMax = ReadAmplitude(baseMedia);
        var baseMaxDb = AmplitudeToDb(baseMax);
        Logger.OnTrace()?.LogTrace($"基準音声最大サンプル: {baseMax}, 基準音声最大音量: {baseMaxDb}dB");

        // A silent base file has peak 0, which AmplitudeToDb turns into negative infinity, so this
        // guard also catches it.
        if (baseMaxDb < -60)
        {
            Logger.OnTrace()?.LogTrace("基準音声が無音(< -60dB)と思われるため、-5dBと仮定して処理を続行します。");
            baseMaxDb = -5.0f;
        }

        // 設定する音量とその音量
        var relativeMax = ReadAmplitude(relativeMedia);
        var relativeMaxDb = AmplitudeToDb(relativeMax);
        Logger.OnTrace()?.LogTrace($"相対音声最大サンプル: {relativeMax}, 相対音声最大音量: {relativeMaxDb}dB");
        // A silent relative file has no peak to scale, so its volume is left at 1.0.
        if (relativeMax <= 0)
        {
            return 1.0f;
        }

        // 調整する音量
        var targetMaxDb = baseMaxDb + volumeDiffDb;
        var targetMax = DbToAmplitude(targetMaxDb);
        Logger.OnTrace()?.LogTrace($"目標最大サンプル: {targetMax}, 目標最大音量: {targetMaxDb}dB");
        // 設定する音量
        var volume = targetMax / relativeMax;
        Logger.OnTrace()?.LogTrace($"設定音量: {volume} = 目標最大サンプル: {targetMax} / 相対音声最大サンプル: {relativeMax}");

        return volume;
    }

    public static float ReadAmplitude(FilePath file)
    {
        if (file.NotExists())
        {
            return 0;
        }

        var max = 0f;
        using var reader = new MediaFoundationReader(file);
        var sampler = reader.ToSampleProvider();
        var buffer = new float[reader.WaveFormat.SampleRate];

        while (true)
        {
            var read = sampler.Read(buffer, 0, buffer.Length);

            if (read is 0)
            {
                return max;
            }

            // Only the first read samples count, since the tail of the buffer may still hold data
            // from an earlier pass.
            max = Math.Max(max, buffer.Take(read).Select(x => Math.Abs(x)).Max());
        }
    }

    public static float Normalize(FilePath file, float targetDb)
    {
        var max = ReadAmplitude(file);
        var maxDb = AmplitudeToDb(max);
        Logger.OnTrace()?.LogTrace($"最大サンプル: {max}, 最大音量: {maxDb}dB");

        // A missing or silent file reads as peak 0, which is negative infinity dB, so it also
        // lands here and gets 1.0.
        if (maxDb < -10)
        {
            Logger.OnInformation()?.LogInformation("最大音量が十分小さい(< -10dB)と思われるため、処理を行いません。");
            return 1.0f;
        }

        // 調整する音量
        var targetMax = DbToAmplitude(targetDb);
        Logger.OnTrace()?.LogTrace($"目標最大サンプル: {targetMax}, 目標最大音量: {targetDb}dB");
        // 設定する音量
        var volume = targetMax / max;
        Logger.OnTrace()?.LogTrace($"設定音量: {volume} = 目標最大サンプル: {targetMax} / 最大サンプル: {max}");

        return volume;
    }

    public static double AmplitudeToDb(double amplitude)
    {
        return 20.0 * Math.Log10(amplitude);
    }

    public static double DbToAmplitude(double db)
    {
        return Convert.ToSingle(Math.Pow(10.0, db / 20.0));
    }

    public static float AmplitudeToDb(float amplitude)
    {
        return Convert.ToSingle(20.0 * Math.Log10(amplitude));
    }

    public static float DbToAmplitude(float db)
    {
        return Convert.ToSingle(Math.Pow(10.0, db / 20.0));
    }
}
