using Lucene.Net.Analysis.Ja;
using Lucene.Net.Analysis.Ja.TokenAttributes;
using Lucene.Net.Analysis.TokenAttributes;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.MorphologicalAnalysis.Helper;

/// <summary>
/// Extensions for JapaneseTokenizer.
/// </summary>
public static class JapaneseTokenizerExtension
{
    /// <summary>
    /// Gets the StringSegment corresponding to the token.
    /// </summary>
    /// <param name="tokenizer">Tokenizer.</param>
    /// <param name="source">Original text.</param>
    /// <returns>The segment of the original string corresponding to the token.</returns>
    public static StringSegment GetStringSegment(this JapaneseTokenizer tokenizer, StringSegment source)
    {
        // Reads the attribute for the current token, so call this only after IncrementToken has
        // returned true.
        IOffsetAttribute offset = tokenizer.GetAttribute<IOffsetAttribute>();

        // Lucene offsets are end-exclusive, so the length is End minus Start; a token at offsets 3
        // to 5 yields the two characters at positions 3 and 4 of source, which must be the same
        // text the tokenizer read.
        return source.Subsegment(offset.StartOffset, offset.EndOffset - offset.StartOffset);
    }

    /// <summary>
    /// Gets the reading.
    /// </summary>
    /// <param name="tokenizer">Tokenizer.</param>
    /// <returns>Katakana readings. (Hyphen: unknown)</returns>
    public static string? GetReading(this JapaneseTokenizer tokenizer)
    {
        IReadingAttribute attribute = tokenizer.GetAttribute<IReadingAttribute>();

        return attribute.GetReading();
    }

    /// <summary>
    /// Gets the pronunciation.
    /// </summary>
    /// <param name="tokenizer">Tokenizer.</param>
    /// <returns>Pronunciation, which may be different from the actual kanji pronunciation.</returns>
    public static string? GetPronunciation(this JapaneseTokenizer tokenizer)
    {
        IReadingAttribute attribute = tokenizer.GetAttribute<IReadingAttribute>();

        return attribute.GetPronunciation();
    }

    /// <summary>
    /// Gets the part of speech (POS).
    /// </summary>
    /// <param name="tokenizer">Tokenizer.</param>
    /// <returns>Part of speech (POS).</returns>
    public static string GetPartOfSpeech(this JapaneseTokenizer tokenizer)
    {
        IPartOfSpeechAttribute attribute = tokenizer.GetAttribute<IPartOfSpeechAttribute>();

        // Null is turned into an empty string so callers can compare or look up the result without
        // a null check.
        return attribute.GetPartOfSpeech() ?? "";
    }

    /// <summary>
    /// Determines if the part of speech (POS) is stop tag.
    /// </summary>
    /// <param name="tokenizer">Tokenizer.</param>
    /// <returns><c>true</c> if the stop tag is returned; otherwise, <c>false</c>.</returns>
    public static bool IsStopTag(this JapaneseTokenizer tokenizer)
    {
        IPartOfSpeechAttribute attribute = tokenizer.GetAttribute<IPartOfSpeechAttribute>();

        string pos = attribute.GetPartOfSpeech() ?? "";

        // Membership is exact string comparison, so a missing part of speech becomes an empty
        // string and counts as a stop tag only if that set contains it.
        return JapaneseAnalyzer.GetDefaultStopTags().Contains(pos);
    }
}
