/*
 * Describes one language entry with its name, native name and direction, read from lowercase JSON
 * keys "name", "nativeName" and "dir".
 */
using System.Text.Json.Serialization;

namespace Cydevex.Translators.Azure.Translation;

public sealed record TranslationLanguage
{
    public TranslationLanguage(string name, string nativeName, string dir)
    {
        Name = name;
        NativeName = nativeName;
        Dir = dir;
    }
    [JsonPropertyName("name")]
    public string Name { get; } = "";
    [JsonPropertyName("nativeName")]
    public string NativeName { get; } = "";
    [JsonPropertyName("dir")]
    public string Dir { get; } = "";
}
