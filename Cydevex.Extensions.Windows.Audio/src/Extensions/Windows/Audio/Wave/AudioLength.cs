using NAudio.Wave;

using Cydevex.Extensions.Audio.Wave;

using System;

namespace Cydevex.Extensions.Windows.Audio.Wave;

/// <summary>
/// 音声の長さを求めるクラス。
/// </summary>
public static class AudioLength
{
    /// <summary>
    /// 音声の長さを解析して返す。
    /// </summary>
    /// <param name="file">音声ファイル。</param>
    /// <returns>音声の長さ。</returns>
    public static TimeSpan GetTotalTime(string file)
    {
        using var reader = new MediaFoundationReader(file);

        return reader.TotalTime;
    }

    /// <summary>
    /// WAVE音声の長さを解析して返す。
    /// </summary>
    /// <param name="waveFile">WAVE音声ファイル。</param>
    /// <returns>TimeSpanオブジェクト。</returns>
    public static TimeSpan GetWaveTotalTime(string waveFile)
    {
        using var waveReader = new WaveFileReader(waveFile);

        return waveReader.TotalTime;
    }

    /// <summary>
    /// Wave音声の長さを返す。
    /// </summary>
    /// <param name="waveData">バイトデータ</param>
    /// <param name="sampleRate">サンプリングレート</param>
    /// <param name="bitDepth">ビット深度</param>
    /// <param name="channel">チャネル</param>
    /// <returns>音声の長さ。</returns>
    public static TimeSpan GetRawWaveTotalTime(byte[] waveData, int sampleRate, int bitDepth, int channel)
    {
        // Duration comes from byte count and format only, e.g. 176400 bytes at 44100 Hz, 16-bit,
        // stereo is one second.
        var format = new WaveFormat(sampleRate, bitDepth, channel);

        using var stream = new RawSourceWaveStream(waveData, 0, waveData.Length, format);

        return stream.TotalTime;
    }
}
