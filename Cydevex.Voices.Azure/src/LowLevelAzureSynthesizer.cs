/*
 * Turns SSML into raw PCM written to a caller's buffer writer. The profile sends the request over
 * the shared HttpClient, and Decode picks a WaveStream reader from the configured output format
 * name. The audio then runs through a chain of pipes, one task per stage. Each stage reads the
 * pipe before it and completes the pipe after it. A stage whose option is off gets null pipes and
 * returns at once, so the stage upstream writes straight past it. Synthesize returns only when
 * every stage has finished.
 */
using System.Buffers;
using System.IO.Pipelines;
using NAudio.Wave;
using NLayer;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Threading;
using Cydevex.Voices.Azure.Cloud.Profiles;
using Cydevex.Voices.Azure.Setting;

namespace Cydevex.Voices.Azure;

/// <summary>
/// 接続設定のプロファイルで SSML を音声合成し、PCM に変換して書き込みます。
/// </summary>
public sealed class LowLevelAzureSynthesizer
{
    private readonly IAzureVoiceCloudProfile _profile;
    private readonly HttpClient _httpClient;

    public LowLevelAzureSynthesizer(IAzureVoiceCloudProfile profile, HttpClient httpClient)
    {
        _profile = profile;
        _httpClient = httpClient;
    }

    /// <summary>
    /// The format is published before any audio is written, and a failed request throws with the
    /// service's message, so a caller waiting on the format never waits for nothing.
    /// </summary>
    public async Task Synthesize(string ssml, AzureVoiceOption setting, AzureVoiceConfiguration configuration, IBufferWriter<byte> writer, LockBag<WaveFormat> formatChannel, CancellationToken cancellationToken)
    {
        // The result, and with it the HTTP response, is disposed only when the method ends, after
        // the whole pipeline has run.
        using var result = await _profile.SynthesizeAsync(_httpClient, ssml, configuration, cancellationToken).ConfigureAwait(false);
        if (!result.Succeed)
        {
            throw new InvalidOperationException(result.Message);
        }

        // Declared with await using so the decoded stream outlives every pipeline task and is
        // released only after Task.WhenAll returns.
        await using var decoded = Decode(result.SynthesizedData, configuration.Format);
        await formatChannel.SetValue(decoded.WaveFormat).ConfigureAwait(false);
        // Both the speed-up and the low-pass stages need the decoded rate, for example 16000 for
        // raw-16khz-16bit-mono-pcm.
        var sampleRate = decoded.WaveFormat.SampleRate;

        // Same chain as the other engines: decode, optional speed-up, optional low-pass, then copy
        // to the caller. A skipped stage drops out of the chain.
        var toFastPipe = Math.Abs(setting.Fast - 1d) > 0.01 ? new Pipe() : null;
        var toHighCutPipe = setting.HighCutFilter ? new Pipe() : null;
        var toSinkPipe = new Pipe();

        // Each writer falls back to the next stage that exists. With Fast at 1.0 and the high-cut
        // filter off, decoding writes directly into the sink pipe.
        var decodeTask = Task.Run(() => DecodeTask(decoded, toFastPipe?.Writer ?? toHighCutPipe?.Writer ?? toSinkPipe.Writer, cancellationToken), cancellationToken);
        var fastTask = Task.Run(() => FastTask(setting.Fast, sampleRate, toFastPipe?.Reader, toHighCutPipe?.Writer ?? toSinkPipe.Writer), cancellationToken);
        var highCutTask = Task.Run(() => HighCutTask(sampleRate, toHighCutPipe?.Reader, toSinkPipe.Writer), cancellationToken);
        var sinkTask = Task.Run(() => toSinkPipe.Reader.CopyToAsync(writer, cancellationToken), cancellationToken);

        // Waits for every stage, and an exception from any stage is rethrown here.
        await Task.WhenAll(decodeTask, fastTask, highCutTask, sinkTask).ConfigureAwait(false);
    }

    /// <summary>
    /// riff-* is read through its header, raw-* takes its format from the name (for example
    /// raw-16khz-16bit-mono-pcm), and the mp3 formats are decoded to 16-bit PCM.
    /// </summary>
    private static WaveStream Decode(byte[] data, string format)
    {
        var stream = new MemoryStream(data);
        if (format.StartsWith("riff-", StringComparison.Ordinal))
        {
            return new WaveFileReader(stream);
        }

        if (format.StartsWith("raw-", StringComparison.Ordinal))
        {
            var parts = format.Split('-');
            // For raw-16khz-16bit-mono-pcm the parts are raw, 16khz, 16bit, mono and pcm. Dropping
            // the last three characters of 16khz leaves 16, giving 16000 Hz, and the default
            // branch reads 16 bits from 16bit, always with one channel.
            var sampleRate = int.Parse(parts[1][..^3]) * 1000;
            var waveFormat = parts[^1] switch
            {
                "mulaw" => WaveFormat.CreateMuLawFormat(sampleRate, 1),
                _ => new WaveFormat(sampleRate, int.Parse(parts[2][..^3]), 1),
            };
            return new RawSourceWaveStream(stream, waveFormat);
        }

        using var mpeg = new MpegFile(stream);
        var pcm = new MemoryStream();
        var pcmWriter = new BinaryWriter(pcm);
        // One buffer holds one second of interleaved samples across all channels, for example
        // 48000 floats for 24 kHz stereo.
        var samples = new float[mpeg.SampleRate * mpeg.Channels];
        int read;
        while ((read = mpeg.ReadSamples(samples, 0, samples.Length)) > 0)
        {
            for (var i = 0; i < read; i++)
            {
                // Floats are scaled to the 16-bit range and clamped before the cast. So 0.5
                // becomes 16383, and an overshoot such as 1.2 stays at 32767 instead of wrapping.
                pcmWriter.Write((short)Math.Clamp(samples[i] * short.MaxValue, short.MinValue, short.MaxValue));
            }
        }

        // Rewound so the returned stream reads the converted samples from the start.
        pcm.Position = 0;
        return new RawSourceWaveStream(pcm, new WaveFormat(mpeg.SampleRate, 16, mpeg.Channels));
    }

    private static async Task DecodeTask(WaveStream decoded, PipeWriter writer, CancellationToken cancellationToken)
    {
        await decoded.CopyToAsync(writer.AsStream(true), cancellationToken).ConfigureAwait(false);
        // Completing the writer is what ends the next stage's read loop; without it the chain
        // would never finish.
        await writer.CompleteAsync().ConfigureAwait(false);
    }

    private static async Task FastTask(float ratio, int sampleRate, PipeReader? reader, PipeWriter? writer)
    {
        if (reader is null || writer is null)
        {
            return;
        }

        PipePicolaTimeStretcher.Stretch(reader, writer, ratio, sampleRate);
        // Completed only after Stretch returns, which marks the end of input for the following
        // stage.
        await writer.CompleteAsync().ConfigureAwait(false);
    }

    private static async Task HighCutTask(int sampleRate, PipeReader? reader, PipeWriter? writer)
    {
        if (reader is null || writer is null)
        {
            return;
        }

        // Cutoff is 6000 Hz at the decoded sample rate. As in the other stages, the writer is
        // completed afterwards so the sink's copy can end.
        Filter.LowPassFilter(reader, writer, sampleRate, 6000f, 0.3f);
        await writer.CompleteAsync().ConfigureAwait(false);
    }
}
