/*
 * Provides an IAudioData that returns silence of a fixed length in place of synthesized audio,
 * while still carrying the reading tokens it was created with.
 */
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using NAudio.Wave;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;
using ZLogger;

namespace Cydevex.Voices.HitVoice.Synthesize;

/// <summary>
/// 指定した長さの無音の <see cref="WaveStream"/> を提供するクラスです。
/// </summary>
[Logging("StaticLogger", loggerFieldName: "_logger")]
public sealed partial class VaAudioData : IAudioData
{
    private readonly TimeSpan _timeSpan;
    public VaAudioData(TimeSpan timeSpan, IReadOnlyList<ReadingToken> tokens)
    {
        _timeSpan = timeSpan;
        Tokens = tokens;
        // OriginalTokens starts as the same list as Tokens but can be replaced later, while Tokens
        // cannot.
        OriginalTokens = tokens;
    }

    public IReadOnlyList<ReadingToken> Tokens { get; }

    public IReadOnlyList<ReadingToken> OriginalTokens { get; set; }

    /// <summary>
    /// IgnoreDataMember keeps the logger out of data-contract serialization.
    /// </summary>
    [IgnoreDataMember] private readonly ILogger<VaAudioData> _logger = LogManager.CreateLogger<VaAudioData>();

    public Task<WaveStream> GetWaveStream(CancellationToken token)
    {
        _logger.OnDebug()?.ZLogDebugWithPayload(new { TimeSpan = _timeSpan, CallerInfo = CallerInfo.Here() },
            "{0}秒の無音データを生成します。", _timeSpan.TotalSeconds);

        // The silence is produced at 22050 Hz, 16-bit, mono, and the task is already completed
        // when returned.
        return Task.FromResult((WaveStream)new SilenceWaveStream(_timeSpan, new WaveFormat(22050, 16, 1)));
    }
}
