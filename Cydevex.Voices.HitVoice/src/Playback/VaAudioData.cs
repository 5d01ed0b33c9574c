/*
 * Supplies audio made only of silence: it keeps a duration and the reading tokens, and each
 * request builds a silent 22050 Hz, 16-bit mono stream of that length.
 */
using Microsoft.Extensions.Logging;
using NAudio.Wave;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;
using System.Runtime.Serialization;
using ZLogger;

namespace Cydevex.Voices.HitVoice.Playback;

[Logging("StaticLogger", "_logger")]
public sealed class VaAudioData(TimeSpan timeSpan, IReadOnlyList<ReadingToken> tokens): IAudioData
{
    private readonly TimeSpan _timeSpan = timeSpan;
    /// <summary>
    /// Loggers are left out of data-contract serialization.
    /// </summary>
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(VaAudioData));
    [IgnoreDataMember]
    private readonly ILogger<VaAudioData> _logger = LogManager.CreateLogger<VaAudioData>();
    public IReadOnlyList<ReadingToken> Tokens { get; } = tokens;
    /// <summary>
    /// Starts as the same list as Tokens, but it can be reassigned later while Tokens stays fixed.
    /// </summary>
    public IReadOnlyList<ReadingToken>? OriginalTokens { get; set; } = tokens;

    public Task<WaveStream> GetWaveStream(CancellationToken token)
    {
        _logger.OnDebug()?.ZLogDebug($"{_timeSpan.TotalSeconds}秒の無音データを生成します。");
        // Returned as an already completed task, and the cancellation token is never checked.
        return Task.FromResult<WaveStream>(new SilenceWaveStream(_timeSpan, new WaveFormat(22050, 16, 1)));
    }
}
