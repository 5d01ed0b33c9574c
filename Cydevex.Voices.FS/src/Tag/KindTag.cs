/*
 * Recognizes narrator-selection tags such as <種類name> in text and turns each one into a token that
 * carries the trimmed name. FindAll scans with the compiled Pattern regex and passes each match to
 * ToToken, which uses Parse to strip the fixed prefix and suffix. Values and Description both
 * follow the synthesizer's FsVoices list, so they change when that list changes.
 */
using System.Reactive.Disposables;
using System.Text.RegularExpressions;
using System.Text;
using Microsoft.Extensions.Primitives;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.FS.Voice;
using Cydevex.Voices.Tags;
using System.Reactive.Linq;

namespace Cydevex.Voices.FS.Tag;

[Disposable("_d")]
public sealed partial class KindTag : ITag ,IDisposable
{
    public string Summary { get; } = "種類指定 <種類ナレーター>";
    
    public string Pattern { get; } = @"<種類.+?>";
    
    public string Group { get; } = "個人向け高品質日本語音声";

    public string Description { get; private set; }

    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;

    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }
 
    public int GuiPriority { get; }

    public bool GuiGrouping { get; }

    private readonly Regex _regex;
    
    public KindTag(FsVoiceSynthesizeSystem synthesizeSystem)
    {
        _regex = new Regex(Pattern,RegexOptions.Compiled);
        
        // Values starts from the current FsVoices.Value, so it is filled before any later publish,
        // and Conv rebuilds it from each new voice list. Registering the result with _d ties its
        // lifetime to this instance.
        Values = synthesizeSystem.FsVoices.Select(Conv).ToReadOnlyReactivePropertySlim(Conv(synthesizeSystem.FsVoices.Value)).AddTo(_d);

        Description = "ナレーション音声のナレーターを変更するタグです";
        // Description holds this fixed sentence only until FsVoices publishes a list. From then
        // on, GetDescription rebuilds it with one line per voice.
        synthesizeSystem.FsVoices.Subscribe(list =>
        {
            Description = GetDescription(list);
        }).AddTo(_d);
    }
    
    private static string GetDescription(IReadOnlyList<FsVoice> voices)
    {
        var builder = new StringBuilder();
        builder.AppendLine("使用可能なナレーターは以下の通りです。");
        foreach (var voice in voices)
        {
            builder.AppendLine($"{voice.Name}:{voice.Description}");
        }
        return builder.ToString();
    }
    
    private static IReadOnlyList<TagValue> Conv(IReadOnlyList<FsVoice> voices)
    {
        // Each choice pairs name plus description as its display text, the bare name as its value,
        // and the tag text to insert. For example, a voice named A yields <種類A>.
        return voices.Select(x => new TagValue(x.Name + x.Description, x.Name, $"<種類{x.Name}>")).ToList().AsReadOnly();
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
        return $"<種類{value.Value}>";
    }
    
    public string Parse(StringSegment segment)
    {
        // Drops the three-character prefix and the closing '>', then trims, so <種類 A > gives A.
        // Because the lazy .+? in Pattern stops at the first '>', two adjacent tags arrive here as
        // separate segments.
        var src = segment.MoveStartPosition("<種類".Length);
        var hiduke = src.MoveEndPosition(">".Length * -1);
        hiduke = hiduke.Trim();
        return hiduke.ToString();
    }

    public class Token : TagToken<KindTag, string>, IEngineChangeTagToken
    {
        public Token(StringSegment stringSegment, KindTag tag, string value) : 
            base(stringSegment, tag, value)
        {
        }
    }
}
