/*
 * Token types that each carry the StringSegment they cover; when Matched is true, nullable
 * analysis treats Pattern as set.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.Text.Tokens;

public sealed record PatternMatchToken<T>(StringSegment StringSegment, [property: MemberNotNullWhen(true, "Pattern")] bool Matched, T Pattern)
    : IPatternMatchToken;

public sealed class TextToken : IToken
{
    public TextToken(StringSegment stringSegment)
    {
        StringSegment = stringSegment;
    }

    public StringSegment StringSegment { get; }
}
