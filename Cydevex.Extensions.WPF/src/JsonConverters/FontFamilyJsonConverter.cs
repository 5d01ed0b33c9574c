/*
 * Writes a FontFamily as a JSON string holding its Source, and reads such a string back into a new
 * FontFamily.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Media;

namespace Cydevex.Extensions.WPF.JsonConverters;

/// <summary>
/// FontFamily を名前の文字列として読み書きするコンバータ
/// </summary>
public sealed class FontFamilyJsonConverter : JsonConverter<FontFamily>
{
    public override FontFamily? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // When GetString returns null, the result is null instead of a FontFamily.
        return reader.GetString() is { } source ? new FontFamily(source) : null;
    }

    public override void Write(Utf8JsonWriter writer, FontFamily value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.Source);
    }
}
