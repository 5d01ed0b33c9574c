namespace Cydevex.Extensions.MorphologicalAnalysis.Tokenize;

/// <summary>
/// Token grouping method.
/// Default value: <see cref="EndOfLine"/> | <see cref="ReadBreak"/>
/// </summary>
[Flags]
public enum TokenGroupingMethod
{
    /// <summary>
    /// No group.
    /// </summary>
    None = 0,

    /// <summary>
    /// Split a token tree at a line end.
    /// </summary>
    EndOfLine = 1,

    /// <summary>
    /// Split a token tree at a read break.
    /// </summary>
    ReadBreak = 2,

    /// <summary>
    /// Start a token tree at a opening bracket.
    /// </summary>
    BracketStart = 4,

    /// <summary>
    /// Split a token tree at a closing bracket.
    /// </summary>
    BracketEnd = 8,

    /// <summary>
    /// Include particles in a token tree.
    /// </summary>
    Particle = 16,

    /// <summary>
    /// Extend a token tree at a proper noun.
    /// </summary>
    Noun = 32,

    /// <summary>
    /// Default value:
    /// <see cref="TokenGroupingMethod.EndOfLine"/> | <see cref="TokenGroupingMethod.ReadBreak"/>
    /// </summary>
    Default = EndOfLine | ReadBreak
}
