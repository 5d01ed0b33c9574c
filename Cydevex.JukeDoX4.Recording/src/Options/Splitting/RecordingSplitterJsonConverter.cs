/*
 * Converts splitters to and from JSON. On read, the concrete kind is chosen by a Type property; on
 * write, it is chosen by the runtime class. In both directions the matching per-kind converter
 * does the actual work through a JSON object, and any kind outside the three handled cases throws
 * ArgumentOutOfRangeException.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Cydevex.Extensions.Json;

namespace Cydevex.JukeDoX4.Recording.Options.Splitting;

public sealed class RecordingSplitterJsonConverter : JsonConverter<IRecordingSplitter>
{
    public override IRecordingSplitter? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // The whole value is parsed into a node first, so that Type can be checked before the
        // per-kind converter reads the remaining properties.
        if (JsonNode.Parse(ref reader) is JsonObject jsonObject && jsonObject.TryGetPropertyValue("Type", options, out SplitterType type))
        {
            return type switch
            {
                SplitterType.Text => TextSplitterJsonConverter.ToTextSplitter(jsonObject, options),
                SplitterType.TextList => TextListSplitterJsonConverter.ToTextListSplitter(jsonObject, options),
                SplitterType.Regex => RegexSplitterJsonConverter.ToRegexSplitter(jsonObject, options),
                _ => throw new ArgumentOutOfRangeException(),
            };
        }
        else
        {
            // Input that is not a JSON object, or whose Type cannot be read, becomes null instead
            // of throwing.
            return null;
        }
    }

    public override void Write(Utf8JsonWriter writer, IRecordingSplitter value, JsonSerializerOptions options)
    {
        switch (value)
        {
            case TextSplitter textSplitter:
                TextSplitterJsonConverter.ToJsonObject(textSplitter, options).WriteTo(writer, options);
                break;
            case TextListSplitter textListSplitter:
                TextListSplitterJsonConverter.ToJsonObject(textListSplitter, options).WriteTo(writer, options);
                break;
            case RegexSplitter regexSplitter:
                RegexSplitterJsonConverter.ToJsonObject(regexSplitter, options).WriteTo(writer, options);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(value));
        }
    }
}
