/*
 * Recognizes male-voice pitch tags of the form <男声N>, where N is a single digit from 1 to 5, and
 * turns each one into a token that carries N as an int. FindAll passes each regex match to
 * ToToken, which calls Parse. Values offers the five levels as choices ready to insert.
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
public sealed partial class MalePitchTag : ITag
{
    public string Summary { get; } = "ピッチ指定 <男声1-5>";
    
    public string Description { get; } = "男声ナレーション音声の高さを設定するタグです。\r\n1～5の5段階で設定を行うことができます。\r\n数値が大きいほど高い声になります。";
    
    public string Pattern { get; } = "<男声[1-5]{1}>";
    
    public string Group { get; } = "個人向け高品質日本語音声";

    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;

    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }

    public int GuiPriority { get; } = 1;

    public bool GuiGrouping { get; }

    private readonly Regex _regex;
    
    public MalePitchTag()
    {
        _regex = new Regex(Pattern,RegexOptions.Compiled);
        // Levels 1 through 5 match the [1-5] class in Pattern, and each level is formatted as its
        // own tag text.
        Values = new ReactivePropertySlim<IReadOnlyList<TagValue>>(Enumerable.Range(1, 5).Select(x => TagValue.Create(x,f => $"<男声{f}>")).ToArray()).AddTo(_d);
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
        return $"<男声{value.Value}>";
    }
    
    public int Parse(StringSegment segment)
    {
        // Strips the two-character prefix and the closing '>', so <男声3> yields 3. A match from
        // FindAll always holds one digit, but other text passed straight to ToToken makes
        // int.Parse throw FormatException.
        var src = segment.MoveStartPosition("<男声".Length);
        var hiduke = src.MoveEndPosition(">".Length * -1);
        hiduke = hiduke.Trim();
        return int.Parse(hiduke.ToString());
    }

    public class Token : TagToken<MalePitchTag, int>
    {
        public Token(StringSegment stringSegment, MalePitchTag tag, int value) : 
            base(stringSegment, tag, value)
        {
        }
    }
}
