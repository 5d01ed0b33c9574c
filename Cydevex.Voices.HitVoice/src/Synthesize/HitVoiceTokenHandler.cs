/*
 * Decides whether this voice engine handles a reading token, and turns a run of tokens into audio
 * data for it. GetPriority scores each token against the installed voices, the current state and
 * the configured engines. UpdateState writes voice kind, voice and setting into the shared
 * TokenHandlerState, and GetSetting in Handle reads them back to choose the starting voice kind.
 * GetRange cuts a range that stops at the next foreign engine change or at comment, SAPI or mute
 * metadata. Handle runs that range through the dictionaries and splitters, groups it into
 * sentences and yields one audio item per group, carrying the setting diff from group to group.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokenizers;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Logging;
using Microsoft.Extensions.Options;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.HitVoice.Symbol;
using Cydevex.Voices.HitVoice.Tags.TagDown;
using Cydevex.Voices.HitVoice.Tags.TagUp;
using Cydevex.Voices.HitVoice.Tags.TagVA;
using Cydevex.Voices.HitVoice.Tags.TagVB;
using Cydevex.Voices.HitVoice.Tags.TagVE;
using Cydevex.Voices.HitVoice.Tags.TagVF;
using Cydevex.Voices.HitVoice.Tags.TagVI;
using Cydevex.Voices.HitVoice.Tags.TagVK;
using Cydevex.Voices.HitVoice.Tags.TagVL;
using Cydevex.Voices.HitVoice.Tags.TagVN;
using Cydevex.Voices.HitVoice.Tags.TagVP;
using Cydevex.Voices.HitVoice.Tags.TagVS;
using Cydevex.Voices.HitVoice.Tags.TagVT;
using Cydevex.Voices.HitVoice.Tags.TagVU;
using Cydevex.Voices.HitVoice.Tags.TagVV;
using Cydevex.Voices.HitVoice.Tags.TagSym;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Tags.TagSvChange;
using Cydevex.Voices.TokenHandlers;
using ZLogger;

namespace Cydevex.Voices.HitVoice.Synthesize;

[Logging("StaticLogger", "_logger")]
public sealed partial class HitVoiceTokenHandler : IAudioTokenHandler
{
    /// <summary>
    /// When IgnoreTag is set, UpdateState returns without touching the state.
    /// </summary>
    private readonly ITagFunctionLock _tagFunctionLock;
    /// <summary>
    /// Not read here; it is handed to each HitVoiceAudioData.
    /// </summary>
    private readonly IOptionsMonitor<HitVoiceSetting> _settingSynchronizer;
    /// <summary>
    /// Every installed-voice check goes through this: Available, HasVoice and IsMyEngineChangeToken
    /// scan HitVoiceInfos, and voice lookups by id or language use GetVoice.
    /// </summary>
    private readonly HitVoiceSynthesizeSystem _hitVoiceSynthesizer;
    /// <summary>
    /// Folds a tag token into a HitVoiceSettingDiff; UpdateState and ToSource both use it.
    /// </summary>
    private readonly HitVoiceSynthesizer _synthesizer;
    private readonly IOptionsMonitor<VoiceOption> _commonOption;
    /// <summary>
    /// Tokenize reads word and symbol entries from this again on each call.
    /// </summary>
    private readonly HitVoiceDataStoreProvider _dataStoreProvider;
    private readonly SapiDataStoreProvider _sapiDataStoreProvider;
    private readonly MuteDataStoreProvider _muteDataStoreProvider;

    [IgnoreDataMember]
    private readonly ILogger<HitVoiceTokenHandler> _logger = LogManager.CreateLogger<HitVoiceTokenHandler>();

    public HitVoiceTokenHandler(
        ITagFunctionLock tagFunctionLock,
        IOptionsMonitor<HitVoiceSetting> settingSynchronizer,
        HitVoiceSynthesizeSystem hitVoiceSynthesizer,
        HitVoiceSynthesizer synthesizer,
        IOptionsMonitor<VoiceOption> commonOption,
        HitVoiceDataStoreProvider dataStoreProvider,
        SapiDataStoreProvider sapiDataStoreProvider,
        MuteDataStoreProvider muteDataStoreProvider,
        LanguageVoiceProvider languageVoiceProvider)
    {
        _tagFunctionLock = tagFunctionLock;
        _settingSynchronizer = settingSynchronizer;
        _hitVoiceSynthesizer = hitVoiceSynthesizer;
        _synthesizer = synthesizer;
        _commonOption = commonOption;
        _dataStoreProvider = dataStoreProvider;
        _sapiDataStoreProvider = sapiDataStoreProvider;
        _muteDataStoreProvider = muteDataStoreProvider;
        LanguageVoiceProvider = languageVoiceProvider;
    }

    /// <summary>
    /// With no installed voices, GetPriority returns -1 for every token.
    /// </summary>
    private bool Available => _hitVoiceSynthesizer.HitVoiceInfos.Value.Any();

    /// <summary>
    /// CurrentValue is read on each access, so option changes take effect on the next call.
    /// </summary>
    private VoiceOption VoiceOption => _commonOption.CurrentValue;

    private LanguageVoiceProvider LanguageVoiceProvider { get; }

    /// <summary>
    /// Checks run in a fixed order and the first match wins: unavailable or metadata gives -1; an
    /// engine-change tag gives a high value if it is ours and a low one if not; then the current
    /// voice, the engine name, the language mappings and the configured engines; anything else gets
    /// the lowest non-negative value, 4194304.
    /// </summary>
    public int GetPriority(ReadingToken token, TokenHandlerState state)
    {
        // Exact match against four engine names; the pattern further down lists only the first
        // three, so the last name counts only through the configured engine options.
        static bool EngineEquals(string engine)
        {
            return engine.Equals("法人向け超高品質日本語音声")
                   || engine.Equals("法人向け高品質日本語音声")
                   || engine.Equals("法人向け日本語音声")
                   || engine.Equals("日本語音声");
        }

        if (!Available)
        {
            return -1;
        }

        if (token.InnerToken is IMetaDataTagToken)
        {
            return -1;
        }

        // A foreign engine change still returns 8388608, which is above the 4194304 fallback.
        if (token.InnerToken is IEngineChangeTagToken changeTagToken)
        {
            if (IsMyEngineChangeToken(changeTagToken))
            {
                return 1879048192;
            }

            return 8388608;
        }

        // True when any installed voice reports Is for the given id.
        bool HasVoice(string voiceId)
        {
            return _hitVoiceSynthesizer.HitVoiceInfos.Value
                .Any(x => x.Is(voiceId));
        }

        // A voice already chosen from this engine claims the token outright.
        if (state.GetIVoice() is HitVoiceInfo)
        {
            return 1879048192;
        }

        var engine = state.GetEngine();
        if (engine is "法人向け超高品質日本語音声" or "法人向け高品質日本語音声" or "法人向け日本語音声")
        {
            return 1879048192;
        }

        // An exact language mapping to an installed voice (1080033280) outranks a mapping of
        // language.GetRoot() (1078984704), which outranks a matching configured engine
        // (1077936128).
        var language = state.GetLanguage();
        if (language is not null)
        {
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var enUsVoice)
                && HasVoice(enUsVoice))
            {
                return 1080033280;
            }

            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var enVoice)
                && HasVoice(enVoice))
            {
                return 1078984704;
            }

            // The else branch is taken for every non-Japanese language and also for Japanese when
            // JapaneseEngine is blank, so NoJapaneseEngine then decides. If JapaneseEngine is set
            // but does not match, the method falls through to 4194304.
            if (language.LanguageEquals(Iso639.ja) && VoiceOption.JapaneseEngine.IsNotNullOrWhiteSpace())
            {
                if (EngineEquals(VoiceOption.JapaneseEngine))
                {
                    return 1077936128;
                }
            }
            else if (VoiceOption.NoJapaneseEngine.IsNotNullOrWhiteSpace()
                     && EngineEquals(VoiceOption.NoJapaneseEngine))
            {
                return 1077936128;
            }
        }
        else
        {
            // With no language in the state, only AnyLanguageEngine is consulted, at a slightly
            // lower value than the language-based matches.
            if (VoiceOption.AnyLanguageEngine.IsNotNullOrWhiteSpace()
                && EngineEquals(VoiceOption.AnyLanguageEngine))
            {
                return 1074790400;
            }
        }

        return 4194304;
    }

    /// <summary>
    /// Voice tags switch the state's kind and voice, and then every token, text included, is folded
    /// into the state's setting.
    /// </summary>
    public void UpdateState(ReadingToken token, TokenHandlerState state)
    {
        if (_tagFunctionLock.IgnoreTag.Value)
        {
            return;
        }

        // Read before any change, so the new setting is built from the diff as it was when the
        // call began.
        var diff = state.GetSetting();

        // The tag value is used as a voice id; an unknown id leaves kind and voice unchanged.
        if (token.InnerToken is TagVK.Token vkToken)
        {
            if (_hitVoiceSynthesizer.GetVoice(vkToken.Value) is { } voice)
            {
                state.SetKind(voice.Id);
                state.SetIVoice(voice);
                _logger.OnTrace()?.ZLogTraceWithPayload(voice, "法人向け音声使用");
            }
        }

        // The value is trimmed before lookup, matching IsMyEngineChangeToken.
        if (token.InnerToken is TagSvChange.Token svChangeTagToken)
        {
            if (_hitVoiceSynthesizer.GetVoice(svChangeTagToken.Value.Trim()) is { } voice)
            {
                state.SetKind(voice.Id);
                state.SetIVoice(voice);
                _logger.OnTrace()?.ZLogTraceWithPayload(voice, "法人向け音声使用");
            }

            // Runs after the lookup by name, so for "JPN" the parameterless GetVoice() result
            // replaces any voice found by that name.
            if (svChangeTagToken.Value.Trim() == "JPN")
            {
                if (_hitVoiceSynthesizer.GetVoice() is { } jaVoice)
                {
                    state.SetKind(jaVoice.Id);
                    state.SetIVoice(jaVoice);
                    _logger.OnTrace()?.ZLogTraceWithPayload(jaVoice, "法人向け音声使用");
                }
            }
        }

        state.SetSetting(_synthesizer.UpdateSettingByToken(diff, token.InnerToken));
    }

    /// <summary>
    /// Returns a non-empty prefix of the source for Handle, or the source itself when it is empty.
    /// </summary>
    public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state)
    {
        // A change to another engine ends the range, while our own change tags stay in it;
        // comment, SAPI and mute metadata end it; Meta and unknown kinds do not.
        bool IsEnd(ReadingToken next)
        {
            if (next.InnerToken is ITagToken tagToken)
            {
                switch (tagToken)
                {
                    case IEngineChangeTagToken changeTagToken:
                        return !IsMyEngineChangeToken(changeTagToken);
                    case IMetaDataTagToken metaDataTagToken:
                        return metaDataTagToken.Kind switch
                        {
                            MeteDataKind.Meta => false,
                            MeteDataKind.Comment => true,
                            MeteDataKind.Sapi => true,
                            MeteDataKind.Mute => true,
                            _ => false
                        };
                }
            }

            return false;
        }

        // Handle reads range.Span[0], so it needs the non-empty range this normally returns.
        if (source.IsEmpty)
        {
            return source;
        }

        // A VA tag is always a range of its own, which Handle turns into a single VaAudioData.
        if (source.Span[0].InnerToken is TagVA.Token)
        {
            return source[..1];
        }

        // Index 0 is skipped so the first token is always included, even if it would end a range.
        // For example, [text, comment, text] gives [text], and [comment, text] gives the whole
        // source.
        for (var index = 0; index < source.Length; index++)
        {
            if (index == 0)
            {
                continue;
            }

            var next = source.Span[index];
            if (IsEnd(next))
            {
                return source[..index];
            }
        }

        // No ending token was found, so the whole source is the range.
        return source;
    }

    /// <summary>
    /// The first token must exist. A VA tag yields one item for the whole range; otherwise one
    /// HitVoiceAudioData is yielded per sentence group.
    /// </summary>
    public async IAsyncEnumerable<IAudioData> Handle(
        ReadOnlyMemory<ReadingToken> range,
        TokenHandlerState state,
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
    {
        if (range.Span[0].InnerToken is TagVA.Token saveFileToken)
        {
            // The VA value becomes a TimeSpan, and the whole range is passed along as a list.
            yield return new VaAudioData(TagVA.ValueToTimeSpan(saveFileToken.Value), range.ToReadOnlyList());
            yield break;
        }

        var tokenized = Tokenize(range);

        // The starting diff comes from the state, with the voice kind chosen by GetSetting.
        var settingDiff = GetSetting(state);
        foreach (var tokens in tokenized)
        {
            // The sources are built once into a list, so the audio item and the scan below see the
            // same items.
            var source = ToSource(tokens, settingDiff).ToReadOnlyList();
            yield return new HitVoiceAudioData(
                source,
                tokens,
                settingDiff,
                _settingSynchronizer,
                _commonOption,
                _synthesizer);
            // The next group starts from the last source that carries a diff; a group with none,
            // such as plain text only, passes the current diff on unchanged.
            settingDiff = source.LastOrDefault(x => x.SettingDiffAfter is not null)?.SettingDiffAfter ?? settingDiff;
        }
    }

    /// <summary>
    /// Symbol entries are applied before word entries, so the word pass works on the pieces the
    /// symbol pass produced. The result is then split by block, language, break and length (both
    /// with 200) and grouped with CanAppend. The chain is lazy and runs as Handle enumerates it.
    /// </summary>
    private IEnumerable<IReadOnlyList<ReadingToken>> Tokenize(ReadOnlyMemory<ReadingToken> tokens)
    {
        var dic = _dataStoreProvider.GetEntries();
        var sym = _dataStoreProvider.GetSymbolEntries();
        var tokenized = tokens
            .ToEnumerable()
            .SelectMany(x => SymbolDictionary(x, sym))
            .SelectMany(x => Dictionary(x, dic))
            .SelectMany(x => x.TokenizeByBlock())
            .SelectMany(x => x.TokenizeByLanguage())
            .SelectMany(x => x.TokenizeByBreak(200))
            .SelectMany(x => x.TokenizeByLength(200))
            .GroupContinue(CanAppend);

        // A token joins the current list unless the list's last token ends a block, a line, or a
        // Japanese or English sentence. An empty list accepts any token, so "A." then "B" become
        // the groups [A.] and [B].
        bool CanAppend(ReadingToken current, IReadOnlyList<ReadingToken> list)
        {
            if (list.Count == 0)
            {
                return true;
            }

            var prev = list[^1];
            if (prev.IsBlockEnd
                || prev.IsEnfOfLine
                || prev.IsJapaneseEndOfSentence
                || prev.IsEnglishEndOfSentence)
            {
                return false;
            }

            return true;
        }

        return tokenized;
    }

    /// <summary>
    /// Tags pass through unchanged; text is split on entries matched by Word, and each piece
    /// becomes a new ReadingToken.
    /// </summary>
    private static IEnumerable<ReadingToken> Dictionary(ReadingToken readingToken, IReadOnlyList<HitVoiceEntry> entries)
    {
        if (readingToken.IsTag)
        {
            yield return readingToken;
            yield break;
        }

        var matches = readingToken.StringSegment.Tokenize(entries, x => x.Word);
        foreach (var match in matches)
        {
            yield return new ReadingToken(match);
        }
    }

    /// <summary>
    /// Same as Dictionary, but with symbol entries.
    /// </summary>
    private static IEnumerable<ReadingToken> SymbolDictionary(ReadingToken readingToken,
        IReadOnlyList<HitVoiceSymEntry> entries)
    {
        if (readingToken.IsTag)
        {
            yield return readingToken;
            yield break;
        }

        var matches = readingToken.StringSegment.Tokenize(entries, x => x.Word);
        foreach (var match in matches)
        {
            yield return new ReadingToken(match);
        }
    }

    /// <summary>
    /// Sym and VK tags always count as ours, even when a VK value names no installed voice. An
    /// SvChange tag counts only when its trimmed value matches an installed voice, so "JPN" counts
    /// only if some voice reports Is for it.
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

        if (engineChangeTagToken is TagSvChange.Token svChange)
        {
            var svChangeValue = svChange.Value.Trim();
            if (_hitVoiceSynthesizer.HitVoiceInfos.Value.FirstOrDefault(x => x.Is(svChangeValue)) is not null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The diff is threaded through the tokens: each listed tag updates it, and its source carries
    /// the diff as it stands after that update, which Handle reads as SettingDiffAfter.
    /// </summary>
    private IEnumerable<HitVoiceSynthesizeSource> ToSource(IReadOnlyList<ReadingToken> tokens,
        HitVoiceSettingDiff diff)
    {
        foreach (var token in tokens)
        {
            switch (token.InnerToken)
            {
                case TagDown.Token downToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, downToken);
                    yield return new HitVoiceSynthesizeSource(downToken, diff);
                    break;
                }
                case TagUp.Token upToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, upToken);
                    yield return new HitVoiceSynthesizeSource(upToken, diff);
                    break;
                }
                case TagVA.Token vaToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, vaToken);
                    yield return new HitVoiceSynthesizeSource(vaToken, diff);
                    break;
                }
                case TagVB.Token vbToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, vbToken);
                    yield return new HitVoiceSynthesizeSource(vbToken, diff);
                    break;
                }
                case TagVE.Token veToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, veToken);
                    yield return new HitVoiceSynthesizeSource(veToken, diff);
                    break;
                }
                case TagVF.Token vfToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, vfToken);
                    yield return new HitVoiceSynthesizeSource(vfToken, diff);
                    break;
                }
                case TagVI.Token viToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, viToken);
                    yield return new HitVoiceSynthesizeSource(viToken, diff);
                    break;
                }
                case TagVK.Token vkToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, vkToken);
                    yield return new HitVoiceSynthesizeSource(vkToken, diff);
                    break;
                }
                case TagVL.Token vlToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, vlToken);
                    yield return new HitVoiceSynthesizeSource(vlToken, diff);
                    break;
                }
                case TagVN.Token vnToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, vnToken);
                    yield return new HitVoiceSynthesizeSource(vnToken, diff);
                    break;
                }
                case TagVP.Token vpToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, vpToken);
                    yield return new HitVoiceSynthesizeSource(vpToken, diff);
                    break;
                }
                case TagVS.Token vsToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, vsToken);
                    yield return new HitVoiceSynthesizeSource(vsToken, diff);
                    break;
                }
                case TagVT.Token vtToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, vtToken);
                    yield return new HitVoiceSynthesizeSource(vtToken, diff);
                    break;
                }
                case TagVU.Token vuToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, vuToken);
                    yield return new HitVoiceSynthesizeSource(vuToken, diff);
                    break;
                }
                case TagVV.Token vvToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, vvToken);
                    yield return new HitVoiceSynthesizeSource(vvToken, diff);
                    break;
                }
                case TagSym.Token symToken:
                {
                    // The symbol's value becomes its own source without a setting update, so the
                    // diff is not changed here.
                    yield return new HitVoiceSynthesizeSource(symToken.Value, symToken);
                    break;
                }
                case TagSvChange.Token svToken:
                {
                    diff = _synthesizer.UpdateSettingByToken(diff, svToken);
                    yield return new HitVoiceSynthesizeSource(svToken, diff);
                    break;
                }
                // The continue moves on to the next token, so any other tag type produces no
                // source.
                case ITagToken:
                {
                    continue;
                }
                default:
                {
                    // Plain text becomes a source with no diff attached.
                    yield return new HitVoiceSynthesizeSource(token);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Picks the voice kind in order: the state's current voice, then the state's kind, then the
    /// exact language mapping, then the mapping of language.GetRoot(). After that, the diff's own
    /// kind is kept if its voice speaks the language, and failing that a voice is looked up by
    /// language. If nothing matches, the diff is returned unchanged.
    /// </summary>
    private HitVoiceSettingDiff GetSetting(TokenHandlerState state)
    {
        // With no setting in the state, a fresh default diff is the starting point.
        var diff = (state.GetSetting() ?? new HitVoiceSettingDiff());
        if (state.GetIVoice() is HitVoiceInfo hitVoiceInfo)
        {
            return diff with { Kind = hitVoiceInfo.Kind };
        }

        if (state.GetKind() is { } kind)
        {
            return diff with { Kind = kind };
        }

        var language = state.GetLanguage();
        if (language is not null)
        {
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var enUsVoice))
            {
                if (_hitVoiceSynthesizer.GetVoice(enUsVoice) is { } hitVoice)
                {
                    return diff with { Kind = hitVoice.Kind };
                }
            }

            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var enVoice))
            {
                if (_hitVoiceSynthesizer.GetVoice(enVoice) is { } hitVoice)
                {
                    return diff with { Kind = hitVoice.Kind };
                }
            }

            // An existing kind is kept only when its voice is installed and its language equals
            // the requested one.
            if (diff.Kind is { } kindId
                && _hitVoiceSynthesizer.GetVoice(kindId) is { } hitVoice1
                && hitVoice1.Language.LanguageEquals(language))
            {
                return diff;
            }

            // Falls back to a voice looked up by the language itself, through the GetVoice
            // overload that takes a language.
            if (_hitVoiceSynthesizer.GetVoice(language) is { } hitVoice2)
            {
                return diff with { Kind = hitVoice2.Kind };
            }
        }

        return diff;
    }
}
