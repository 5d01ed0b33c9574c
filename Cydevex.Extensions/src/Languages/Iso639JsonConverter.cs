using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Diagnostics;

namespace Cydevex.Extensions.Languages;

/// <summary>
/// Converts Iso639 to and from a JSON object holding Code and Name; reading resolves the pair
/// through Iso639.Find rather than building a new instance.
/// </summary>
public sealed class Iso639JsonConverter : JsonConverter<Iso639>
{
    #region JsonConverter<Iso639> Overrides
    /// <summary>
    /// Reads and converts the JSON to type <see cref="Iso639" />.
    /// </summary>
    /// <param name="reader">The reader.</param>
    /// <param name="typeToConvert">The type to convert.</param>
    /// <param name="options">An object that specifies serialization options to use.</param>
    /// <returns>
    /// The converted value.
    /// </returns>
    public override Iso639 Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Parses the whole value first so both properties can be read in any order; GetProperty
        // throws KeyNotFoundException when either is absent.
        var element = JsonElement.ParseValue(ref reader);

        // Check if it is an object
        if (element.ValueKind != JsonValueKind.Object)
            throw new JsonException();

        // Get the properties
        var codeProp = element.GetProperty(nameof(Iso639.Code));
        var nameProp = element.GetProperty(nameof(Iso639.Name));

        // Get the values
        var code = codeProp.GetString();
        // A JSON null or missing string value is rejected rather than treated as empty.
        if (code == null)
            throw new JsonException();
        var name = nameProp.GetString();
        if (name == null)
            throw new JsonException();

        // Find the language
        var language = Iso639.Find(code, name);

        // An unknown Code/Name pair reads back as Iso639.Empty, so unrecognised languages do not
        // survive a round trip.
        return language ?? Iso639.Empty;
    }

    /// <summary>
    /// Writes the specified writer.
    /// </summary>
    /// <param name="writer">The writer.</param>
    /// <param name="value">The value.</param>
    /// <param name="options">An object that specifies serialization options to use.</param>
    public override void Write(Utf8JsonWriter writer, Iso639 value, JsonSerializerOptions options)
    {
        // Property names come from nameof, so renaming Code or Name changes the JSON shape and
        // breaks previously saved data.
        writer.WriteStartObject();
        writer.WriteString(nameof(Iso639.Code), value.Code);
        writer.WriteString(nameof(Iso639.Name), value.Name);
        writer.WriteEndObject();
    }
    #endregion
}
