/*
 * Shared base for the numeric speech tags, which are written as "<" plus a name, digits and ">".
 * It supplies the regex pattern, the list of values offered for selection and the parsing of the
 * number. ToToken runs Parse on the matched segment and passes the number to the subclass's
 * CreateToken, which wraps it in that tag's own token type.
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

namespace Cydevex.Voices.HitVoice.Tags;

/// <summary>
/// 数値をとる法人向け音声タグ &lt;名前n&gt; の共通部分。タグの文字列はそのまま音声合成エンジンに渡る。
/// </summary>
[Disposable("_d")]
public abstract partial class HitVoiceValueTag : ITag, IDisposable
{
    /// <summary>
    /// Tag name without brackets. Parse skips its length plus one to pass the "&lt;".
    /// </summary>
    private readonly string _name;

    protected HitVoiceValueTag(string name, string summary, string description, int guiPriority, IEnumerable<int> values)
    {
        _name = name;
        Summary = summary;
        Description = description;
        GuiPriority = guiPriority;
        // Accepts one to three digits, so a matched tag can carry a number outside Values, such as
        // <VS99>.
        Pattern = $"<{name}[0-9]{{1,3}}>";
        // Each offered value gets insertion text built from the name, so 5 in a "VS" tag inserts
        // "<VS5>".
        Values = new ReactivePropertySlim<IReadOnlyList<TagValue>>(values.Select(x => TagValue.Create(x, f => $"<{name}{f}>")).ToArray()).AddTo(_d);
    }

    protected HitVoiceValueTag(string name, string summary, string description, int guiPriority, IObservable<IReadOnlyList<TagValue>> values, IReadOnlyList<TagValue> initialValues)
    {
        _name = name;
        Summary = summary;
        Description = description;
        GuiPriority = guiPriority;
        // This form accepts up to four digits for values supplied by an observable list.
        Pattern = $"<{name}[0-9]{{1,4}}>";
        // Holds initialValues until the observable first emits, then follows each emitted list.
        Values = values.ToReadOnlyReactivePropertySlim(initialValues).AddTo(_d);
    }

    public string Summary { get; }

    public string Description { get; }

    public string Pattern { get; }

    public string Group { get; } = "法人向け日本語音声";

    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;

    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }

    public int GuiPriority { get; }

    public bool GuiGrouping { get; }

    public IToken ToToken(StringSegment arg) => CreateToken(arg, Parse(arg));

    public int Parse(StringSegment segment)
    {
        // "<VS5>" becomes "5>", then "5", then 5.
        var src = segment.MoveStartPosition(_name.Length + 1);
        // Leading zeros are accepted, so "<VS05>" gives 5.
        return int.Parse(src.MoveEndPosition(">".Length * -1).Trim().ToString());
    }

    protected abstract IToken CreateToken(StringSegment stringSegment, int value);
}
