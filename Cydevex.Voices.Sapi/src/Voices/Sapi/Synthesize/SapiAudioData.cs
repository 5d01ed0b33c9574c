/*
 * Holds one utterance as synthesize sources plus reading tokens and produces its audio on demand.
 * GetWaveStream merges the SAPI and common voice options, applies the per-utterance diff, and lets
 * SapiSynthesizer write samples into a sparse buffer while publishing the format into a LockBag.
 * The stream is built once that format is available.
 */
using System.Runtime.Serialization;
using System.Speech.Synthesis;
using DotNext.Buffers;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NAudio.Wave;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Threading;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Sapi.Setting;
using Cydevex.Voices.Setting;
using Cydevex.Voices.TokenHandlers;
using ZLogger;

namespace Cydevex.Voices.Sapi.Synthesize;

[Logging("StaticLogger", "_logger")]
internal sealed class SapiAudioData : IAudioData
{
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger("SapiAudioData");
    
    [IgnoreDataMember]
    private readonly ILogger<SapiAudioData> _logger = LogManager.CreateLogger<SapiAudioData>();

    private readonly IReadOnlyList<SapiSynthesizeSource> _source;
    private readonly IOptionsMonitor<SapiSetting> _sapiSetting;
    private readonly IOptionsMonitor<VoiceOption> _commonOption;
    private readonly SapiSettingDiff _updater;
    private readonly SapiSynthesizer _synthesizer;

    public SapiAudioData(
        IReadOnlyList<SapiSynthesizeSource> source,
        IReadOnlyList<ReadingToken> tokens,
        SapiSettingDiff updater,
        IOptionsMonitor<SapiSetting> sapiSetting,
        IOptionsMonitor<VoiceOption> commonOption,
        SapiSynthesizer synthesizer)
    {
        _source = source;
        Tokens = tokens;
        // Both token lists start as the same instance; only OriginalTokens can be reassigned
        // later.
        OriginalTokens = tokens;
        _sapiSetting = sapiSetting;
        _commonOption = commonOption;
        _updater = updater;
        _synthesizer = synthesizer;
    }

    public IReadOnlyList<ReadingToken> Tokens { get; }
    public IReadOnlyList<ReadingToken> OriginalTokens { get; set; }

    /// <inheritdoc />
    public async Task<WaveStream> GetWaveStream(CancellationToken token)
    {
        var writer = new SparseBufferWriter<byte>();
        var bag = new LockBag<WaveFormat>();

        // CurrentValue is read on each call, so option changes made after construction apply to
        // the next synthesis.
        var setting = _sapiSetting.CurrentValue;
        var voiceOption = _commonOption.CurrentValue;
        var sliced = setting.Apply(voiceOption);
        var seg = _updater.Apply(sliced);

        await _synthesizer.Synthesize(_source, seg, writer, bag, token);
        // Waits for the format the synthesizer stored in the bag; the writer holds the samples
        // that the returned stream reads.
        var totalFormat = await bag.GetValue();
        var result = new SparseBufferWriterWaveStream(writer, totalFormat);
        _logger.OnDebug()?.ZLogDebug($"SAPI音声合成", new { _source, result.Length });
        return result;
    }
}
