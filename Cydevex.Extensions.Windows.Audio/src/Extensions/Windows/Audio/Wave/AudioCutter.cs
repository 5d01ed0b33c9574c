/*
 * Decodes a media file with Media Foundation and skips offset of its samples, keeping only length.
 * It scales them by volume, writes the result to dest as 16-bit WAV and returns dest.
 */
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.IO;

using System;
using System.Threading;

namespace Cydevex.Extensions.Windows.Audio.Wave;

/// <summary>
/// 音声ファイルの一部分を切り出してファイルに保存する。
/// </summary>
public static class AudioCutter
{
    /// <summary>
    /// 音声ファイルの一部分を切り出してファイルに保存する。
    /// </summary>
    /// <param name="file"></param>
    /// <param name="dest"></param>
    /// <param name="offset"></param>
    /// <param name="length"></param>
    /// <param name="volume"></param>
    /// <returns></returns>
    public static string CutAudio(string file, string dest, TimeSpan offset, TimeSpan length, float volume)
    {
        using var reader = new MediaFoundationReader(file);

        var input = new OffsetSampleProvider(new LoopWaveStream(reader, CancellationToken.None).ToSampleProvider())
        {
            SkipOver = offset,
            Take = length,
        };

        var v = new VolumeSampleProvider(input)
        {
            Volume = volume,
        };

        // The reader must stay open until this call has pulled every sample, and it is disposed
        // only when the method returns.
        WaveFileWriter.CreateWaveFile16(dest, v);
        return dest;
    }
}
