using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Diagnostics;

namespace Cydevex.Extensions.Languages;

/// <summary>
/// Writes a tag as an object of Original plus its components; Value and DisplayString are rebuilt
/// by the constructor on read.
/// </summary>
public sealed class LanguageTagJsonConverter : JsonConverter<LanguageTag>
{
    #region JsonConverter<LanguageTag> Overrides
    /// <summary>
    /// Reads and converts the JSON to type <see cref="LanguageTag" />.
    /// </summary>
    /// <param name="reader">The reader.</param>
    /// <param name="typeToConvert">The type to convert.</param>
    /// <param name="options">An object that specifies serialization options to use.</param>
    /// <returns>
    /// The converted value.
    /// </returns>
    public override LanguageTag Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var element = JsonElement.ParseValue(ref reader);

        // Check if it is an object
        if (element.ValueKind != JsonValueKind.Object)
            throw new JsonException();

        // Original is required but may be null, since Parse may produce tags whose Original is null;
        // writing such a tag emits null and reading it back restores null.
        var originalProp = element.GetProperty(nameof(LanguageTag.Original));
        var originalValue = originalProp.GetString();
        if (originalValue is null && originalProp.ValueKind != JsonValueKind.Null)
            throw new JsonException();

        // Language is required; Script and Region may be absent or null.
        var language = element.GetProperty(nameof(LanguageTag.Language)).Deserialize<Iso639>(options) ??
                       throw new JsonException();

        Iso15924? script = null;
        if (element.TryGetProperty(nameof(LanguageTag.Script), out var scriptElement))
            script = scriptElement.Deserialize<Iso15924>(options);

        Iso3166? region = null;
        if (element.TryGetProperty(nameof(LanguageTag.Region), out var regionElement))
            region = regionElement.Deserialize<Iso3166>(options);

        return new(originalValue, language, script, region);
    }

    /// <summary>
    /// Writes the converted object using the specified <see cref="Utf8JsonWriter" />.
    /// Override the System.Text.Json.Serialization.JsonConverter%601.HandleNull
    /// property to return true to handle null values for the converted object.
    /// </summary>
    /// <param name="writer">The <see cref="Utf8JsonWriter" /> to write to.</param>
    /// <param name="value">The value to convert to JSON.</param>
    /// <param name="options">An object that specifies serialization options to use.</param>
    public override void Write(Utf8JsonWriter writer, LanguageTag value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        writer.WriteString(nameof(LanguageTag.Original), value.Original);
        writer.WritePropertyName(nameof(LanguageTag.Language));
        // Script and Region are written even when null, as JSON nulls.
        JsonSerializer.Serialize(writer, value.Language, options);
        writer.WritePropertyName(nameof(LanguageTag.Script));
        JsonSerializer.Serialize(writer, value.Script, options);
        writer.WritePropertyName(nameof(LanguageTag.Region));
        JsonSerializer.Serialize(writer, value.Region, options);
        writer.WriteEndObject();
    }

    /// <summary>
    /// As a dictionary key the tag is written as its Value and read back through Parse, so Original
    /// does not round-trip; it becomes the matched text.
    /// </summary>
    public override LanguageTag ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.PropertyName)
            throw new JsonException();
        var str = reader.GetString();
        if (str is null)
            throw new JsonException();
        return LanguageTag.Parse(str);
    }

    public override void WriteAsPropertyName(Utf8JsonWriter writer, LanguageTag value, JsonSerializerOptions options)
    {
        writer.WritePropertyName(value.Value);
    }
    #endregion
}
