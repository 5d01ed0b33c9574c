/*
 * Holds the inputs for one HitVoice utterance and turns them into audio only when asked.
 * GetWaveStream merges the HitVoice settings with the shared voice options as they stand at call
 * time. It then lets the optional diff adjust the result and has the synthesizer write the audio
 * bytes into a sparse buffer. That buffer is wrapped as 22,050 Hz, 16-bit mono PCM, and each call
 * synthesizes again.
 */
using System.Runtime.Serialization;
using DotNext.Buffers;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NAudio.Wave;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.HitVoice.Settings;
using Cydevex.Voices.HitVoice.Synthesize;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.TokenHandlers;
using ZLogger;

namespace Cydevex.Voices.HitVoice.Playback;

/// <summary>
/// HitVoice用の読み上げ音声データ
/// </summary>
[Logging("StaticLogger", "_logger")]
public sealed class HitVoiceAudioData : IAudioData
{
    /// <summary>
    /// Excluded from data contract serialization, like the instance logger below.
    /// </summary>
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(HitVoiceAudioData));

    [IgnoreDataMember]
    private readonly ILogger<HitVoiceAudioData> _logger = LogManager.CreateLogger<HitVoiceAudioData>();

    private readonly IReadOnlyList<HitVoiceSynthesizeSource>  _source;
    private readonly IOptionsMonitor<HitVoiceSetting>         _setting;
    private readonly IOptionsMonitor<VoiceOption>             _commonOption;
    private readonly HitVoiceSettingDiff?                     _updater;
    private readonly HitVoiceSynthesizer _ctx;

    public HitVoiceAudioData(IReadOnlyList<HitVoiceSynthesizeSource> source, IReadOnlyList<ReadingToken> tokens, HitVoiceSettingDiff? updater, IOptionsMonitor<HitVoiceSetting> setting, IOptionsMonitor<VoiceOption> commonOption, HitVoiceSynthesizer ctx)
    {
        _source = source;
        Tokens = tokens;
        // OriginalTokens starts as the same list as Tokens, but only OriginalTokens can be
        // reassigned later.
        OriginalTokens = tokens;
        _setting = setting;
        _commonOption = commonOption;
        _updater = updater;
        _ctx = ctx;
    }

    #region IAudioData

    /// <inheritdoc />
    public IReadOnlyList<ReadingToken> Tokens { get; }

    /// <inheritdoc />
    public IReadOnlyList<ReadingToken> OriginalTokens { get; set; }

    /// <inheritdoc />
    public async Task<WaveStream> GetWaveStream(CancellationToken token)
    {
        // 共通設定と個別設定を統合
        var setting = _setting.CurrentValue.Apply(_commonOption.CurrentValue);
        // 更新
        setting = _updater.ApplyTo(setting);

        // The synthesizer appends into this writer, which then backs the returned stream.
        var buffer = new SparseBufferWriter<byte>();
        // Settings come from CurrentValue on every call, so option changes made after construction
        // affect the next synthesis.
        await _ctx.Synthesize(_source, setting, buffer, token);
        var stream = new SparseBufferWriterWaveStream(buffer, new WaveFormat(22050, 16, 1));

        _logger.OnDebug()?.ZLogDebug($"HitVoice音声合成");

        return stream;
    }

    #endregion
}
