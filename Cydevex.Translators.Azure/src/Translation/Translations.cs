/*
 * Maps one result object of the translate response: the detected language from detectedLanguage
 * and the translations array, exposed as Items.
 */
using System.Text.Json.Serialization;

namespace Cydevex.Translators.Azure.Translation;

public sealed record Translations(
    [property: JsonPropertyName("detectedLanguage")] DetectedLanguage DetectedLanguage,
    [property: JsonPropertyName("translations")] Translation[] Items);
