/*
 * Defines the <音量N> tag, which sets narration volume from 0 to 9. FindAll turns each single-digit
 * match into a Token that carries the parsed level. Values offers all ten levels for the GUI, and
 * GetInput rebuilds the tag text from a chosen value.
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
public sealed partial class VolumeTag:ITag
{
    private readonly Regex _regex;

    public VolumeTag()
    {
        _regex = new(Pattern, RegexOptions.Compiled);

        // Range(0,10) yields the ten values 0 through 9, each formatted as <音量N>. The property is
        // disposed with the tag through _d.
        Values = new ReactivePropertySlim<IReadOnlyList<TagValue>>(
            Enumerable.Range(0,10)
                      .Select(x => TagValue.Create(x, f => $"<音量{f}>"))
                      .ToArray()).AddTo(_d);
    }
    public IToken ToToken(StringSegment arg)
    {
        int pitchValue = Parse(arg);

        return new Token(arg, this, pitchValue);
    }

    public IEnumerable<IToken> FindAll(StringSegment segment) => segment.Matches(_regex).Select(ToToken);

    public string GetInput(TagValue value) => $"<音量{value.Value}>";

    /// <summary>
    /// Cuts off the prefix and the trailing &gt;, trims spaces and parses, so "&lt;音量7&gt;" becomes
    /// 7. FindAll passes only regex matches here; other text may make int.Parse throw.
    /// </summary>
    public int Parse(StringSegment segment)
    {
        StringSegment value = segment.MoveStartPosition("<音量".Length);
        StringSegment x = value.MoveEndPosition(">".Length * -1);
        x = x.Trim();

        return int.Parse(x.ToString());
    }

    public class Token(StringSegment stringSegment, VolumeTag tag, int value) : TagToken<VolumeTag, int>(stringSegment, tag, value);
    
    public string Summary { get; } = "音量指定 <音量0-9>";
    public string Description { get; } = """
                                         ナレーション音声の音量を設定するタグです。
                                         0〜9の10段階で設定を行うことができます。
                                         数値が大きいほど音量が大きくなります。
                                         """;
    /// <summary>
    /// Only one digit is allowed, so "&lt;音量10&gt;" is never matched.
    /// </summary>
    public string Pattern { get; } = "<音量[0-9]{1}>";
    public string Group { get; } = "個人向け高品質日本語音声";
    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }
    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;
    public int GuiPriority { get; } = 5;
    public bool GuiGrouping { get; }
}
