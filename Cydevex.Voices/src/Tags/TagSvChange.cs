/*
 * Handles the speaker tag "<SV name>": the text between "<SV" and ">" becomes a string token that
 * is also marked IEngineChangeTagToken. Values mirrors the registry's voice list, turning each
 * voice into a label and the tag text that selects it. Speed and volume tags are kept out by the
 * pattern's lookahead.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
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
public sealed partial class TagSvChange : ITag, IDisposable
{
    public string Summary { get; } = "話者指定 <SV話者名>";

    public string Description { get; } = "読み上げる話者を切り替えるタグです。\r\n話者名には音声の名前またはIDを指定します。";

    /// <summary>
    /// The lookahead keeps the speed and volume tags, such as "&lt;SVS5&gt;", out of this tag.
    /// </summary>
    public string Pattern { get; } = @"<SV(?![SV][0-9])[^<>]+>";

    public string Group { get; } = "音声共通";

    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;

    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }

    public int GuiPriority { get; } = 1;

    public bool GuiGrouping { get; }

    public TagSvChange(CompositeVoiceRegistry voiceRegistry)
    {
        // One value per voice of every engine, rebuilt whenever the voice list changes.
        Values = voiceRegistry.Voices.Select(Conv).ToReadOnlyReactivePropertySlim(Conv(voiceRegistry.Voices.Value)).AddTo(_d);
    }

    /// <summary>
    /// Builds three strings per voice: the name with its engine name in parentheses, the bare name,
    /// and the tag text "&lt;SV" + name + "&gt;". Two voices with the same DisplayName in different
    /// engines give the same tag text.
    /// </summary>
    private static IReadOnlyList<TagValue> Conv(IReadOnlyList<IVoice> voices)
    {
        return voices.Select(x => new TagValue($"{x.DisplayName}({x.DisplayEngineName})", x.DisplayName, $"<SV{x.DisplayName}>")).ToList().AsReadOnly();
    }

    public IToken ToToken(StringSegment arg)
    {
        var value = Parse(arg);
        return new Token(arg, this, value);
    }

    /// <summary>
    /// Pattern needs at least one character between "&lt;SV" and "&gt;", so matched text never
    /// yields an empty name. Unlike the speed and volume tags, nothing is trimmed.
    /// </summary>
    public string Parse(StringSegment segment)
    {
        // "<SV" is 3 chars: "<SV Haruka >" becomes " Haruka >", then " Haruka ".
        var src = segment.MoveStartPosition("<SV".Length);
        return src.MoveEndPosition(">".Length * -1).ToString();
    }

    /// <summary>
    /// The marker interface lets callers tell a speaker change apart from speed and volume tokens,
    /// which do not carry it.
    /// </summary>
    public class Token : TagToken<TagSvChange, string>, IEngineChangeTagToken
    {
        public Token(StringSegment stringSegment, TagSvChange tag, string value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
