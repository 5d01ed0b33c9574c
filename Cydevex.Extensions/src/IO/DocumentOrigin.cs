using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cydevex.Extensions.IO;

/// <summary>
/// Where a document comes from: a file, and for a document inside a container (zip, EPUB, DAISY)
/// the path of the document within that file.
/// </summary>
[JsonConverter(typeof(DocumentOriginJsonConverter))]
public sealed record DocumentOrigin(string FilePath, string? InnerPath = null)
{
    [JsonIgnore]
    public string FileName => Path.GetFileName(FilePath);

    [JsonIgnore]
    public string FileNameWithoutExtension => Path.GetFileNameWithoutExtension(FilePath);
}

/// <summary>
/// Writes {"FilePath":…,"InnerPath":…}. As a dictionary key it is written as the file path,
/// followed by '|' and the inner path when there is one ('|' cannot appear in a Windows path).
/// </summary>
public sealed class DocumentOriginJsonConverter : JsonConverter<DocumentOrigin>
{
    private const char KeySeparator = '|';

    public override DocumentOrigin? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Null) return null;
        if (reader.TokenType != JsonTokenType.StartObject) throw new JsonException();

        string? filePath = null;
        string? innerPath = null;
        while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
        {
            var name = reader.GetString();
            reader.Read();
            if (string.Equals(name, nameof(DocumentOrigin.FilePath), StringComparison.OrdinalIgnoreCase))
                filePath = reader.GetString();
            else if (string.Equals(name, nameof(DocumentOrigin.InnerPath), StringComparison.OrdinalIgnoreCase))
                innerPath = reader.GetString();
            else
                reader.Skip();
        }

        if (filePath is null) throw new JsonException();
        return new DocumentOrigin(filePath, innerPath);
    }

    public override void Write(Utf8JsonWriter writer, DocumentOrigin value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        writer.WriteString(nameof(DocumentOrigin.FilePath), value.FilePath);
        if (value.InnerPath is null)
            writer.WriteNull(nameof(DocumentOrigin.InnerPath));
        else
            writer.WriteString(nameof(DocumentOrigin.InnerPath), value.InnerPath);
        writer.WriteEndObject();
    }

    public override DocumentOrigin ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var key = reader.GetString() ?? throw new JsonException();
        var separator = key.IndexOf(KeySeparator);
        return separator < 0
            ? new DocumentOrigin(key)
            : new DocumentOrigin(key[..separator], key[(separator + 1)..]);
    }

    public override void WriteAsPropertyName(Utf8JsonWriter writer, DocumentOrigin value, JsonSerializerOptions options)
    {
        writer.WritePropertyName(value.InnerPath is null
            ? value.FilePath
            : value.FilePath + KeySeparator + value.InnerPath);
    }
}
