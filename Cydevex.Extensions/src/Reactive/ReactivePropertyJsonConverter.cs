/*
 * Serializes a ReactivePropertySlim as its bare value and rebuilds one from that value.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Reactive.Bindings;

namespace Cydevex.Extensions.Reactive;

public sealed class ReactivePropertyJsonConverter<T> : JsonConverter<ReactivePropertySlim<T>>
{
    public override ReactivePropertySlim<T>? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var elm = JsonSerializer.Deserialize<T>(ref reader, options);
        // A null result, such as from a JSON null, yields a null property instead of one holding
        // null.
        return elm is null ? null : new ReactivePropertySlim<T>(elm);
    }

    public override void Write(Utf8JsonWriter writer, ReactivePropertySlim<T> value, JsonSerializerOptions options)
    {
        JsonSerializer.Serialize(writer, value.Value, options);
    }
}
