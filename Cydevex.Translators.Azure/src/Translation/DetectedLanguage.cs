/*
 * Record for a detected language code and its score, mapped to the JSON names "language" and
 * "score" through System.Text.Json attributes. Both properties are get-only and set by the
 * two-argument constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Cydevex.Translators.Azure.Translation;

// https://learn.microsoft.com/ja-jp/azure/ai-services/translator/reference/v3-0-reference#detectedlanguage
/// <summary>
/// デシリアライズ用クラス
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public sealed record DetectedLanguage
{
    public DetectedLanguage(string language, double score)
    {
        Language = language;
        Score = score;
    }

    /// <summary>
    /// Code of the detected language
    /// </summary>
    [JsonPropertyName("language")]
    public string Language { get; }

    /// <summary>
    /// Stored as given; the record applies no range check.
    /// </summary>
    [JsonPropertyName("score")]
    public double Score { get; }
}
