namespace Cydevex.Voices.HitVoice.Dictionary;

/// <summary>
/// Checks a user dictionary entry against the rules named by <see cref="HitVoiceDictionaryValidationResult"/>.
/// Each method yields every broken rule, so an empty result means the entry can be registered.
/// </summary>
public static class HitVoiceDictionaryValidator
{
    private const char Accent = '’';
    private const string Splitters = "／｜";

    public static IEnumerable<HitVoiceDictionaryValidationResult> Validate(HitVoiceEntry entry)
        => ValidateWord(entry.Word, entry.Hinshi).Concat(ValidateReading(entry.Reading, entry.Hinshi));

    public static IEnumerable<HitVoiceDictionaryValidationResult> ValidateWord(string? word, HitVoiceHinshi hinshi)
    {
        if (string.IsNullOrEmpty(word))
        {
            yield return HitVoiceDictionaryValidationResult.WordIsEmpty;
            yield break;
        }

        if (word.Length > 15) yield return HitVoiceDictionaryValidationResult.WordLength;
        // ASCII and half-width katakana count as half-width.
        if (word.Any(c => c <= '\u007E' || c is >= '\uFF61' and <= '\uFF9F')) yield return HitVoiceDictionaryValidationResult.WordHankaku;
        if (hinshi == HitVoiceHinshi.形容詞 && !word.EndsWith('い')) yield return HitVoiceDictionaryValidationResult.WordKeiyoushi;
        if (hinshi == HitVoiceHinshi.動詞 && !"くぐすつぬぶむるう".Contains(word[^1])) yield return HitVoiceDictionaryValidationResult.WordDoushi;
    }

    public static IEnumerable<HitVoiceDictionaryValidationResult> ValidateReading(string? reading, HitVoiceHinshi hinshi)
    {
        if (string.IsNullOrEmpty(reading))
        {
            yield return HitVoiceDictionaryValidationResult.ReadingIsEmpty;
            yield break;
        }

        if (reading.Any(c => c is not (>= '\u30A1' and <= '\u30FC') && c != Accent && !Splitters.Contains(c)))
            yield return HitVoiceDictionaryValidationResult.ReadingCharacter;

        // An accent mark needs a kana right before it.
        if (reading.Select((c, i) => c == Accent && (i == 0 || reading[i - 1] == Accent || Splitters.Contains(reading[i - 1]))).Any(x => x))
            yield return HitVoiceDictionaryValidationResult.ReadingAccentPosition;

        if (Splitters.Contains(reading[0])) yield return HitVoiceDictionaryValidationResult.ReadingSplitterPosition;

        var hasSplitter = reading.Any(Splitters.Contains);
        if (reading.Split(Splitters.ToCharArray()).Any(x => x.Count(c => c == Accent) > 1))
            yield return HitVoiceDictionaryValidationResult.ReadingAccent;

        if (hasSplitter && hinshi != HitVoiceHinshi.フレーズ) yield return HitVoiceDictionaryValidationResult.ReadingPhraseSplitter;
        if (!hasSplitter && hinshi == HitVoiceHinshi.フレーズ) yield return HitVoiceDictionaryValidationResult.ReadingPhraseNoSplitter;

        if (reading.Length > 16) yield return HitVoiceDictionaryValidationResult.ReadingLength;
        if (hasSplitter && reading.Length > 15) yield return HitVoiceDictionaryValidationResult.ReadingPhraseLength;

        // The ending is checked without accent marks, so "ウツクシ’イ" ends with "イ".
        var kana = reading.Replace(Accent.ToString(), "");
        if (hinshi == HitVoiceHinshi.形容詞 && !kana.EndsWith('イ')) yield return HitVoiceDictionaryValidationResult.ReadingKeiyoushi;
        if (hinshi == HitVoiceHinshi.動詞 && (kana.Length == 0 || !"クグスツヌブムルウ".Contains(kana[^1]))) yield return HitVoiceDictionaryValidationResult.ReadingDoushi;
    }
}
