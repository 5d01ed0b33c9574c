/*
 * Produces a playable wave stream for its tokens by synthesizing the stored sources. It takes the
 * current option values on every call, so option changes apply to the next synthesis. The full
 * audio is collected in memory and wrapped as raw 22050 Hz, 16-bit mono samples.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NAudio.Wave;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Sapi.Synthesize;
using Cydevex.Voices.TokenHandlers;
using System.Buffers;
using System.IO.Pipelines;
using ZLogger;

namespace Cydevex.Voices.Sapi;

[Logging]
sealed partial class SapiAudioData(
    IReadOnlyList<SapiSynthesizeSource> source,
    IReadOnlyList<ReadingToken> tokens,
    SapiSettingDiff updater,
    IOptionsMonitor<SapiSetting> sapiSetting,
    IOptionsMonitor<VoiceOption> commonOption,
    SapiSynthesizer synthesizer) : IAudioData
{
    public IReadOnlyList<ReadingToken> Tokens { get; } = tokens;
    /// <summary>
    /// Starts as the same list as Tokens but can be replaced by callers.
    /// </summary>
    public IReadOnlyList<ReadingToken> OriginalTokens { get; set; } = tokens;

    public async Task<WaveStream> GetWaveStream(CancellationToken token)
    {
        var pipe = new Pipe();
        var currentSapiSetting = sapiSetting.CurrentValue;
        var currentCommonOption = commonOption.CurrentValue;
        // Common voice options are folded into the SAPI settings, then this item's own differences
        // are applied on top.
        var setting = currentSapiSetting.Apply(currentCommonOption);
        var updated = updater.Apply(setting);
        await synthesizer.Synthesize(source, updated, pipe.Writer, token);
        // Completing the writer lets the copy below reach the end of the data.
        await pipe.Writer.CompleteAsync();

        var ms = new MemoryStream();
        await pipe.Reader.CopyToAsync(ms, token);
        var wav = ms.ToArray();
        var raw = new RawSourceWaveStream(wav, 0, wav.Length, new WaveFormat(22050, 16, 1));

        // The payload is only built when debug logging is enabled.
        _logger.OnDebug()?.ZLogDebugWithPayload(new { Source = source, Length = raw.Length, Caller = CallerInfo.Here() }, "SAPI音声合成");
        return raw;
    }
}
