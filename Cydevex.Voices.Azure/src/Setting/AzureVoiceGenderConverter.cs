/*
 * Converts AzureVoiceGender to and from JSON strings, writing the enum name and reading names
 * case-insensitively.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cydevex.Voices.Azure.Setting;

public class AzureVoiceGenderConverter : JsonConverter<AzureVoiceGender>
{
    public override AzureVoiceGender Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var text = reader.GetString();
        // Unrecognised text parses to None instead of throwing. A numeric string parses to that
        // underlying value, even if no member has it.
        if (Enum.TryParse(typeof(AzureVoiceGender), text, true, out var value) && value is AzureVoiceGender gender)
            return gender;

        return AzureVoiceGender.None;
    }

    public override void Write(
        Utf8JsonWriter writer, AzureVoiceGender value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());
}
