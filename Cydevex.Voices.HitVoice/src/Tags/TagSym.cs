/*
 * Defines the <Sym>…</Sym> tag, whose enclosed phonetic-symbol text is read out as written. Unlike
 * the numeric tags it offers no selectable values. ToToken strips the fixed opening and closing
 * tags with Parse and stores the remaining string in a Token.
 */
using System.Reactive.Disposables;
using Microsoft.Extensions.Primitives;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Tags;

namespace Cydevex.Voices.HitVoice.Tags;

/// <summary>
/// 発音記号指定 &lt;Sym&gt;発音記号列&lt;/Sym&gt;。囲んだ発音記号列をそのまま読み上げる。
/// </summary>
[Disposable("_d")]
public sealed partial class TagSym : ITag, IDisposable
{
    public string Summary { get; } = "発音記号指定 <Sym>発音記号列</Sym>";

    public string Description { get; } = "囲んだ発音記号列を法人向け音声で読み上げるタグです。\r\n発音記号列には半角カタカナとアクセント記号などを使用します。";

    /// <summary>
    /// The lazy ".*?" stops at the first closing tag; the symbol text itself may hold "&gt;".
    /// </summary>
    public string Pattern { get; } = "<Sym>.*?</Sym>";

    public string Group { get; } = "法人向け日本語音声";

    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;

    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }

    public int GuiPriority { get; } = 18;

    public bool GuiGrouping { get; }

    public TagSym()
    {
        // Empty, since there is no fixed set of values to offer. The property is disposed with the
        // tag.
        Values = new ReactivePropertySlim<IReadOnlyList<TagValue>>([]).AddTo(_d);
    }

    public IToken ToToken(StringSegment arg)
    {
        var value = Parse(arg);
        return new Token(arg, this, value);
    }

    public string Parse(StringSegment segment)
    {
        // "<Sym>ｺﾝﾆﾁﾊ.</Sym>" becomes "ｺﾝﾆﾁﾊ.".
        var src = segment.MoveStartPosition("<Sym>".Length);
        // Both fixed tag lengths are removed, so an empty pair "<Sym></Sym>" yields an empty
        // string.
        return src.MoveEndPosition("</Sym>".Length * -1).ToString();
    }

    /// <summary>
    /// Like TagVK's token, this one also implements IEngineChangeTagToken, which the other numeric
    /// tag tokens do not.
    /// </summary>
    public class Token : TagToken<TagSym, string>, IEngineChangeTagToken
    {
        public Token(StringSegment stringSegment, TagSym tag, string value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
