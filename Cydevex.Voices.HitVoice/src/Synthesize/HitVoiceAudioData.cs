/*
 * Produces audio for one reading: it merges the current HitVoice settings with the common voice
 * options, applies a stored settings diff, and has the synthesizer write raw sample bytes into a
 * pipe. The pipe is then drained into memory and the bytes are wrapped as a 22050 Hz, 16-bit mono
 * wave stream. Settings are re-read on each call.
 */
using System.Buffers;
using System.IO.Pipelines;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NAudio.Wave;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.TokenHandlers;
using ZLogger;

namespace Cydevex.Voices.HitVoice.Synthesize;

/// <summary>
/// HitVoice音声合成データ
/// </summary>
[Logging("StaticLogger", "_logger")]
public sealed class HitVoiceAudioData(
    IReadOnlyList<HitVoiceSynthesizeSource> source,
    IReadOnlyList<ReadingToken> tokens,
    HitVoiceSettingDiff updater,
    IOptionsMonitor<HitVoiceSetting> setting,
    IOptionsMonitor<VoiceOption> commonOption,
    HitVoiceSynthesizer ctx) : IAudioData
{
    private readonly IReadOnlyList<HitVoiceSynthesizeSource> _source = source;
    private readonly IOptionsMonitor<HitVoiceSetting> _setting = setting;
    private readonly IOptionsMonitor<VoiceOption> _commonOption = commonOption;
    private readonly HitVoiceSettingDiff _updater = updater;
    private readonly HitVoiceSynthesizer _ctx = ctx;

    /// <inheritdoc />
    public IReadOnlyList<ReadingToken> Tokens { get; } = tokens;

    /// <inheritdoc />
    public IReadOnlyList<ReadingToken> OriginalTokens { get; set; } = tokens;

    [IgnoreDataMember] private readonly ILogger<HitVoiceAudioData> _logger = LogManager.CreateLogger<HitVoiceAudioData>();

    /// <inheritdoc />
    public async Task<WaveStream> GetWaveStream(CancellationToken token)
    {
        // The pipe carries the synthesizer's output into memory.
        var pipe = new Pipe();
        var s = _setting.CurrentValue;
        var c = _commonOption.CurrentValue;
        // Common options are merged first, and the diff is then applied to the merged result.
        var latest = s.Apply(c);
        var update = _updater.ApplyTo(latest);
        await _ctx.Synthesize(this._source, update, pipe.Writer, token);
        // Completing the writer signals end of data, without which CopyToAsync would never finish.
        await pipe.Writer.CompleteAsync();
        var ms = new MemoryStream();
        await pipe.Reader.CopyToAsync(ms, token);
        var bytes = ms.ToArray();

        // The format must match the synthesizer's bytes. For example, one second is 22050 samples
        // × 2 bytes = 44100 bytes.
        var ws = new RawSourceWaveStream(bytes, 0, bytes.Length, new WaveFormat(22050, 16, 1));
        // The null-conditional call skips building the payload when debug logging is off.
        _logger.OnDebug()?.ZLogDebugWithPayload(
            new
            {
                this._source,
                直列化した音声データの容量 = ws.Length,
                CallerInfo = CallerInfo.Here()
            }, "HitVoice音声合成");
        return ws;
    }
    
    [IgnoreDataMember]
    // ReSharper disable once InconsistentNaming
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(HitVoiceAudioData));
}
