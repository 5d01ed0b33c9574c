/*
 * Holds the translation section of the language-list JSON, keyed by language code.
 */
using System.Text.Json.Serialization;
using Cydevex.Extensions.Languages;
using Cydevex.Translators.Azure.Translation;

namespace Cydevex.Translators.Azure.Language;

public sealed record Languages
{
    public Languages(Dictionary<string, TranslationLanguage> translations)
    {
        Translations = translations;
    }

    [JsonPropertyName("translation")]
    public Dictionary<string, TranslationLanguage> Translations { get; } = [];


    public IEnumerable<LanguageTag> ToLanguageTags()
    {
        // Each key is parsed into a tag, and the tags are returned in ascending order.
        return Translations.Keys.Select(LanguageTag.Parse).Order();
    }
}
