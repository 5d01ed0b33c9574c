/*
 * Tag with three markers: Pattern finds each marker in the text, ToToken wraps the matched text in
 * a Token, and Parse gives that token its mode. Values offers one entry per mode for the GUI,
 * built from GetInput, and is added to _d, so disposing the tag disposes it.
 */
using System.Reactive.Disposables;
using Microsoft.Extensions.Primitives;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Documents.Pptx;

/// <summary>
/// 字幕タグ。&lt;字幕&gt;表示する字幕&lt;字幕読み&gt;読み上げる文&lt;/字幕&gt; の形で、字幕の代わりに読み上げる文を指定します。
/// </summary>
[Disposable("_d")]
public sealed partial class SCaptionTag : ITag
{
    private const string StartInput = "<字幕>";
    private const string SwitchInput = "<字幕読み>";
    private const string EndInput = "</字幕>";

    public string Summary { get; } = "字幕 <字幕>表示<字幕読み>読み上げ</字幕>";

    public string Description { get; } = "字幕と読み上げる文を分けるタグです。\r\n<字幕>と<字幕読み>の間の字幕は読み上げず、<字幕読み>と</字幕>の間の文を読み上げます。";

    /// <summary>
    /// The alternation matches exactly the three constants above; keep it in step with them,
    /// because Parse turns anything else into End.
    /// </summary>
    public string Pattern { get; } = "<字幕>|<字幕読み>|</字幕>";

    public string Group { get; } = "字幕";

    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;

    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }

    /// <summary>
    /// Never assigned, so always 0; GuiGrouping likewise stays false.
    /// </summary>
    public int GuiPriority { get; }

    public bool GuiGrouping { get; }

    public SCaptionTag()
    {
        // Enum.GetValues yields Start, Switch, End in value order, so Values lists "<字幕>",
        // "<字幕読み>", "</字幕>" in that order.
        Values = new ReactivePropertySlim<IReadOnlyList<TagValue>>(Enum.GetValues<SCaptionTagMode>().Select(x => TagValue.Create(x, GetInput)).ToArray()).AddTo(_d);
    }

    public IToken ToToken(StringSegment arg)
    {
        return new Token(arg, this, Parse(arg));
    }

    /// <summary>
    /// Any mode other than Start or Switch, including an undefined cast value, gives the end
    /// marker.
    /// </summary>
    public static string GetInput(SCaptionTagMode mode) => mode switch
    {
        SCaptionTagMode.Start => StartInput,
        SCaptionTagMode.Switch => SwitchInput,
        _ => EndInput,
    };

    public static SCaptionTagMode Parse(StringSegment segment)
    {
        // The pattern admits only the three inputs, so anything that is not a start or a switch
        // is the end.
        if (segment.Equals(StartInput)) return SCaptionTagMode.Start;
        // StringSegment.Equals with a string compares ordinally, so "</字幕>" matches neither check
        // and falls through to End.
        if (segment.Equals(SwitchInput)) return SCaptionTagMode.Switch;
        return SCaptionTagMode.End;
    }

    public enum SCaptionTagMode
    {
        Start,
        Switch,
        End,
    }

    public class Token : TagToken<SCaptionTag, SCaptionTagMode>
    {
        public Token(StringSegment stringSegment, SCaptionTag tag, SCaptionTagMode value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
