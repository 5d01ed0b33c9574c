/*
 * Handles the volume tag "<SVVn>": matched text becomes a token carrying the parsed integer, and
 * Values offers volumes in steps of ten. The pattern takes up to three digits, so "<SVV100>"
 * matches, and so does any other value up to 999.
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

namespace Cydevex.Voices.Tags;

[Disposable("_d")]
public sealed partial class TagSVV : ITag, IDisposable
{
    public string Summary { get; } = "音量指定 <SVV音量0-100>";

    public string Description { get; } = "読み上げ音声の音量を設定するタグです。\r\n0〜100の範囲で設定を行うことができます。\r\n数値が大きいほど音量が大きくなります。";

    /// <summary>
    /// Three digits are needed for "&lt;SVV100&gt;"; "&lt;SVV5&gt;" and "&lt;SVV050&gt;" also
    /// match.
    /// </summary>
    public string Pattern { get; } = "<SVV[0-9]{1,3}>";

    public string Group { get; } = "音声共通";

    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;

    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }

    public int GuiPriority { get; } = 3;

    public bool GuiGrouping { get; }

    public TagSVV()
    {
        // Range(0, 11) times 10 gives the 11 values 0, 10, …, 100, such as "<SVV50>"; values
        // between steps can still be typed and parsed.
        Values = new ReactivePropertySlim<IReadOnlyList<TagValue>>(Enumerable.Range(0, 11).Select(x => x * 10).Select(x => TagValue.Create(x, f => $"<SVV{f}>")).ToArray()).AddTo(_d);
    }

    public IToken ToToken(StringSegment arg)
    {
        var value = Parse(arg);
        return new Token(arg, this, value);
    }

    public int Parse(StringSegment segment)
    {
        // "<SVV80>" becomes "80>", then "80", then 80.
        var src = segment.MoveStartPosition("<SVV".Length);
        // Text that matched Pattern holds only digits here; other text can make int.Parse throw.
        return int.Parse(src.MoveEndPosition(">".Length * -1).Trim().ToString());
    }

    public class Token : TagToken<TagSVV, int>
    {
        public Token(StringSegment stringSegment, TagSVV tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
