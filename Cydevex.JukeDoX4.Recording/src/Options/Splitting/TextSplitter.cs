/*
 * A splitter whose unit is a single literal string, matched by a StringTextFinder using ordinal
 * comparison, with its JSON converter. It follows the same flag and display pattern as the other
 * splitter kinds. Unlike them, SplitterType is never assigned, so it keeps the default value of
 * the SplitterType enum, and that value is what gets saved under Type. Reading needs Name, a
 * non-empty Value and the three flags, and marks the result as user-defined.
 */
using Cydevex.Extensions.Json;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.TextFinders;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Cydevex.JukeDoX4.Recording.Options.Splitting;

[JsonConverter(typeof(TextSplitterJsonConverter))]
public sealed class TextSplitter : SplitterBase, IRecordingSplitter
{
    /// <summary> コンストラクタ </summary>
    public TextSplitter(string name, string value, bool cutStart, bool cutEnd, bool merge, bool userDefined = true)
    {
        Name = name;
        Value = value;
        CutAtStart = cutStart;
        CutAtEnd = cutEnd;
        Merge = merge;
        // userDefined defaults to true, so an entry counts as built-in only when a caller passes
        // false.
        UserDefined = userDefined;
    }


    /// <summary> 分割単位 </summary>
    public string Value { get; }

    /// <summary>
    /// There is no initializer and no setter, so this always holds default(SplitterType).
    /// </summary>
    public SplitterType SplitterType { get; }

    /// <summary> 内部用の名前 </summary>
    public string Name { get; }

    /// <summary> ユーザーに提示するための値 </summary>
    public string DisplayValue
    {
        // Adds one trailing space after the DisplaySpace output, so ToString shows two spaces
        // between the value and the options.
        get => Value.DisplaySpace() + " ";
    }

    /// <summary> ユーザーに提示するためのオプション </summary>
    public string DisplayOption
    {
        get => Options().JoinString(", ");
    }

    /// <summary> ユーザーが手動で追加した値か </summary>
    public bool UserDefined { get; }


    /// <summary> 読み上げテキストの分割オブジェクトを取得 </summary>
    public ITextFinder GetCutter() => new StringTextFinder(Value, StringComparison.Ordinal);


    /// <summary> 文字列化 </summary>
    public override string ToString() => $"{Name} {DisplayValue} {DisplayOption}";


    /// <summary> オプション列挙 </summary>
    public IEnumerable<string> Options()
    {
        // The labels are yielded in the order start, end, merge.
        if (CutAtStart)
        {
            yield return "先頭で分割";
        }
        if (CutAtEnd)
        {
            yield return "末尾で分割";
        }
        if (Merge)
        {
            yield return "連続していれば結合";
        }
    }
}


public sealed class TextSplitterJsonConverter : JsonConverter<TextSplitter>
{
    public override TextSplitter Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Any JSON value that is not an object, including JSON null, yields null.
        if (JsonNode.Parse(ref reader) is JsonObject node)
        {
            return ToTextSplitter(node, options);
        }

        return null!;
    }

    public override void Write(Utf8JsonWriter writer, TextSplitter value, JsonSerializerOptions options)
    {
        ToJsonObject(value, options).WriteTo(writer, options);
    }


    public static TextSplitter ToTextSplitter(JsonObject json, JsonSerializerOptions options)
    {
        // All five properties are required, and Name and Value must be non-empty; any failed check
        // returns null instead of throwing.
        if (json.TryGetPropertyValue<string>("Name", options, out var name) && name.IsNotNullOrEmpty()
         && json.TryGetPropertyValue<string>("Value", options, out var value) && value.IsNotNullOrEmpty()
         && json.TryGetPropertyValue<bool>("CutAtStart", options, out var cutStart)
         && json.TryGetPropertyValue<bool>("CutAtEnd", options, out var cutEnd)
         && json.TryGetPropertyValue<bool>("Merge", options, out var merge))
        {
            // Every restored splitter is marked user-defined.
            return new TextSplitter(name, value, cutStart, cutEnd, merge, true);
        }

        return null!;
    }

    public static JsonObject ToJsonObject(TextSplitter textSplitter, JsonSerializerOptions options)
    {
        return new JsonObject()
        {
            ["Type"] = JsonSerializer.SerializeToNode<SplitterType>(textSplitter.SplitterType, options),
            ["Name"] = JsonSerializer.SerializeToNode<string>(textSplitter.Name, options),
            ["Value"] = JsonSerializer.SerializeToNode<string>(textSplitter.Value, options),
            ["CutAtStart"] = JsonSerializer.SerializeToNode<bool>(textSplitter.CutAtStart, options),
            ["CutAtEnd"] = JsonSerializer.SerializeToNode<bool>(textSplitter.CutAtEnd, options),
            ["Merge"] = JsonSerializer.SerializeToNode<bool>(textSplitter.Merge, options),
        };
    }
}
