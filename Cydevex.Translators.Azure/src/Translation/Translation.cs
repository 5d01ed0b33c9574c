/*
 * Holds one translated text and its target language, bound by System.Text.Json to lowercase JSON
 * keys.
 */
using System.Text.Json.Serialization;

namespace Cydevex.Translators.Azure.Translation;

public sealed record Translation
{
    public Translation(string text, string to)
    {
        Text = text;
        To = to;
    }
    [JsonPropertyName("text")]
    public string Text { get; }
    [JsonPropertyName("to")]
    public string To { get; }
}
