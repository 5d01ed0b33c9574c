/*
 * Implements the HitVoice engine's audio token handler, which claims tokens by priority, narrows
 * them to a range and turns that range into audio data. GetPriority scores each reading token
 * against the shared TokenHandlerState. UpdateState writes voice switches and the running setting
 * diff into that state. GetRange cuts the run of tokens this handler takes. Handle then resolves a
 * starting setting, splits the range with symbol and word dictionaries and the block, end-of-line,
 * break and length splitters, and groups the result into sentence-sized lists. Each list becomes a
 * HitVoiceAudioData, and the last setting change of one list carries into the next.
 */
using System.Collections.Immutable;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Cydevex.Extensions;
using Cydevex.Extensions.Audio;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokenizers;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.HitVoice.Settings;
using Cydevex.Voices.HitVoice.Synthesize;
using Cydevex.Voices.HitVoice.Symbol;
using Cydevex.Voices.HitVoice.Tags;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using ZLogger;
using Token = Cydevex.Voices.HitVoice.Tags.TagVA.Token;
using SvChangeToken = Cydevex.Voices.Tags.TagSvChange.Token;

namespace Cydevex.Voices.HitVoice.Playback;

[Logging("StaticLogger", "_logger")]
public sealed class HitVoiceTokenHandler : IAudioTokenHandler
{
    /// <summary>
    /// Gates UpdateState: while its Available value is false, neither the voice nor the setting in
    /// the state is touched.
    /// </summary>
    private readonly ITagFunctionLock _tagFunctionLock;
    private readonly IOptionsMonitor<HitVoiceSetting> _settingSynchronizer;
    private readonly HitVoiceSynthesizer _synthesizer;
    private readonly HitVoiceVoiceProvider _voiceProvider;
    /// <summary>
    /// Read through CurrentValue on every access of VoiceOption, so engine choices in GetPriority
    /// follow option changes without rebuilding the handler.
    /// </summary>
    private readonly IOptionsMonitor<VoiceOption> _commonOption;
    /// <summary>
    /// Supplies the word and symbol dictionary entries, fetched again at the start of each Tokenize
    /// call.
    /// </summary>
    private readonly HitVoiceDataStoreProvider _dataStoreProvider;

    /// <summary>
    /// Instance logger used for the trace written when UpdateState switches voice; IgnoreDataMember
    /// keeps it out of data-contract serialization.
    /// </summary>
    [IgnoreDataMember]
    private readonly ILogger<HitVoiceTokenHandler> _logger = LogManager.CreateLogger<HitVoiceTokenHandler>();

    public HitVoiceTokenHandler(ITagFunctionLock tagFunctionLock, IOptionsMonitor<HitVoiceSetting> settingSynchronizer, HitVoiceSynthesizer synthesizer, HitVoiceVoiceProvider voiceProvider, IOptionsMonitor<VoiceOption> commonOption, HitVoiceDataStoreProvider dataStoreProvider, LanguageVoiceProvider languageVoiceProvider)
    {
        _tagFunctionLock = tagFunctionLock;
        _settingSynchronizer = settingSynchronizer;
        _synthesizer = synthesizer;
        _voiceProvider = voiceProvider;
        _commonOption = commonOption;
        _dataStoreProvider = dataStoreProvider;
        LanguageVoiceProvider = languageVoiceProvider;
    }

    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(HitVoiceTokenHandler));

    /// <summary>
    /// True once the voice provider knows at least one HitVoice voice; while false, GetPriority
    /// returns -1 for every token.
    /// </summary>
    private bool Available => _voiceProvider.HitVoiceInfos.Value.Any();

    private VoiceOption VoiceOption => _commonOption.CurrentValue;

    /// <summary>
    /// 言語名音声辞書を持つ
    /// </summary>
    private LanguageVoiceProvider LanguageVoiceProvider { get; }

    public VoiceKind EngineType => VoiceKind.HitVoice;

    /// <summary>
    /// Checks run in a fixed order and the first match wins. 1879048192 is returned for one of this
    /// engine's own change tags, a HitVoice voice already in the state, or one of the three engine
    /// names tested below. Language matches score lower in steps: exact language 1080033280, root
    /// language 1078984704, configured engine 1077936128. With no language, the any-language engine
    /// scores 1074790400, and the fallback is 4194304.
    /// </summary>
    public int GetPriority(ReadingToken token, TokenHandlerState state)
    {
        if (!Available)
        {
            return -1;
        }


        // Metadata tags are never claimed here, whatever else holds.
        if (token.InnerToken is IMetaDataTagToken)
        {
            return -1;
        }

        if (token.InnerToken is IEngineChangeTagToken engineChangeTagToken)
        {
            if (IsMyEngineChangeToken(engineChangeTagToken))
            {
                return 1879048192;
            }

            // A change tag for another engine still scores 8388608, above the 4194304 fallback but
            // below every other positive score.
            return 8388608;
        }

        // A HitVoice voice stored by an earlier UpdateState keeps the following tokens on this
        // engine.
        if (state.GetIVoice() is HitVoiceInfo)
        {
            return 1879048192;
        }

        bool HasVoice(string voiceId)
        {
            return _voiceProvider.HitVoiceInfos.Value.Any(by => by.Is(voiceId));
        }

        // Exact string.Equals against four engine names; the state-engine check below accepts only
        // the first three of them.
        bool EngineEquals(string engine)
        {
            return engine.Equals("法人向け超高品質日本語音声")
                   || engine.Equals("法人向け高品質日本語音声")
                   || engine.Equals("法人向け日本語音声")
                   || engine.Equals("日本語音声");
        }

        if (state.GetEngine() is "法人向け超高品質日本語音声" or "法人向け高品質日本語音声" or "法人向け日本語音声")
        {
            return 1879048192;
        }


        if (state.GetLanguage() is { } language)
        {
            // The language map must name a voice and that voice must exist in the provider; a map
            // entry for an unknown voice falls through to the root-language check.
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var voice) && HasVoice(voice))
            {
                return 1080033280;
            }

            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var voice1) && HasVoice(voice1))
            {
                return 1078984704;
            }


            // When the language is Japanese and JapaneseEngine is set, only that option is
            // compared; in every other case NoJapaneseEngine is compared.
            if (language.LanguageEquals(Iso639.ja) && VoiceOption.JapaneseEngine.IsNotNullOrWhiteSpace())
            {
                if (EngineEquals(VoiceOption.JapaneseEngine))
                {
                    return 1077936128;
                }
            }
            else
            {
                if (VoiceOption.NoJapaneseEngine.IsNotNullOrWhiteSpace() &&
                    EngineEquals(VoiceOption.NoJapaneseEngine))
                {
                    return 1077936128;
                }
            }
        }
        else
        {
            // No language in the state, so only the any-language engine option can raise the
            // score.
            if (VoiceOption.AnyLanguageEngine.IsNotNullOrWhiteSpace() && EngineEquals(VoiceOption.AnyLanguageEngine))
            {
                return 1074790400;
            }
        }


        return 4194304;
    }

    /// <summary>
    /// Runs per token. A VK tag or a voice-change tag naming a known voice switches both the voice
    /// Kind and the IVoice in the state before the setting is updated.
    /// </summary>
    public void UpdateState(ReadingToken token, TokenHandlerState state)
    {
        // With the lock unavailable the state is left as is, including the setting diff.
        if (!_tagFunctionLock.Available.Value)
        {
            return;
        }

        var currentSetting = state.GetSetting();

        //特定のトークンでは音声を切り替える
        if (token.InnerToken is TagVK.Token vkToken)
        {
            if (_voiceProvider.GetVoice(vkToken.Value) is { } voice)
            {
                state.SetKind(voice.Id);
                state.SetIVoice(voice);
                _logger.OnTrace()?.ZLogTrace($"法人向け音声使用", voice);
            }
        }

        if (token.InnerToken is SvChangeToken svChangeToken)
        {
            // The tag value is trimmed before lookup, so surrounding spaces in the tag still match
            // a voice.
            if (_voiceProvider.GetVoice(svChangeToken.Value.Trim()) is { } voice)
            {
                state.SetKind(voice.Id);
                state.SetIVoice(voice);
                _logger.OnTrace()?.ZLogTrace($"法人向け音声使用", voice);
            }

            // Checked after the lookup above, so a trimmed value of "JPN" ends with the provider's
            // parameterless default voice in the state.
            if (svChangeToken.Value.Trim() == "JPN")
            {
                if (_voiceProvider.GetVoice() is { } voice1)
                {
                    state.SetKind(voice1.Id);
                    state.SetIVoice(voice1);
                    _logger.OnTrace()?.ZLogTrace($"法人向け音声使用", voice1);
                }
            }
        }

        // Every token, voice-changing or not, goes through the synthesizer, so the state's setting
        // diff accumulates the effect of each token in order.
        state.SetSetting(_synthesizer.UpdateSettingByToken(currentSetting, token.InnerToken));
    }

    /// <summary>
    /// Returns a prefix of source. For example, text, text, a foreign engine-change tag, text
    /// yields the first two tokens; with no ending tag, the whole source is returned.
    /// </summary>
    public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state)
    {
        if (source.IsEmpty)
        {
            return source;
        }

        //会話感情数値記号は単独で返す
        if ((source.Span[0].InnerToken is Token))
        {
            // Token is TagVA.Token here; such a token always forms a one-token range, which Handle
            // turns into VaAudioData.
            return source[..1];
        }

        for (var i = 0; i < source.Length; i++)
        {
            // Index 0 is never tested, so a non-empty source always yields at least one token and
            // processing keeps moving even when the first token would end a range.
            if (i == 0)
            {
                continue;
            }

            var current = source.Span[i];

            bool IsEnd(ReadingToken next)
            {
                if (next.InnerToken is not ITagToken tag)
                {
                    return false;
                }

                //自分宛以外のエンジン切替タグが現れたら終了
                if (tag is IEngineChangeTagToken changeTagToken)
                {
                    // A foreign engine-change tag or a document structure, document property or
                    // embedded data tag ends the range before that tag, leaving it for another
                    // handler. Metadata of no kind stays in the range.
                    return !IsMyEngineChangeToken(changeTagToken);
                }

                //メタデータ
                if (tag is IMetaDataTagToken metaDataTagToken)
                {
                    return metaDataTagToken.Kind switch
                    {
                        MeteDataKind.None => false,
                        MeteDataKind.DocumentStructure => true,
                        MeteDataKind.DocumentProperty => true,
                        MeteDataKind.EmbedData => true,
                        _ => false
                    };
                }

                return false;
            }

            if (IsEnd(current))
            {
                return source[..i];
            }
        }

        return source;
    }

    /// <summary>
    /// range must be non-empty because Span[0] is read first; GetRange never returns an empty range
    /// from a non-empty source.
    /// </summary>
    public IAsyncEnumerable<IAudioData> Handle(ReadOnlyMemory<ReadingToken> range, TokenHandlerState state, CancellationToken cancellationToken)
    {
        //setting加工
        if (range.Span[0].InnerToken is Token vaToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The VA tag's value becomes a TimeSpan through TagVA.ValueToTimeSpan, and the range's
            // tokens are kept alongside it.
            var audioData = new VaAudioData(TagVA.ValueToTimeSpan(vaToken.Value), range.ToReadOnlyList());
            return EnumerableEx.Return(audioData).ToAsyncEnumerable();
        }

        // Core is an iterator, so GetSetting and Tokenize run only when the returned sequence is
        // enumerated, reading the state at that time.
        return Core().ToAsyncEnumerable();

        IEnumerable<IAudioData> Core()
        {
            var setting = GetSetting(state);
            foreach (var readingTokens in Tokenize(range, state))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Materialized so the diffs threaded through ToSource are fixed before the audio
                // data is built and before the search for the last setting change below.
                var synthesizeSources = ToSource(readingTokens, setting).ToReadOnlyList();

                var handlerAudioData = new HitVoiceAudioData(synthesizeSources, readingTokens, setting, _settingSynchronizer, _commonOption, _synthesizer);
                yield return handlerAudioData;

                //Note メタデータ系、合成経路系の設定が変更になったら保持する
                var tmpLastOrDefault = synthesizeSources.LastOrDefault(x => x.SettingDiffAfter != null);
                // Example: if a group's sources carry diffs D1 then D2, the next group starts from
                // D2; a group with no non-null SettingDiffAfter leaves the setting unchanged.
                setting = tmpLastOrDefault?.SettingDiffAfter ?? setting;
            }
        }
    }

    /// <summary>
    /// The symbol dictionary splits first, then the word dictionary. With no tokenize option,
    /// block, end-of-line, break (200) and length (200) splitting all run, but newline splitting
    /// does not. With Override, each splitter runs only if its flag is set. Without Override, only
    /// Newline is optional.
    /// </summary>
    private IEnumerable<IReadOnlyList<ReadingToken>> Tokenize(ReadOnlyMemory<ReadingToken> tokens, TokenHandlerState state)
    {
        var dic = _dataStoreProvider.GetEntries();
        var sym = _dataStoreProvider.GetSymbolEntries();

        var source = tokens.ToEnumerable();
        source = source.SelectMany(x => SymbolDictionary(x, sym));
        source = source.SelectMany(x => Dictionary(x, dic));

        var tokenizeOption = state.GetTokenizeOption();
        if (tokenizeOption is null)
        {
            //分割データを作成
            source = source.SelectMany(x => x.TokenizeByBlock());
            source = source.SelectMany(x => x.TokenizeEolMultiLang());
            source = source.SelectMany(x => x.TokenizeByBreak(200));
            source = source.SelectMany(x => x.TokenizeByLength(200));
        }
        else
        {
            if (tokenizeOption.Override)
            {
                //分割データを作成
                if (tokenizeOption.Block)
                {
                    source = source.SelectMany(x => x.TokenizeByBlock());
                }

                if (tokenizeOption.Newline)
                {
                    source = source.SelectMany(x => x.TokenizeByNewline());
                }

                if (tokenizeOption.Eol)
                {
                    source = source.SelectMany(x => x.TokenizeEolMultiLang());
                }

                if (tokenizeOption.Break)
                {
                    source = source.SelectMany(x => x.TokenizeByBreak(200));
                }

                if (tokenizeOption.Length)
                {
                    source = source.SelectMany(x => x.TokenizeByLength(200));
                }
            }
            else
            {
                //分割データを作成
                source = source.SelectMany(x => x.TokenizeByBlock());

                if (tokenizeOption.Newline)
                {
                    source = source.SelectMany(x => x.TokenizeByNewline());
                }

                source = source.SelectMany(x => x.TokenizeEolMultiLang());
                source = source.SelectMany(x => x.TokenizeByBreak(200));
                source = source.SelectMany(x => x.TokenizeByLength(200));
            }
        }

        // Given to GroupContinue to decide whether current joins the list: a list closes after a
        // block end, an end of line, or a Japanese or English end of sentence.
        static bool CanAppend(ReadingToken current, IReadOnlyList<ReadingToken> list)
        {
            if (!list.Any())
            {
                // An empty list accepts any token, so each group starts with at least one token.
                return true;
            }

            var last = list[^1];
            if (last.IsBlockEnd || last.IsEnfOfLine || last.IsJapaneseEndOfSentence || last.IsEnglishEndOfSentence)
            {
                return false;
            }

            return true;
        }

        return source.GroupContinue(CanAppend);
    }

    /// <summary>
    /// Tags pass through unchanged; text is split at occurrences of each entry's Word using
    /// invariant-culture comparison, and every piece becomes a new ReadingToken.
    /// </summary>
    private static IEnumerable<ReadingToken> Dictionary(ReadingToken readingToken, IReadOnlyList<HitVoiceEntry> entries)
    {
        //再分割させない
        if (readingToken.IsTag)
        {
            yield return readingToken;
            yield break;
        }

        foreach (var x in readingToken.StringSegment.Tokenize(entries, x => x.Word, StringComparison.InvariantCulture))
        {
            yield return new ReadingToken(x);
        }
    }

    /// <summary>
    /// Same splitting as Dictionary but with symbol entries; Tokenize applies it first, so symbol
    /// words are separated before general words.
    /// </summary>
    private static IEnumerable<ReadingToken> SymbolDictionary(ReadingToken readingToken, IReadOnlyList<HitVoiceSymEntry> entries)
    {
        //再分割させない
        if (readingToken.IsTag)
        {
            yield return readingToken;
            yield break;
        }

        foreach (var x in readingToken.StringSegment.Tokenize(entries, x => x.Word, StringComparison.InvariantCulture))
        {
            yield return new ReadingToken(x);
        }
    }

    /// <summary>
    /// Sym and VK tags always belong to this engine. A voice-change tag belongs only if its trimmed
    /// value matches a known HitVoice voice. Any other engine-change tag type returns false.
    /// </summary>
    private bool IsMyEngineChangeToken(IEngineChangeTagToken engineChangeTagToken)
    {
        if (engineChangeTagToken is TagSym.Token)
        {
            return true;
        }

        if (engineChangeTagToken is TagVK.Token)
        {
            return true;
        }

        if (engineChangeTagToken is SvChangeToken svChangeToken)
        {
            var svChangeValue = svChangeToken.Value.Trim();
            if (_voiceProvider.HitVoiceInfos.Value.FirstOrDefault(x => x.Is(svChangeValue)) != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// diff is threaded through the loop: each listed tag updates it and its source carries the
    /// updated copy. Reassigning the parameter does not reach the caller, which instead reads
    /// SettingDiffAfter from the returned sources.
    /// </summary>
    private IEnumerable<HitVoiceSynthesizeSource> ToSource(IReadOnlyList<ReadingToken> tokens, HitVoiceSettingDiff diff)
    {
        foreach (var current in tokens)
        {
            switch (current.InnerToken)
            {
                case TagDown.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;

                case TagUp.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVA.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVB.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVE.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVF.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVI.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVK.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVL.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVN.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVP.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVS.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVT.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVU.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagVV.Token p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                case TagSym.Token p:
                    {
                        // Sym tags become a source built from their value and do not change diff.
                        yield return new HitVoiceSynthesizeSource(p.Value, p);
                    }
                    break;
                case SvChangeToken p:
                    {
                        diff = _synthesizer.UpdateSettingByToken(diff, p);
                        yield return new HitVoiceSynthesizeSource(p, diff);
                    }
                    break;
                default:
                    {
                        // Tags not listed above are dropped from synthesis entirely.
                        if (current.InnerToken is ITagToken)
                        {
                            continue;
                        }

                        // Plain text tokens become sources with no setting diff.
                        yield return new HitVoiceSynthesizeSource(current);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Resolves the voice Kind in priority order: IVoice in the state, Kind in the state, the
    /// exact-language map, the root-language map, the existing Kind if its voice speaks the state's
    /// language, then the provider's voice for that language. A missing setting starts as a new
    /// diff.
    /// </summary>
    private HitVoiceSettingDiff GetSetting(TokenHandlerState state)
    {
        var voiceSetting = state.GetSetting() ?? new HitVoiceSettingDiff();

        //IVoiceがあればそれを優先
        if (state.GetIVoice() is HitVoiceInfo iVoice)
        {
            // with produces a copy, so the setting stored in the state keeps its own Kind.
            return voiceSetting with { Kind = iVoice.Kind };
        }

        //音声IDがあればそれを優先
        if (state.GetKind() is { } voiceId)
        {
            return voiceSetting with { Kind = voiceId };
        }

        //言語辞書
        if (state.GetLanguage() is { } language)
        {
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var voice1))
            {
                if (_voiceProvider.GetVoice(voice1) is { } iVoice1)
                {
                    return voiceSetting with { Kind = iVoice1.Kind };
                }
            }

            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var voice2))
            {
                if (_voiceProvider.GetVoice(voice2) is { } iVoice2)
                {
                    return voiceSetting with { Kind = iVoice2.Kind };
                }
            }

            // The existing Kind is kept only when its voice's language matches; otherwise the
            // provider's voice for the language replaces it, if there is one.
            if (voiceSetting.Kind is { } tmpVoiceId)
            {
                if (_voiceProvider.GetVoice(tmpVoiceId) is { } info)
                {
                    if (info.Language.LanguageEquals(language))
                    {
                        return voiceSetting;
                    }
                }
            }

            if (_voiceProvider.GetVoice(language) is { } voice)
            {
                return voiceSetting with { Kind = voice.Kind };
            }
        }

        // No rule applied, so the setting is returned with its Kind as it was, possibly unset.
        return voiceSetting;
    }
}
