/*
 * Serializes texts into a UTF-8 JSON array of {"Text": value} objects for the request body; an
 * empty sequence gives "[]".
 */
using System.Buffers;
using System.Text.Json;

namespace Cydevex.Translators.Azure.Translation;

public static class TranslateSource
{
    public static byte[] ToJson(IEnumerable<string> texts)
    {
        var arrayWriter = new ArrayBufferWriter<byte>();
        using var writer = new Utf8JsonWriter(arrayWriter);
        writer.WriteStartArray();
        foreach (var text in texts)
        {
            writer.WriteStartObject();
            writer.WriteString("Text", text);
            writer.WriteEndObject();
        }
        writer.WriteEndArray();
        // Flush commits the buffered bytes to arrayWriter, and without it WrittenMemory could be
        // incomplete.
        writer.Flush();
        return arrayWriter.WrittenMemory.ToArray();
    }
}
