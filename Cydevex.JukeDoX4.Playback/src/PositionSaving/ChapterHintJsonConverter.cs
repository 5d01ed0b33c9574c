/*
 * Converts ChapterHint to and from JSON in two forms: as an object with Type, File, Name and Index
 * properties, and as a dictionary key packed into one '|'-separated string. Read and Write use the
 * same property names. ReadAsPropertyName undoes WriteAsPropertyName by splitting on '|' and
 * reading fields by position, so escaping '|' in the text fields keeps a name or path holding '|'
 * from shifting those positions.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Json;
using Cydevex.Extensions.Linq;

namespace Cydevex.JukeDoX4.Playback.PositionSaving;

public sealed class ChapterHintJsonConverter
    : JsonConverter<ChapterHint> {
    #region Json Converter
    public override ChapterHint? Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options) {
        // The whole value is parsed into a node first, so properties may come in any order;
        // anything other than an object, such as an array or a bare string, ends in a
        // JsonException.
        if (JsonNode.Parse(ref reader) is JsonObject jsonObject) {
            var type = jsonObject.GetPropertyValue<ChapterType>(nameof(ChapterHint.Type), options);
            var docOrigin = jsonObject.GetPropertyValue<DocumentOrigin>(nameof(ChapterHint.File), options);
            var name = jsonObject.GetPropertyValue<string>(nameof(ChapterHint.Name), options);
            var index = jsonObject.GetPropertyValue<int>(nameof(ChapterHint.Index), options);

            // Only the two reference-typed fields are checked; Type and Index are used as
            // returned.
            if (docOrigin is null) throw new JsonException();
            if (name is null) throw new JsonException();

            return new(type, docOrigin, name, index);
        }

        throw new JsonException();
    }

    public override void Write(
        Utf8JsonWriter writer,
        ChapterHint value,
        JsonSerializerOptions options) {
        // Each field goes through JsonSerializer with the caller's options, so converters
        // registered there also shape the nested values.
        writer.WriteStartObject();

        writer.WritePropertyName(nameof(ChapterHint.Type));
        JsonSerializer.Serialize(writer, value.Type, options);

        writer.WritePropertyName(nameof(ChapterHint.File));
        JsonSerializer.Serialize(writer, value.File, options);

        writer.WritePropertyName(nameof(ChapterHint.Name));
        JsonSerializer.Serialize(writer, value.Name, options);

        writer.WritePropertyName(nameof(ChapterHint.Index));
        JsonSerializer.Serialize(writer, value.Index, options);

        writer.WriteEndObject();
    }

    /// <summary>
    /// Key form is Type|1|Index|Name|FilePath[|InnerPath], e.g. a type, then "1", "3", the name and
    /// the path, with InnerPath added only for nested documents. The "1" marks that '%' and '|' in
    /// Name, FilePath and InnerPath are written as %25 and %7C; keys saved earlier carry "0" there
    /// and are read as they stand.
    /// </summary>
    public override ChapterHint ReadAsPropertyName(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options) {
        if (reader.TokenType != JsonTokenType.PropertyName) {
            throw new JsonException();
        }

        var rawValueString = reader.GetString();
        if (rawValueString is null) {
            throw new JsonException();
        }

        if (!rawValueString.Contains('|')) {
            throw new JsonException();
        }

        var splits = rawValueString.Split('|');
        // Fewer than five parts means a required field is missing; a sixth part, if present, is
        // InnerPath, and any further parts are ignored.
        if (splits.Length < 5) {
            throw new JsonException();
        }

        // Type parsing ignores case; splits[1] tells whether the text fields are escaped.
        var type = Enum.TryParse<ChapterType>(splits[0], true, out var t)
            ? t : (ChapterType?)null;
        if (type is null) {
            throw new JsonException();
        }

        var index = int.Parse(splits[2]);
        // Only the flag "1" turns on unescaping; with any other flag, such as "0", the parts are
        // used verbatim.
        string? Unescape(string? s) => s is not null && splits[1] == "1" ? Uri.UnescapeDataString(s) : s;
        var name = Unescape(splits[3])!;
        var filePath = Unescape(splits[4])!;
        // ElementAtOrDefault yields null when there are only five parts, which leaves InnerPath
        // null for a top-level document.
        var innerPath = Unescape(splits.ElementAtOrDefault(5));

        var fileInfo = new DocumentOrigin(filePath, innerPath);

        return new(type.Value, fileInfo, name, index);
    }

    public override void WriteAsPropertyName(
        Utf8JsonWriter writer,
        ChapterHint value,
        JsonSerializerOptions options) {
        // '%' is replaced before '|', so a literal "%7C" in a name becomes "%257C" and unescapes
        // back to "%7C" rather than to '|'.
        static string Escape(string s) => s.Replace("%", "%25").Replace("|", "%7C");
        IEnumerable<string> EnumerateValue() {
            yield return value.Type.ToString();
            // Marks the escaped text fields below and keeps Index at position 2 where
            // ReadAsPropertyName looks for it.
            yield return "1";
            yield return value.Index.ToString();
            yield return Escape(value.Name);
            yield return Escape(value.File.FilePath);
            // A null InnerPath is left out entirely, giving a five-part key that the reader maps
            // back to a null InnerPath.
            if (value.File.InnerPath is not null) {
                yield return Escape(value.File.InnerPath);
            }
        }

        var stringValue = EnumerateValue().JoinString("|");
        writer.WritePropertyName(stringValue);
    }
    #endregion
}
