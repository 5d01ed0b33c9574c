/*
 * Recognizes speed tags of the form <速さN>, where N is one digit from 0 to 9, and turns each one
 * into a token that holds N as an int. FindAll applies the compiled Pattern regex and routes every
 * match through ToToken and Parse. Values exposes the ten speeds as choices ready to insert.
 */
using System.Reactive.Disposables;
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

[Disposable("_d")]
public sealed partial class SpeedTag : ITag
{
    public string Summary { get; } = "速度指定 <速さ0-9>";
    
    public string Description { get; } = "ナレーション音声の速度を設定するタグです。\r\n0〜9の10段階で設定を行うことができます。\r\n数値が大きいほど速度が速くなります。";
    
    public string Pattern { get; } = "<速さ[0-9]{1}>";
    
    public string Group { get; } = "個人向け高品質日本語音声";

    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;

    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }

    public int GuiPriority { get; } = 4;

    public bool GuiGrouping { get; }

    private readonly Regex _regex;
    
    public SpeedTag()
    {
        _regex = new Regex(Pattern,RegexOptions.Compiled);
        // Range(0, 10) yields 0 through 9, matching the [0-9] class in Pattern, and each value is
        // formatted as its tag text.
        Values = new ReactivePropertySlim<IReadOnlyList<TagValue>>(Enumerable.Range(0, 10).Select(x => TagValue.Create(x,f => $"<速さ{f}>")).ToArray()).AddTo(_d);
    }
    
    public IToken ToToken(StringSegment arg)
    {
        var value = Parse(arg);
        return new Token(arg, this, value);
    }

    public IEnumerable<IToken> FindAll(StringSegment segment)
    {
        return segment.Matches(_regex).Select(ToToken);
    }
    
    public string GetInput(TagValue value)
    {
        return $"<速さ{value.Value}>";
    }
    
    public int Parse(StringSegment segment)
    {
        // Removes the two-character prefix and the final '>', so <速さ0> becomes 0. A regex match
        // always leaves one digit, but other text handed directly to ToToken makes int.Parse throw
        // FormatException.
        var src = segment.MoveStartPosition("<速さ".Length);
        var hiduke = src.MoveEndPosition(">".Length * -1);
        hiduke = hiduke.Trim();
        return int.Parse(hiduke.ToString());
    }

    public class Token : TagToken<SpeedTag, int>
    {
        public Token(StringSegment stringSegment, SpeedTag tag, int value) : 
            base(stringSegment, tag, value)
        {
        }
    }
}
