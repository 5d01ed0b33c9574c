/*
 * Recognizes pitch tags of the form <高さN>, where N is one digit from 1 to 5, and turns each one
 * into a token that holds N as an int. FindAll runs the compiled Pattern regex and sends every
 * match through ToToken and Parse. Values lists the five levels as choices for insertion.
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
public sealed partial class PitchTag : ITag
{
    public string Summary { get; } = "ピッチ指定 <高さ1-5>";
    
    public string Description { get; } = "ナレーション音声の高さを設定するタグです。\r\n1〜5の5段階で設定を行うことができます。\r\n数値が大きいほど高い声になります。";
    
    public string Pattern { get; } = "<高さ[1-5]{1}>";
    
    public string Group { get; } = "個人向け高品質日本語音声";

    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;

    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }
    
    public int GuiPriority { get; } = 3;

    public bool GuiGrouping { get; }

    private readonly Regex _regex;
    
    public PitchTag()
    {
        _regex = new Regex(Pattern,RegexOptions.Compiled);
        // The range 1 to 5 matches the [1-5] class in Pattern, so every offered choice is also
        // text that FindAll will match.
        Values = new ReactivePropertySlim<IReadOnlyList<TagValue>>(Enumerable.Range(1, 5).Select(x => TagValue.Create(x,f => $"<高さ{f}>")).ToArray()).AddTo(_d);
    }
    
    public IToken ToToken(StringSegment arg)
    {
        var value = Parse(arg);
        return new Token(arg, this,value);
    }

    public IEnumerable<IToken> FindAll(StringSegment segment)
    {
        return segment.Matches(_regex).Select(ToToken);
    }
    
    public string GetInput(TagValue value)
    {
        return $"<高さ{value.Value}>";
    }
    
    public int Parse(StringSegment segment)
    {
        // Removes the two-character prefix and the trailing '>', so <高さ5> becomes 5. Regex matches
        // always leave one digit, while any non-numeric text given directly to ToToken makes
        // int.Parse throw FormatException.
        var src = segment.MoveStartPosition("<高さ".Length);
        var hiduke = src.MoveEndPosition(">".Length * -1);
        hiduke = hiduke.Trim();
        return int.Parse(hiduke.ToString());
    }

    public class Token : TagToken<PitchTag, int>
    {
        public Token(StringSegment stringSegment, PitchTag tag, int value) : 
            base(stringSegment, tag, value)
        {
        }
    }
}
