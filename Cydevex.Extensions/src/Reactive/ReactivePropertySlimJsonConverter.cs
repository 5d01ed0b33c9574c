/*
 * Converts a ReactivePropertySlim to and from JSON as the plain value it holds, with no wrapper
 * object.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Reactive.Bindings;

namespace Cydevex.Extensions.Reactive;

public sealed class ReactivePropertySlimJsonConverter<T> : JsonConverter<ReactivePropertySlim<T>>
{
    public override ReactivePropertySlim<T>? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var targetValue = JsonSerializer.Deserialize<T>(ref reader, options);
        // When deserialization gives null, the property itself is null rather than a property
        // holding null.
        return targetValue is null ? null : new ReactivePropertySlim<T>(targetValue);
    }

    public override void Write(Utf8JsonWriter writer, ReactivePropertySlim<T> value, JsonSerializerOptions options)
    {
        JsonSerializer.Serialize(writer, value.Value, options);
    }
}
