/*
 * Error on a parsed symbol, printed with the segment's offset, its text and the message.
 */
using Microsoft.Extensions.Primitives;

namespace Cydevex.Voices.HitVoice.Symbol;

public sealed record HitVoiceSymbolError(StringSegment Position, string Error)
{
    public override string ToString()
    {
        return $"{Position.Offset}文字目 \"{Position.Value}\" {Error}";
    }
}
