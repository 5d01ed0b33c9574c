/*
 * Handles the speed tag "<SVSn>": matched text becomes a token carrying the parsed integer, and
 * Values lists the 21 choices 0 to 20 offered in the GUI. The pattern accepts one or two digits,
 * so text such as "<SVS07>" or "<SVS99>" also matches.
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
public sealed partial class TagSVS : ITag, IDisposable
{
    public string Summary { get; } = "速度指定 <SVS速さ0-20>";

    public string Description { get; } = "読み上げ音声の速度を設定するタグです。\r\n0〜20の21段階で設定を行うことができます。\r\n10が標準で、数値が大きいほど速度が速くなります。";

    /// <summary>
    /// "&lt;SVS7&gt;" and "&lt;SVS07&gt;" both match and both parse to 7.
    /// </summary>
    public string Pattern { get; } = "<SVS[0-9]{1,2}>";

    public string Group { get; } = "音声共通";

    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;

    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }

    public int GuiPriority { get; } = 2;

    public bool GuiGrouping { get; }

    public TagSVS()
    {
        // Range(0, 21) yields 0 through 20, and each value formats as its tag text, for example 10
        // gives "<SVS10>".
        Values = new ReactivePropertySlim<IReadOnlyList<TagValue>>(Enumerable.Range(0, 21).Select(x => TagValue.Create(x, f => $"<SVS{f}>")).ToArray()).AddTo(_d);
    }

    public IToken ToToken(StringSegment arg)
    {
        var value = Parse(arg);
        return new Token(arg, this, value);
    }

    public int Parse(StringSegment segment)
    {
        // "<SVS12>" becomes "12>", then "12", then 12.
        var src = segment.MoveStartPosition("<SVS".Length);
        // Text that matched Pattern holds only digits here; other text can make int.Parse throw.
        return int.Parse(src.MoveEndPosition(">".Length * -1).Trim().ToString());
    }

    public class Token : TagToken<TagSVS, int>
    {
        public Token(StringSegment stringSegment, TagSVS tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
