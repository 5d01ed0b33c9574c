/*
 * Wraps one audio data item as a reading unit. It exposes the spoken tokens, the original tokens
 * used for highlighting, and a one-item audio stream.
 */
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Text;

public sealed class TextReadingUnit : IReadingUnit
{
    private readonly IAudioData _audioData;

    public TextReadingUnit(IAudioData audioData) {
        _audioData = audioData;
    }

    /// <summary>
    /// Requires at least one original token. The value is where the unit starts in the source text.
    /// </summary>
    public int OffsetOfOriginal => _audioData.OriginalTokens[0].StringSegment.Offset;

    public IReadOnlyList<ReadingToken> Tokens
        => _audioData.Tokens;

    public IEnumerable<ReadingToken> HighlightTokens
        => _audioData.OriginalTokens;

    public bool IsEmpty() {
        if (_audioData.Tokens.Count <= 0)
            return true;

        // A unit whose tokens are all null or whitespace also counts as empty.
        return _audioData.Tokens.All(x => x.StringSegment.IsNullOrWhiteSpace());
    }

    /// <summary>
    /// Yields the wrapped audio data exactly once and never awaits anything.
    /// </summary>
    public async IAsyncEnumerable<IAudioData> GetAudioData([EnumeratorCancellation]CancellationToken cancellationToken) {
        yield return _audioData;
    }

    public override string ToString()
        => _audioData.Tokens.Select(x => x.StringSegment.Value ?? "").JoinString();
}
