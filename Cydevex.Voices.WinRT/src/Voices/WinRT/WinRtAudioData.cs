/*
 * Turns the WinRT synthesis sources into a playable wave stream. It merges the current WinRT and
 * common voice options, applies the setting diff, and has the synthesizer write audio bytes into a
 * pipe. The synthesizer also gets a LockBag that later yields the WaveFormat. The pipe's contents
 * are then buffered in memory and wrapped with that format.
 */
using System.IO.Pipelines;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NAudio.Wave;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Threading;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.TokenHandlers;
using Cydevex.Voices.WinRT.Synthesize;
using ZLogger;

namespace Cydevex.Voices.WinRT;

/// <summary>
/// WinRt で読み上げた音声データ
/// </summary>
[Logging(nameof(StaticLogger), nameof(_logger))]
internal sealed class WinRtAudioData : IAudioData
{
    private readonly IReadOnlyList<WinRtSynthesizeSource> _source;
    private readonly IOptionsMonitor<WinRtSetting> _setting;
    private readonly IOptionsMonitor<VoiceOption> _commonOption;
    private readonly WinRtSettingDiff _updater;
    private readonly WinRtSynthesizer _synthesizer;

    [IgnoreDataMember]
    private readonly ILogger<WinRtAudioData> _logger = LogManager.CreateLogger<WinRtAudioData>();

    public WinRtAudioData(IReadOnlyList<WinRtSynthesizeSource> source, IReadOnlyList<ReadingToken> tokens, WinRtSettingDiff updater,
        IOptionsMonitor<WinRtSetting> setting, IOptionsMonitor<VoiceOption> commonOption, WinRtSynthesizer synthesizer)
    {
        _source = source;
        Tokens = tokens;
        OriginalTokens = tokens;
        _setting = setting;
        _commonOption = commonOption;
        _updater = updater;
        _synthesizer = synthesizer;
    }

    /// <inheritdoc/>
    public IReadOnlyList<ReadingToken> Tokens { get; }

    /// <inheritdoc/>
    public IReadOnlyList<ReadingToken> OriginalTokens { get; set; }

    /// <inheritdoc/>
    public async Task<WaveStream> GetWaveStream(CancellationToken token)
    {
        var pipe = new Pipe();
        LockBag<WaveFormat> ch = new();

        // Options are read through CurrentValue on each call, so changes take effect at the next
        // GetWaveStream.
        var h = _setting.CurrentValue;
        var com = _commonOption.CurrentValue;
        // The common options are applied to the WinRT setting first, and the diff is applied last
        // on top of that result.
        var s = h.Apply(com);
        var setting = _updater.Apply(s);

        await _synthesizer.Synthesize(_source, setting, pipe.Writer, ch, token);
        // Completing the writer marks the end of the data, so the CopyToAsync below can finish
        // instead of waiting for more bytes.
        await pipe.Writer.CompleteAsync();

        var wf = await ch.GetValue();

        var ms = new MemoryStream();
        await pipe.Reader.CopyToAsync(ms, token);
        var bytes = ms.ToArray();

        // The stream covers the whole buffered byte array, from offset 0, read in the format the
        // synthesizer reported.
        var audio = new RawSourceWaveStream(bytes, 0, bytes.Length, wf);

        // The anonymous payload is built only when OnDebug returns a non-null logger.
        _logger.OnDebug()?.ZLogDebugWithPayload(new
        {
            Source = _source,
            Audio = audio.Length,
            Caller = CallerInfo.Here()
        }, "WinRT音声合成");

        return audio;
    }

    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(WinRtAudioData));
}
