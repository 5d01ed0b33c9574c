/*
 * Scores reading tokens for the WinRT voice engine, tracks WinRT voice, rate and volume tags in
 * the shared TokenHandlerState, and turns a run of tokens into WinRT audio data. GetPriority ranks
 * each token against that state. UpdateState writes tag effects into the state as a
 * WinRtSettingDiff. GetRange cuts a run at the first token that ends it. Handle then splits the
 * range into sentence-like chunks and yields one WinRtAudioData per chunk, passing the last
 * setting of each chunk on to the next. All voice lookups match tag values or ids against the
 * registry's WinRtVoices.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Cydevex.Extensions;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using Cydevex.Voices.WinRT.Setting;
using Cydevex.Voices.WinRT.Voice;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using ZLogger;

namespace Cydevex.Voices.WinRT.Synthesize;

[Logging("StaticLogger", "_logger")]
public sealed partial class WinRtVoiceTokenHandler(
    WinRtVoiceRegistry voiceRegistry,
    ITagFunctionLock tagFunctionLock,
    WinRtSynthesizer synthesizer,
    IOptionsMonitor<WinRtSetting> settingOwner,
    IOptionsMonitor<VoiceOption> commonOption,
    LanguageVoiceProvider languageVoiceProvider) : IAudioTokenHandler
{
    private readonly WinRtVoiceRegistry _voiceRegistry = voiceRegistry;

    private readonly ITagFunctionLock _tagFunctionLock = tagFunctionLock;

    private readonly WinRtSynthesizer _synthesizer = synthesizer;

    /// <summary>
    /// Both option monitors are handed on to every WinRtAudioData, not read into fixed values, so
    /// the audio data keeps access to the monitored settings.
    /// </summary>
    private readonly IOptionsMonitor<WinRtSetting> _settingOwner = settingOwner;
    private readonly IOptionsMonitor<VoiceOption> _commonOption = commonOption;

    /// <summary>
    /// The logger comes from LogManager rather than the constructor, and IgnoreDataMember keeps it
    /// out of data-contract serialization.
    /// </summary>
    [IgnoreDataMember]
    private readonly ILogger<WinRtVoiceTokenHandler> _logger = LogManager.CreateLogger<WinRtVoiceTokenHandler>();

    /// <summary>
    /// WinRtが有効かどうか
    /// </summary>
    private bool Available => _voiceRegistry.WinRtVoices.Value.Any();

    /// <summary>
    /// 基本音声設定情報
    /// </summary>
    private VoiceOption VoiceOption => _commonOption.CurrentValue;

    /// <summary>
    /// 言語と音声IDのマッピング情報
    /// </summary>
    private LanguageVoiceProvider LanguageVoiceProvider { get; } = languageVoiceProvider;

    /// <summary>
    /// エンジンの種類（WinRT）
    /// </summary>
    public VoiceKind EngineType => VoiceKind.Windows;

    /// <summary>
    /// トークンの優先度を取得
    /// </summary>
    public int GetPriority(ReadingToken token, TokenHandlerState state)
    {
        // A language hint counts only when its voice id matches a registered WinRT voice, so a
        // mapping to a missing voice does not raise the priority.
        bool HasVoice(string voiceId) => _voiceRegistry.WinRtVoices.Value.Any(voice => voice.Is(voiceId));

        // string.Equals here is ordinal and case-sensitive, so a configured engine name must match
        // this label exactly, the same label GetEngine is compared with below.
        bool EngineEquals(string engine) => engine.Equals("WinRT音声");

        // 利用可能な音声が存在しない場合は処理対象外
        if (!Available)
        {
            // With no registered WinRT voices, every token gets -1, whatever the state says.
            return -1;
        }

        // メタデータトークンは処理対象外
        if (token.InnerToken is IMetaDataTagToken)
        {
            return -1;
        }

        // エンジン変更トークン（%MyEngine%）は最大優先度
        if (token.InnerToken is IEngineChangeTagToken engineChangeTagToken)
        {
            // 0x7000_0000 is the highest value this method returns; a voice-change tag naming a
            // registered WinRT voice gets it, and any other engine-change tag gets 0x0060_0000,
            // still above the plain fallback.
            if (IsMyEngineChangeToken(engineChangeTagToken))
            {
                return 0x7000_0000;
            }
            else
            {
                // 他のエンジン変更トークン（%MyEngine2%など）はパススルー
                return 0x0060_0000;
            }
        }

        // 状態の音声がWinRT音声である場合は最大優先度
        if (state.GetIVoice() is WinRtVoice)
        {
            // Once UpdateState has stored a WinRtVoice in the state, every following token is
            // claimed at top priority.
            return 0x7000_0000;
        }

        // エンジン選択タグの場合、かつMyEngineである場合は最大優先度
        if (state.GetEngine() == "WinRT音声")
        {
            return 0x7000_0000;
        }

        // With a language, the tiers run exact-language hint 0x4060_0000, then root-language hint
        // 0x4050_0000, then configured engine 0x4040_0000; for example, if only the root of the
        // language maps to a registered voice, the result is 0x4050_0000.
        var language = state.GetLanguage();
        if (language is not null)
        {
            // 完全一致する言語のヒントがあればそちらを選択
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var voiceId) && HasVoice(voiceId))
            {
                return 0x4060_0000;
            }

            // ルート言語のヒントがあればそちらを選択
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var voiceId1) && HasVoice(voiceId1))
            {
                return 0x4050_0000;
            }

            // ロケール（ja-JP）が日本語の場合
            if (language.LanguageEquals(Iso639.ja) && VoiceOption.JapaneseEngine.IsNotNullOrWhiteSpace())
            {
                // 日本語事前登録エンジン設定情報が存在すれば、その情報よりも優先度を上げています
                if (EngineEquals(VoiceOption.JapaneseEngine))
                {
                    // For Japanese, NoJapaneseEngine is never checked; a set JapaneseEngine naming
                    // another engine falls through to 0x0040_0000.
                    return 0x4040_0000;
                }
            }
            else
            {
                // 非日本語事前登録エンジン設定情報が存在すれば、その情報よりも優先度を上げています
                if (VoiceOption.NoJapaneseEngine.IsNotNullOrWhiteSpace()
                    && EngineEquals(VoiceOption.NoJapaneseEngine))
                {
                    return 0x4040_0000;
                }
            }
        }
        else
        {
            // 全言語事前登録エンジン設定情報が存在すれば、その情報よりも優先度を上げています
            if (VoiceOption.AnyLanguageEngine.IsNotNullOrWhiteSpace()
                && EngineEquals(VoiceOption.AnyLanguageEngine))
            {
                // AnyLanguageEngine is consulted only when the state has no language, and it gives
                // the lowest raised tier.
                return 0x4010_0000;
            }
        }

        // The fallback is below the 0x0060_0000 given to other engines' change tags.
        return 0x0040_0000;
    }

    /// <summary>
    /// 状態を更新します
    /// </summary>
    public void UpdateState(ReadingToken token, TokenHandlerState state)
    {
        // トークン処理中のSV変更できないモードの場合
        if (!_tagFunctionLock.Available.Value)
        {
            // When the tag-function lock reports unavailable, tags leave the state untouched.
            return;
        }

        // 状態からSettingを取得
        var setting = state.GetWinRtSetting() ?? new WinRtSettingDiff();

        // 各タグトークンを処理
        switch (token.InnerToken)
        {
            // A voice-change tag alters the state only when its trimmed value matches a registered
            // voice; an unknown value leaves both the voice and the setting as they were.
            case TagSvChange.Token svChangeToken:
                {
                    // 元のタグ文字列を取得
                    var svChangeValue = svChangeToken.Value.Trim();

                    var voice = _voiceRegistry.WinRtVoices.Value.FirstOrDefault(x => x.Is(svChangeValue));

                    if (voice is not null)
                    {
                        state.SetIVoice(voice);
                        // The `with` expression builds a modified copy of the setting (a fresh
                        // WinRtSettingDiff if the state had none) and stores it back, keeping the
                        // earlier rate and volume.
                        state.SetWinRtSetting(setting with { Id = voice.Id });
                        _logger.OnTrace()?.ZLogTrace($"WinRT音声設定更新", state.GetWinRtSetting());
                    }
                }
                break;

            case TagSvs.Token svValueToken:
                {
                    // Rate and volume tags change only their own field, so a later voice change
                    // keeps them.
                    var rate = WinRtSettingValueConverter.ToWinRtRate(svValueToken.Value);
                    state.SetWinRtSetting(setting with { Rate = rate });
                    _logger.OnTrace()?.ZLogTrace($"WinRT音声設定更新", state.GetWinRtSetting());
                }
                break;

            case TagSvv.Token svvValueToken:
                {
                    var volume = WinRtSettingValueConverter.ToWinVolume(svvValueToken.Value);
                    state.SetWinRtSetting(setting with { Volume = volume });
                    _logger.OnTrace()?.ZLogTrace($"WinRT音声設定更新", state.GetWinRtSetting());
                }
                break;
        }
    }

    /// <summary>
    /// 音声合成を行うトークンの範囲を取得します
    /// </summary>
    public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state)
    {
        // source範囲終了か？
        //   範囲終了トークン（GetPriorityで上位優先度のタグ以外はパススルー）
        bool IsEnd(ReadingToken next)
        {
            // Only tag tokens can end a range; plain text always stays in it.
            if (next.InnerToken is ITagToken tagToken)
            {
                // A change to another registered WinRT voice stays inside the range, because this
                // handler can switch voices itself.
                if (tagToken is IEngineChangeTagToken engineChangeTagToken)
                {
                    // 別音声に変わったらそれは範囲の終了
                    return !IsMyEngineChangeToken(engineChangeTagToken);
                }
                else if (tagToken is IMetaDataTagToken metTagToken)
                {
                    // Block tags are taken into the range; BlockEnd, Display and Reading end it
                    // before that token, and any other kind continues it.
                    return metTagToken.Kind switch
                    {
                        // ブロックタグは範囲に取る
                        MeteDataKind.Block => false,
                        // ブロック終端タグで範囲終了
                        MeteDataKind.BlockEnd => true,
                        // 訂正表示で範囲終了
                        MeteDataKind.Display => true,
                        // 訂正読みで範囲終了
                        MeteDataKind.Reading => true,
                        _ => false
                    };
                }
            }

            return false;
        }

        if (source.IsEmpty)
        {
            return source;
        }

        // Index 0 is never tested, so the range always holds at least the first token even when
        // that token is itself an end; for [text, text, BlockEnd, text] the result is the first
        // two tokens.
        for (var i = 0; i < source.Length; i++)
        {
            // 最初のトークンは範囲に加える
            if (i != 0 && IsEnd(source.Span[i]))
            {
                return source.Slice(0, i);
            }
        }

        // If no end token is found, the whole source is the range.
        return source;
    }

    /// <summary>
    /// 音声合成を行います
    /// </summary>
    public IAsyncEnumerable<IAudioData> Handle(
        ReadOnlyMemory<ReadingToken> range,
        TokenHandlerState state,
        CancellationToken cancellationToken)
    {
        // Yield is a lazy synchronous iterator wrapped by ToAsyncEnumerable, so chunks are built
        // only as the consumer pulls them.
        static IEnumerable<IAudioData> Yield(WinRtVoiceTokenHandler @this, ReadOnlyMemory<ReadingToken> range, TokenHandlerState state, CancellationToken cancellationToken)
        {
            // 設定を取得
            var setting = @this.GetSetting(state);

            foreach (var tokens in @this.Tokenize(range, state))
            {
                // Cancellation is checked once per chunk, before the chunk's items are built.
                cancellationToken.ThrowIfCancellationRequested();

                // The items are materialised because they are used twice: by the audio data and to
                // find the last setting to carry forward.
                var items = @this.ToTextSettingSequence(tokens, setting).ToReadOnlyList();

                // After this chunk, the last setting item becomes the start of the next chunk; a
                // chunk with no tags keeps the previous setting.
                var audioData = new WinRtAudioData(items, tokens, setting, @this._settingOwner, @this._commonOption, @this._synthesizer);

                // 音声パラメータを作成する
                yield return audioData;

                // 最後の設定を次に繋げる
                setting = items.LastOrDefault(x => x.IsSetting)?.Setting ?? setting;
            }
        }
        return Yield(this, range, state, cancellationToken).ToAsyncEnumerable();
    }

    /// <summary>
    /// トークンをチャンクに分割する
    /// </summary>
    private IEnumerable<IReadOnlyList<ReadingToken>> Tokenize(ReadOnlyMemory<ReadingToken> tokens, TokenHandlerState state)
    {
        // A token joins the current group unless the previous token ends a block, a line, or a
        // Japanese or English sentence, so each group ends right after such a token; t1, then an
        // end-of-sentence t2, then t3 gives [t1, t2] and [t3].
        static bool CanAppend(ReadingToken current, IReadOnlyList<ReadingToken> list)
        {
            // The first token of a group is always accepted, so no group is empty.
            if (list.Count == 0)
            {
                return true;
            }
            var previous = list[^1];
            if (previous.IsBlockEnd)
            {
                return false;
            }

            if (previous.IsEnfOfLine)
            {
                return false;
            }

            if (previous.IsJapaneseEndOfSentence)
            {
                return false;
            }

            if (previous.IsEnglishEndOfSentence)
            {
                return false;
            }

            return true;
        }
        // Each stage maps every token through another splitting pass; the stages are chained
        // lazily and run only when the groups are enumerated.
        var result = tokens.ToEnumerable();
        var tokenizeOption = state.GetTokenizeOption();
        // With no tokenize option, the stages are block, multi-language end of line, and break
        // with limit 200.
        if (tokenizeOption is null)
        {
            // ブロックで分ける
            result = result.SelectMany(x => x.TokenizeByBlock());

            // LF,VTAB,FF,CRで分割する
            result = result.SelectMany(x => x.TokenizeEolMultiLang());

            // 極端に長いものは、Break(文)で分割する
            result = result.SelectMany(x => x.TokenizeByBreak(200));
        }
        else
        {
            // In override mode each stage runs only if its flag is set; with no flags, only
            // CanAppend does any grouping.
            if (tokenizeOption.Override)
            {
                result = tokenizeOption.Block ? result.SelectMany(x => x.TokenizeByBlock()) : result;

                result = tokenizeOption.Newline ? result.SelectMany(x => x.TokenizeByNewline()) : result;

                result = tokenizeOption.Eol ? result.SelectMany(x => x.TokenizeEolMultiLang()) : result;

                result = tokenizeOption.Break ? result.SelectMany(x => x.TokenizeByBreak(200)) : result;

                result = tokenizeOption.Length ? result.SelectMany(x => x.TokenizeByLength(200)) : result;
            }
            else
            {
                // Blockは常に分割する
                _ = tokenizeOption.Block;
                // Without override, block, end-of-line and break splitting always run, and only
                // Newline and Length depend on their flags.
                result = result.SelectMany(x => x.TokenizeByBlock());

                // 以下はオプションが存在する場合にのみ実行
                result = tokenizeOption.Newline ? result.SelectMany(x => x.TokenizeByNewline()) : result;

                // 以下常に実行
                _ = tokenizeOption.Eol;
                result = result.SelectMany(x => x.TokenizeEolMultiLang());

                _ = tokenizeOption.Break;
                result = result.SelectMany(x => x.TokenizeByBreak(200));

                result = tokenizeOption.Length ? result.SelectMany(x => x.TokenizeByLength(200)) : result;
            }

        }
        return result
            .GroupContinue(CanAppend);
    }

    /// <summary>
    /// 自エンジンへの変更トークンかどうか
    /// </summary>
    private bool IsMyEngineChangeToken(IEngineChangeTagToken engineChangeTagToken)
    {
        // Only voice-change tags count, and only when the trimmed value matches a registered WinRT
        // voice; every other engine-change tag returns false.
        switch (engineChangeTagToken)
        {
            case TagSvChange.Token tagSvChangeToken:
                {
                    // 元のタグ文字列を取得
                    var svChangeValue = tagSvChangeToken.Value.Trim();

                    var voice = _voiceRegistry.WinRtVoices.Value.FirstOrDefault(x => x.Is(svChangeValue));

                    if (voice is not null)
                    {
                        return true;
                    }
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// トークン列をテキストと設定の並びに変換します
    /// </summary>
    private IEnumerable<WinRtSynthesizeSource> ToTextSettingSequence(IEnumerable<ReadingToken> tokens, WinRtSettingDiff initialSetting)
    {
        // Each tag yields a full snapshot of the accumulated setting, not just the changed field;
        // from {Id=a} the tokens [rate r, "hi", voice b] give Setting{a,r}, Text "hi",
        // Setting{b,r}.
        var setting = initialSetting;
        foreach (var token in tokens)
        {
            switch (token.InnerToken)
            {
                case TagSvChange.Token svChangeToken:
                    {
                        var svChangeValue = svChangeToken.Value.Trim();
                        var voice = _voiceRegistry.WinRtVoices.Value.FirstOrDefault(x => x.Is(svChangeValue));
                        if (voice is null)
                        {
                            // An unknown voice name adds no item and keeps the current setting.
                            continue;
                        }
                        setting = setting with { Id = voice.Id };
                        yield return new WinRtSynthesizeSource(setting);
                    }
                    break;

                case TagSvs.Token svValueToken:
                    {
                        var rate = WinRtSettingValueConverter.ToWinRtRate(svValueToken.Value);
                        setting = setting with { Rate = rate };
                        yield return new WinRtSynthesizeSource(setting);
                    }
                    break;

                case TagSvv.Token svvValueToken:
                    {
                        var volume = WinRtSettingValueConverter.ToWinVolume(svvValueToken.Value);
                        setting = setting with { Volume = volume };
                        yield return new WinRtSynthesizeSource(setting);
                    }
                    break;

                // This case comes after the specific tag cases, so only the remaining tags are
                // silently dropped.
                case ITagToken:
                    // その他のタグは読み上げない
                    break;

                default:
                    {
                        var text = token.StringSegment.Value;
                        // Tokens with empty text add nothing to synthesize.
                        if (!string.IsNullOrEmpty(text))
                        {
                            yield return new WinRtSynthesizeSource(text);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// 色々な状態から設定情報を作成
    /// </summary>
    private WinRtSettingDiff GetSetting(TokenHandlerState state)
    {
        // Precedence: a WinRtVoice in the state, then an exact-language hint, then a root-language
        // hint, then the stored Id if its voice has the same language, then the registry's voice
        // for the language, else the stored setting unchanged.
        var value = state.GetWinRtSetting() ?? new WinRtSettingDiff();

        // 音声変更の場合
        if (state.GetIVoice() is WinRtVoice directWinRtVoice)
        {
            return value with { Id = directWinRtVoice.Id };
        }

        var language = state.GetLanguage();
        if (language is not null)
        {
            // 完全一致する言語のヒントがあればそちらを選択
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var voiceId))
            {
                // Unlike GetPriority, a hint whose voice the registry cannot return is skipped
                // here rather than ending the search.
                var voice = _voiceRegistry.GetVoice(voiceId);
                if (voice is not null)
                {
                    return value with { Id = voice.Id };
                }
            }

            // ルート言語のヒントがあればそちらを選択
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var voiceId1))
            {
                var voice = _voiceRegistry.GetVoice(voiceId1);
                if (voice is not null)
                {
                    return value with { Id = voice.Id };
                }
            }

            // 設定済み音声が指定言語と一致するなら、そのまま利用する
            if (value.Id is not null)
            {
                // The stored voice is kept only when the registry still knows it and its language
                // matches, so a voice for another language gives way to a voice for the current
                // language.
                var voice = _voiceRegistry.GetVoice(value.Id);
                if (voice is not null && voice.Language.LanguageEquals(language))
                {
                    return value;
                }
            }

            var item = _voiceRegistry.GetVoice(language);

            if (item is not null)
            {
                value = value with { Id = item.Id };
                return value;
            }
        }

        // なければ、現在の設定のまま返す
        return value;
    }
}
