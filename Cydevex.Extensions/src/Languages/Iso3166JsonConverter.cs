/*
 * Converts Iso3166 to and from a JSON object holding Code and Name strings; Read parses a whole
 * value and builds a new record, and Write emits both properties.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cydevex.Extensions.Languages;

/// <inheritdoc />
public sealed class Iso3166JsonConverter : JsonConverter<Iso3166>
{
    /// <inheritdoc />
    public override Iso3166 Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var jsonObject = JsonElement.ParseValue(ref reader);
        if (jsonObject.ValueKind != JsonValueKind.Object)
            throw new JsonException();

        // GetProperty matches names case-sensitively and throws KeyNotFoundException when either
        // property is absent.
        var codeElement = jsonObject.GetProperty(nameof(Iso3166.Code));
        var nameElement = jsonObject.GetProperty(nameof(Iso3166.Name));

        // A JSON null for either property makes GetString return null, so it falls through to the
        // exception below.
        if (codeElement.GetString() is string code && nameElement.GetString() is string name)
            return new Iso3166(code, name);

        throw new JsonException();
    }

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, Iso3166 value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();

        writer.WriteString(nameof(Iso3166.Code), value.Code);
        writer.WriteString(nameof(Iso3166.Name), value.Name);

        writer.WriteEndObject();
    }
}
