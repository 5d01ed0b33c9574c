/*
 * A splitter whose unit is a list of literal strings, any of which marks a cut, with the JSON
 * converter that saves and restores it. The constructor reorders the list longest first, and
 * GetCutter hands that order to a StringListTextFinder using ordinal comparison. The cut and merge
 * flags come from SplitterBase. The converter writes Type, Name, the list and the flags. Reading
 * rebuilds the object through the constructor, so the ordering is applied again, and restored
 * entries are always user-defined.
 */
using Cydevex.Extensions.Json;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.TextFinders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Cydevex.JukeDoX4.Recording.Options.Splitting;

[JsonConverter(typeof(TextListSplitterJsonConverter))]
public sealed class TextListSplitter : SplitterBase, IRecordingSplitter
{
    public SplitterType SplitterType { get; } = SplitterType.TextList;


    /// <summary> コンストラクタ </summary>
    public TextListSplitter(string name, IReadOnlyList<string> value, bool cutStart, bool cutEnd, bool merge, bool userDefined = true)
    {
        Name = name;
        // OrderByDescending is stable, so entries of equal length keep their input order: ["\r",
        // "\r\n", "\n"] becomes ["\r\n", "\r", "\n"].
        Value = value.OrderByDescending(x => x.Length).ToReadOnlyList();
        CutAtStart = cutStart;
        CutAtEnd = cutEnd;
        Merge = merge;
        UserDefined = userDefined;
    }


    /// <summary> 分割単位 </summary>
    public IReadOnlyList<string> Value { get; }

    /// <summary> 内部用の名前 </summary>
    public string Name { get; }

    /// <summary> ユーザーに提示するための値 </summary>
    public string DisplayValue
    {
        // Each entry goes through DisplaySpace, and the results are joined with ", " in the sorted
        // order, not the order given to the constructor.
        get => Value.Select(x => x.DisplaySpace()).JoinString(", ") ?? "";
    }

    /// <summary> ユーザーに提示するためのオプション </summary>
    public string DisplayOption
    {
        get => Options().JoinString(", ");
    }

    /// <summary> ユーザーが手動で追加した値か </summary>
    public bool UserDefined { get; }


    /// <summary> 読み上げテキストの分割オブジェクトを取得 </summary>
    public ITextFinder GetCutter() => new StringListTextFinder(Value, StringComparison.Ordinal);


    /// <summary> 文字列化 </summary>
    public override string ToString() => $"{Name} {DisplayValue} {DisplayOption}";


    /// <summary> オプション列挙 </summary>
    public IEnumerable<string> Options()
    {
        // The order of the labels is fixed and does not depend on which flags are set.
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

public sealed class TextListSplitterJsonConverter : JsonConverter<TextListSplitter>
{
    public override TextListSplitter Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Any JSON value that is not an object, null included, produces a null splitter.
        if (JsonNode.Parse(ref reader) is JsonObject node)
        {
            return ToTextListSplitter(node, options);
        }

        return null!;
    }

    public override void Write(Utf8JsonWriter writer, TextListSplitter value, JsonSerializerOptions options)
    {
        ToJsonObject(value, options).WriteTo(writer, options);
    }


    public static TextListSplitter ToTextListSplitter(JsonObject json, JsonSerializerOptions options)
    {
        // Value must deserialize as a non-null list with at least one entry, and a missing flag or
        // an empty Name also gives null. The entries themselves are not checked.
        if (json.TryGetPropertyValue<string>("Name", options, out var name) && name.IsNotNullOrEmpty()
         && json.TryGetPropertyValue<IReadOnlyList<string>>("Value", options, out var value) && value is not null && value.Count > 0
         && json.TryGetPropertyValue<bool>("CutAtStart", options, out var cutStart)
         && json.TryGetPropertyValue<bool>("CutAtEnd", options, out var cutEnd)
         && json.TryGetPropertyValue<bool>("Merge", options, out var merge))
        {
            // The constructor sorts the list again, so the order in the saved file does not
            // matter.
            return new TextListSplitter(name, value, cutStart, cutEnd, merge, true);
        }

        return null!;
    }

    public static JsonObject ToJsonObject(TextListSplitter textSplitter, JsonSerializerOptions options)
    {
        return new JsonObject()
        {
            ["Type"] = JsonSerializer.SerializeToNode<SplitterType>(textSplitter.SplitterType, options),
            ["Name"] = JsonSerializer.SerializeToNode<string>(textSplitter.Name, options),
            ["Value"] = JsonSerializer.SerializeToNode<IReadOnlyList<string>>(textSplitter.Value, options),
            ["CutAtStart"] = JsonSerializer.SerializeToNode<bool>(textSplitter.CutAtStart, options),
            ["CutAtEnd"] = JsonSerializer.SerializeToNode<bool>(textSplitter.CutAtEnd, options),
            ["Merge"] = JsonSerializer.SerializeToNode<bool>(textSplitter.Merge, options),
        };
    }
}
