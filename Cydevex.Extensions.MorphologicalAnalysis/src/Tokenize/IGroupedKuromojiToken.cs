namespace Cydevex.Extensions.MorphologicalAnalysis.Tokenize;

/// <summary>
/// Japanese tokens joined into one token.
/// </summary>
public interface IGroupedKuromojiToken : IKuromojiToken, IEnumerable<KuromojiToken>
{
    /// <summary>
    /// Gets the length of the joined text.
    /// </summary>
    int Length { get; }

    /// <summary>
    /// Gets the joined tokens.
    /// </summary>
    ReadOnlyMemory<KuromojiToken> Items { get; }

    /// <summary>
    /// Gets a value indicating whether the group was closed by a split.
    /// </summary>
    bool Grouped { get; }
}
