/*
 * Implements the translate tag for text read aloud. Pattern finds start tags such as <翻訳英語> and
 * the end tag </翻訳>. ToToken turns each match into either a start token carrying the parsed target
 * or an end token. The input candidates mirror the translate targets, giving one start tag per
 * target plus the end tag. The candidates are hidden while the grade-based lock reports
 * translation unavailable.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Microsoft.Extensions.Primitives;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Translators.Azure;
using Cydevex.Translators.Tags;

namespace Cydevex.JukeDoX4.Translation.Azure.Playback;

/// <summary>
/// 翻訳タグ。&lt;翻訳英語&gt;翻訳して読み上げる文&lt;/翻訳&gt; の形で、囲んだ文を翻訳先の言語（または音声の言語）に翻訳して読み上げます。
/// </summary>
[Disposable("_d")]
public sealed partial class TranslateTag : ITag
{
    private const string StartInput = "<翻訳";
    private const string EndInput = "</翻訳>";

    public string Summary { get; } = "翻訳 <翻訳英語>翻訳する文</翻訳>";

    public string Description { get; } = "囲んだ文を翻訳して読み上げるタグです。\r\n<翻訳>には翻訳先の言語、または読み上げる音声を指定します。";

    /// <summary>
    /// The start tag needs at least one character after 翻訳, so it never matches the end tag.
    /// </summary>
    public string Pattern { get; } = "<翻訳[^<>/]+>|</翻訳>";

    public string Group { get; } = "Azure翻訳";

    public IReadOnlyReactiveProperty<bool> NotAllowInput { get; }

    public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }

    public int GuiPriority { get; }

    public bool GuiGrouping { get; }

    public TranslateTag(ITranslateTargetProvider targetProvider, IAzureTranslationFunctionLock functionLock)
    {
        // 製品グレードで翻訳が使えない間は入力候補に出さない
        NotAllowInput = functionLock.Available.Select(x => !x).ToReadOnlyReactivePropertySlim(!functionLock.Available.Value).AddTo(_d);
        // Seeded with the current targets, then rebuilt each time the target list changes.
        Values = targetProvider.TranslateTargets.Select(Conv).ToReadOnlyReactivePropertySlim(Conv(targetProvider.TranslateTargets.Value)).AddTo(_d);
    }

    private static IReadOnlyList<TagValue> Conv(IReadOnlyList<ITranslateTarget> targets)
    {
        // Each candidate inserts the start tag for its id, so IdValue 英語 gives <翻訳英語>. The end-tag
        // candidate always comes last.
        return targets.Select(x => new TagValue(x.DisplayValue, x.IdValue, $"{StartInput}{x.IdValue}>"))
            .Append(new TagValue("翻訳終了", EndInput))
            .ToList().AsReadOnly();
    }

    public IToken ToToken(StringSegment arg)
    {
        // The exact end tag is checked first, and any other match from Pattern is treated as a
        // start tag.
        if (arg.Equals(EndInput))
        {
            return new TranslateEndToken(arg, this);
        }

        return new TranslateStartToken(arg, this, Parse(arg));
    }

    /// <summary>
    /// "&lt;翻訳 英語 &gt;" gives "英語".
    /// </summary>
    public static string Parse(StringSegment segment)
    {
        // Drops the three-character prefix and the closing >, then trims. For <翻訳 英語 >, which is 8
        // long, the subsegment starts at 3 with length 8 − 3 − 1 = 4, giving " 英語 ", which trims
        // to 英語.
        return segment.Subsegment(StartInput.Length, segment.Length - StartInput.Length - ">".Length).Trim().ToString();
    }

    public class TranslateStartToken : TagToken<TranslateTag, string>
    {
        public TranslateStartToken(StringSegment stringSegment, TranslateTag tag, string value) :
            base(stringSegment, tag, value)
        {
        }
    }

    public class TranslateEndToken : TagToken<TranslateTag>
    {
        public TranslateEndToken(StringSegment stringSegment, TranslateTag tag) :
            base(stringSegment, tag)
        {
        }
    }
}
