/*
 * Reads a named property from a JsonObject and deserializes it into T with the given options. The
 * Try variant reports failure through its return value and logs deserialization exceptions, while
 * the other throws. Both treat a missing key and a JSON null value alike.
 */
namespace Cydevex.Extensions.Json;

using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Nodes;

using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;

using ZLogger;

[Logging("StaticLogger")]
public static partial class JsonObjectExtension
{
    /// <summary>
    /// String型の値を型変数に変更して返します。
    /// </summary>
    /// <typeparam name="T">変換する型</typeparam>
    public static bool TryGetPropertyValue<T>(this JsonObject jsonObject, string propertyName, JsonSerializerOptions serializerOptions, out T value) where T : notnull
    {
        // A key whose value is JSON null counts as absent, so Deserialize only ever sees a
        // non-null node.
        if (jsonObject.TryGetPropertyValue(propertyName, out var jsonNode) && jsonNode is not null)
        {
            try
            {
                value = jsonNode.Deserialize<T>(serializerOptions)!;
                return true;
            }
            catch (Exception ex)
            {
                // Deserialization exceptions are logged and turned into a false result instead of
                // being rethrown; when OnError() returns null, nothing is logged.
                StaticLogger.OnError()?.ZLogError(ex, ex.Message);
                value = default!;
                return false;
            }
        }

        value = default!;
        return false;
    }

    /// <summary>
    /// String型の値を型変数に変更して返します。
    /// </summary>
    /// <typeparam name="T">変換する型</typeparam>
    /// <exception cref="JsonException">指定したキーが存在しない場合、もしくは変換に失敗した場合</exception>
    public static T GetPropertyValue<T>(this JsonObject jsonObject, string propertyName, JsonSerializerOptions serializerOptions) where T : notnull
    {
        if (jsonObject.TryGetPropertyValue(propertyName, out var jsonNode) && jsonNode is not null)
        {
            return jsonNode.Deserialize<T>(serializerOptions)!;
        }

        // Covers a missing key or a JSON null value; deserialization errors above propagate
        // unchanged.
        throw new JsonException();
    }
}
