namespace Cydevex.Extensions.MorphologicalAnalysis.Option;

/// <summary>
/// Mode of hiragana conversion.
/// </summary>
public enum ToReadingMode
{
    /// <summary>
    /// Automatic.
    /// </summary>
    Auto,

    /// <summary>
    /// Always hiragana.
    /// </summary>
    Hiragana,

    /// <summary>
    /// Always katakana.
    /// </summary>
    Katakana,
}
