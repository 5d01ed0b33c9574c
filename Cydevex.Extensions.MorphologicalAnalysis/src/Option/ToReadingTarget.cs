namespace Cydevex.Extensions.MorphologicalAnalysis.Option;

/// <summary>
/// Target of hiragana conversion.
/// </summary>
public enum ToReadingTarget
{
    /// <summary>
    /// Convert kanji including readings.
    /// </summary>
    KanjiOnly,

    /// <summary>
    /// Convert all text.
    /// </summary>
    All,

    /// <summary>
    /// Same as KanjiOnly.
    /// </summary>
    Standard = KanjiOnly
}
