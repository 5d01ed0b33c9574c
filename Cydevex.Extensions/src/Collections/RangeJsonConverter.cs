/*
 * Converts System.Range to and from a JSON object whose Start and End members each hold an Index
 * object in the IndexJsonConverter format.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Cydevex.Extensions.Json;

namespace Cydevex.Extensions.Collections;

public class RangeJsonConverter : JsonConverter<Range>
{
    public static RangeJsonConverter Instance => LazyInstance.Value;

    private static readonly Lazy<RangeJsonConverter> LazyInstance =
        new Lazy<RangeJsonConverter>(() => new RangeJsonConverter());

    public override Range Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Start and End must be present and must be JSON objects; anything else reaches ThrowJson
        // below.
        if (JsonNode.Parse(ref reader,
                           new JsonNodeOptions { PropertyNameCaseInsensitive = options.PropertyNameCaseInsensitive })
            is JsonObject jsonObject
            && jsonObject.TryGetPropertyValue(nameof(Range.Start), out var start) 
            && start is JsonObject startObject 
            && IndexJsonConverter.Parse(startObject) is var s
            && jsonObject.TryGetPropertyValue(nameof(Range.End), out var end) 
            && end is JsonObject endObject 
            && IndexJsonConverter.Parse(endObject) is var e)
        {
            // s..e builds the Range from the two parsed indices exactly as given.
            return s..e;
        }
        
        JsonThrowHelper.ThrowJson();
        return default;
    }
    
    public override void Write(Utf8JsonWriter writer, Range value, JsonSerializerOptions options)
    {
        // For 1..^1 this writes
        // {"Start":{"Value":1,"IsFromEnd":false},"End":{"Value":1,"IsFromEnd":true}}, with
        // property names fixed by nameof.
        writer.WriteStartObject();
        writer.WritePropertyName(nameof(Range.Start));
        IndexJsonConverter.Write(writer, value.Start);
        
        writer.WritePropertyName(nameof(Range.End));
        IndexJsonConverter.Write(writer, value.End);
        writer.WriteEndObject();
    }
}
