/*
 * Converts System.Index to and from a JSON object with Value and IsFromEnd members. The static
 * Parse and Write are reused by RangeJsonConverter for nested indices.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Cydevex.Extensions.Json;

namespace Cydevex.Extensions.Collections;

public class IndexJsonConverter : JsonConverter<Index>
{
    public static IndexJsonConverter Instance => LazyInstance.Value;

    private static readonly Lazy<IndexJsonConverter> LazyInstance =
        new Lazy<IndexJsonConverter>(() => new IndexJsonConverter());

    
    public override Index Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) 
    {
        // Reads the whole token into a node and honors the serializer's case-insensitive property
        // option; tokens that are not objects fall through to JsonThrowHelper.ThrowJson.
        if (JsonNode.Parse(ref reader,
                           new JsonNodeOptions { PropertyNameCaseInsensitive = options.PropertyNameCaseInsensitive })
            is JsonObject jsonObject) return Parse(jsonObject);

        JsonThrowHelper.ThrowJson();
        return default;
    }

    public static Index Parse(JsonObject jsonObject)
    {
        // Both members are required. A missing one goes to ThrowJson, and GetValue throws when a
        // member holds the wrong JSON type.
        if (jsonObject.TryGetPropertyValue(nameof(Index.Value), out var v)
            && v is JsonValue value
            && value.GetValue<int>() is var index
            && jsonObject.TryGetPropertyValue(nameof(Index.IsFromEnd), out var f)
            && f is JsonValue fromEnd
            && fromEnd.GetValue<bool>() is var flag)
        {
            return new Index(index, flag);
        }

        JsonThrowHelper.ThrowJson();
        return default;
    }

    public override void Write(Utf8JsonWriter writer, Index value, JsonSerializerOptions options)
    {
        Write(writer, value);
    }
    
    
    public static void Write(Utf8JsonWriter writer, Index value)
    {
        writer.WriteStartObject();
        // Names come from nameof and ignore any naming policy, so ^2 is written as
        // {"Value":2,"IsFromEnd":true}.
        writer.WriteNumber(nameof(Index.Value), value.Value);
        writer.WriteBoolean(nameof(Index.IsFromEnd), value.IsFromEnd);
        writer.WriteEndObject();
    }
}
