using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Extensions.MorphologicalAnalysis.Tokenize;

/// <summary>
/// Japanese token.
/// </summary>
public interface IKuromojiToken : IToken
{
    /// <summary>
    /// Gets the reading (Katakana).
    /// </summary>
    /// <remarks>
    /// Hyphen means unknown.
    /// </remarks>
    string Reading { get; }

    /// <summary>
    /// Gets a value indicating whether the token is a stop token.
    /// </summary>
    bool IsStop { get; }

    /// <summary>
    /// Gets a value indicating whether the tokens is end of line.
    /// </summary>
    bool IsEndOfLine { get; }

    /// <summary>
    /// Gets a value indicating whether the reading is separator.
    /// </summary>
    bool IsReadBreak { get; }

    /// <summary>
    /// Gets a value indicating whether it is a bracket start.
    /// </summary>
    bool IsBracketStart { get; }

    /// <summary>
    /// Gets a value indicating whether it is a bracket end.
    /// </summary>
    bool IsBracketEnd { get; }

    /// <summary>
    /// Convert kanji reading to hiragana.
    /// </summary>
    /// <param name="target">Target of hiragana conversion.</param>
    /// <param name="mode">Mode of hiragana conversion.</param>
    /// <param name="formatter">Line format of hiragana conversion.</param>
    /// <returns>Converted token.</returns>
    /// <remarks>
    /// Type of argument string: (baseForm, reading).
    /// </remarks>
    string ToReading(ToReadingTarget target, ToReadingMode mode, Func<string, string, string> formatter);
}
