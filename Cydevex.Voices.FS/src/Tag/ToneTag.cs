/*
 * Defines the <音質0>/<音質1> tag, which turns high-frequency emphasis off or on. FindAll finds each
 * single-digit match, and each match becomes a Token that carries the parsed number. Values lists
 * the two choices for the GUI, and GetInput turns a chosen value back into tag text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Primitives;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Voices.FS.Tag;

[Disposable]
public sealed partial class ToneTag:ITag
{
    private readonly Regex _regex;

    public ToneTag()
    {
        _regex = new(Pattern, RegexOptions.Compiled);

        // Each entry holds a label, the value string and the tag text. The property is added to
        // _d, so it is disposed together with the tag.
        Values = new ReactivePropertySlim<IReadOnlyList<TagValue>>([
            new ("しない", "0", "<音質0>"),
            new ("する", "1", "<音質1>"),
        ], mode: ReactivePropertyMode.Default).AddTo(_d);
    }
    public IToken ToToken(StringSegment arg)
    {
        int pitchValue = Parse(arg);

        return new Token(arg, this, pitchValue);
    }

    public IEnumerable<IToken> FindAll(StringSegment segment) => segment.Matches(_regex).Select(ToToken);

    public string GetInput(TagValue value) => $"<音質{value.Value}>";

    /// <summary>
    /// Strips the three-character prefix and the closing bracket, then trims, so "&lt;音質1&gt;"
    /// gives "1" and then 1. Text that is not in this shape makes int.Parse throw.
    /// </summary>
    public int Parse(StringSegment segment)
    {
        StringSegment value = segment.MoveStartPosition("<音質".Length);
        StringSegment x = value.MoveEndPosition(">".Length * -1);
        x = x.Trim();

        return int.Parse(x.ToString());
    }

    public class Token(StringSegment stringSegment, ToneTag tag, int value) : TagToken<ToneTag, int>(stringSegment, tag, value)
    {

    }

    public string Summary { get; } = "高域強調指定 <音質0-1>";
    public string Description { get; } = """
                                         ナレーション音声の高域強調を設定するタグです。
                                         0〜1の2段階で設定を行うことができます。
                                         1の場合、高域強調を行い、0の場合は行いません。
                                         """;
    /// <summary>
    /// [0-1]{1} allows exactly one digit, so "&lt;音質2&gt;" and "&lt;音質10&gt;" are not found by
    /// FindAll.
    /// </summary>
    public string Pattern { get; } = "<音質[0-1]{1}>";
    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }
    public string Group { get; } = "個人向け高品質日本語音声";
    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;
    public int GuiPriority { get; } = 6;
    public bool GuiGrouping { get; }
}
