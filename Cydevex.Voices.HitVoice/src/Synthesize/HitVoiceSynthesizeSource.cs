/*
 * An immutable record describing one unit of synthesis input: a reading token of text, a tag token
 * with the setting change it brings, or a symbol taken from a symbol tag. Each constructor fills
 * Text from its token's segment and sets Mode to name the kind. The Has/Is flags only test for
 * null, and their attributes let callers use the tested members without null checks.
 */
using System.Diagnostics.CodeAnalysis;

using Microsoft.Extensions.Primitives;

using Cydevex.Extensions.Text.Tags;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.Playback;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice.Synthesize;

public sealed record HitVoiceSynthesizeSource
{
    // 生成モード
    public HitVoiceSynthesizeSourceMode Mode { get; init; }

    // 元テキスト
    public StringSegment? Text { get; init; }

    // 元トークン
    public ReadingToken? Token { get; init; }

    // SSMLタグトークン
    public ITagToken? TagToken { get; init; }

    // 記号
    public string? Symbol { get; init; }

    // スタイル変更
    public HitVoiceSettingDiff? SettingDiffAfter { get; init; }

    public HitVoiceSynthesizeSource? Original { get; init; }

    // 登録語句
    public bool IsInDictionary { get; init; }

    public HitVoiceSetting? StartState { get; init; }

    public HitVoiceSetting? AfterState { get; init; }

    [MemberNotNullWhen(true, nameof(Token))]
    public bool HasToken => Token != null;

    [MemberNotNullWhen(true, nameof(Text))]
    public bool HasText => Text != null;

    /// <summary>
    /// IsTag tests only TagToken, yet promises Text too; this holds because every constructor that
    /// sets TagToken also sets Text.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Text), nameof(TagToken))]
    public bool IsTag => TagToken != null;

    [MemberNotNullWhen(true, nameof(Symbol))]
    public bool IsSymbol => Symbol != null;

    [MemberNotNullWhen(true, nameof(SettingDiffAfter))]
    public bool HasAfterSetting => SettingDiffAfter != null;

    [MemberNotNullWhen(true, nameof(Original))]
    public bool HasOriginal => Original != null;

    /// <summary>
    /// False while StartState is null, which no constructor sets, so it stays false unless an
    /// initializer supplies it.
    /// </summary>
    public bool IsV4 => StartState != null && HitVoiceKind.IsV4Kind(StartState.Kind);

    /// <summary>
    /// Needs a Token, so tag and symbol sources never pause.
    /// </summary>
    public bool Pause => Token is { IsBlockEnd: true } or { IsEnfOfLine: true } or { IsJapaneseEndOfSentence: true };

    public HitVoiceSynthesizeSource(ITagToken tagToken, HitVoiceSettingDiff settingDiffAfter)
    {
        Text = tagToken.StringSegment;
        TagToken = tagToken;

        TagToken = tagToken;

        SettingDiffAfter = settingDiffAfter;

        Mode = HitVoiceSynthesizeSourceMode.Tag;
    }

    public HitVoiceSynthesizeSource(ReadingToken token)
    {
        Text = token.StringSegment;
        Token = token;

        Mode = HitVoiceSynthesizeSourceMode.Text;
    }

    /// <summary>
    /// This also stores the tag token, so IsTag and IsSymbol are both true here; use Mode to tell
    /// symbols from tags.
    /// </summary>
    public HitVoiceSynthesizeSource(string symbol, Tags.TagSym.Token token)
    {
        Symbol = symbol;

        Text = token.StringSegment;
        TagToken = token;

        Mode = HitVoiceSynthesizeSourceMode.Symbol;
    }
}
