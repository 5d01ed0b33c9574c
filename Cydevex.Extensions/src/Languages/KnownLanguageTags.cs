/*
 * Shared tags: two placeholders with an empty language code, which LanguagePriority sorts before
 * real languages, plus language-only Japanese and English.
 */
namespace Cydevex.Extensions.Languages;

public static class KnownLanguageTags
{
    public static LanguageTag All { get; } = new("すべての言語", new Iso639("", "すべての言語"), null, null);
    public static LanguageTag Auto { get; } = new("自動判定", new Iso639("", "自動判定"), null, null);
    public static LanguageTag Japanese { get; } = new("ja", Iso639.ja, null, null);
    public static LanguageTag English { get; } = new("en", Iso639.en, null, null);
}
