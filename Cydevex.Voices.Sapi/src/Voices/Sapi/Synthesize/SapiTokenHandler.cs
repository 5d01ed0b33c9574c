/*
 * Routes reading tokens to the SAPI voice engine. GetPriority scores whether this handler should
 * take a token. UpdateState writes voice, speed and volume tag changes into the shared
 * TokenHandlerState. GetRange cuts the token run at the next foreign engine change or terminating
 * metadata tag. Handle splits that range into chunks and yields one SapiAudioData per chunk,
 * starting from the setting GetSetting resolves and carrying each chunk's last setting change into
 * the next. Every voice lookup goes through the SapiVoices list or GetVoice of the registry.
 */
using System.Runtime.Serialization;
using CommunityToolkit.Mvvm.DependencyInjection;
using DotNext;
using DotNext.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Cydevex.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Sapi.Setting;
using Cydevex.Voices.Sapi.Voice;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using ZLogger;

namespace Cydevex.Voices.Sapi.Synthesize;

[Logging("StaticLogger", "_logger")]
public sealed partial class SapiTokenHandler : IAudioTokenHandler
{
    public SapiTokenHandler(
        SapiVoiceRegistry voiceRegistry,
        ITagFunctionLock tagFunctionLock,
        IOptionsMonitor<SapiSetting> settingOwner,
        SapiSynthesizer sapiSynthesizer,
        IOptionsMonitor<VoiceOption> commonOption,
        LanguageVoiceProvider languageVoiceProvider)
    {
        _voiceRegistry = voiceRegistry;
        _tagFunctionLock = tagFunctionLock;
        _settingOwner = settingOwner;
        _sapiSynthesizer = sapiSynthesizer;
        _commonOption = commonOption;
        LanguageVoiceProvider = languageVoiceProvider;
    }

    private LanguageVoiceProvider LanguageVoiceProvider { get; }

    public VoiceKind EngineType => VoiceKind.Sapi;

    /// <inheritdoc />
    public int GetPriority(ReadingToken token, TokenHandlerState state)
    {
        // HasVoice tests whether any registered SAPI voice matches the id; EngineEquals compares a
        // configured engine name with the same literal that state.GetEngine is checked against
        // below.
        bool HasVoice(string voiceId) => _voiceRegistry.SapiVoices.Value.Any(x => x.Is(voiceId));

        bool EngineEquals(string engine) => engine.Equals("SAPI音声");

        // With no registered SAPI voices the handler refuses every token, engine change tags
        // included.
        if (!Available)
            return PriorityConst.Unable;
        if (token.InnerToken is IMetaDataTagToken)
            return PriorityConst.Unable;
        // An engine change tag is claimed only when it names a registered SAPI voice; any other
        // engine change gets SilenceLevel rather than Unable.
        if (token.InnerToken is IEngineChangeTagToken engineChange)
        {
            if (IsMyEngineChangeToken(engineChange))
                return PriorityConst.Customer;
            return PriorityConst.SilenceLevel;
        }

        // Once the state already holds a SapiVoice or names this engine, following tokens stay
        // here at Customer priority.
        if (state.GetIVoice() is SapiVoice) return PriorityConst.Customer;
        if (state.GetEngine() == "SAPI音声") return PriorityConst.Customer;

        // Checks run in order: a voice mapped to the exact language, then a voice mapped to its
        // root language, both only if the registry has that voice, then the configured engine
        // names.
        var language = state.GetLanguage();
        if (language != null)
        {
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var lanVv) && HasVoice(lanVv))
                return PriorityConst.AudioVoiceByLanguageSpec;
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var lanV) && HasVoice(lanV))
                return PriorityConst.AudioVoiceByLanguageRoot;
            // The else-if belongs to this combined condition, so a Japanese language whose
            // JapaneseEngine is blank falls through to the NoJapaneseEngine check.
            if (language.LanguageEquals(Iso639.ja) && VoiceOption.JapaneseEngine.IsNotNullOrWhiteSpace())
            {
                if (EngineEquals(VoiceOption.JapaneseEngine))
                    return PriorityConst.EngineByLanguage;
            }
            else if (VoiceOption.NoJapaneseEngine.IsNotNullOrWhiteSpace()
                     && EngineEquals(VoiceOption.NoJapaneseEngine))
            {
                return PriorityConst.EngineByLanguage;
            }
        }
        else
        {
            // Without a language, only AnyLanguageEngine is consulted, and this branch returns a
            // fixed literal priority instead of a PriorityConst value.
            if (VoiceOption.AnyLanguageEngine.IsNotNullOrWhiteSpace() && EngineEquals(VoiceOption.AnyLanguageEngine))
                return 0x40100000;
        }

        return PriorityConst.SilenceVariable;
    }

    /// <inheritdoc />
    public void UpdateState(ReadingToken token, TokenHandlerState state)
    {
        // While the tag function lock reports unavailable, tags leave the state untouched.
        if (!_tagFunctionLock.Available.Value) return;
        // A missing setting starts from defaults; each change uses a record 'with' copy so only
        // one field changes and the rest carry over.
        var setting = state.GetSapiSetting() ?? new();

        void UpdateVoiceSetting(string? voiceName)
        {
            // An unknown voice name changes neither the current voice nor the setting.
            var voice = _voiceRegistry.SapiVoices.Value.FirstOrDefault(x => x.Is(voiceName));
            if (voice == null) return;
            state.SetIVoice(voice);
            state.SetSapiSetting(setting with { Voice = voice.Id });
            _logger.OnTrace()?.ZLogTrace($"SAPI音声設定更新", state.GetSapiSetting());
        }

        // Only voice, speed and volume tags are handled; every other token leaves the state as is.
        switch (token.InnerToken)
        {
            case TagSvChange.Token svChange:
                UpdateVoiceSetting(svChange.Value.Trim());
                break;
            case TagSvs.Token svs:
                state.SetSapiSetting(setting with { Speed = svs.Value });
                _logger.OnTrace()?.ZLogTrace($"SAPI音声設定更新", state.GetSapiSetting());
                break;
            case TagSvv.Token svv:
                state.SetSapiSetting(setting with { Volume = svv.Value });
                _logger.OnTrace()?.ZLogTrace($"SAPI音声設定更新", state.GetSapiSetting());
                break;
        }
    }


    /// <inheritdoc />
    public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state)
    {
        // A range ends before a tag that switches to another engine or before End, Eof or Restart
        // metadata; an engine change naming a SAPI voice does not end it.
        bool IsEnd(ReadingToken next)
        {
            if (next.InnerToken is not ITagToken tag) return false;
            if (tag is IEngineChangeTagToken eng) return !IsMyEngineChangeToken(eng);
            if (tag is IMetaDataTagToken { Kind: MeteDataKind.End
                or MeteDataKind.Eof or MeteDataKind.Restart }) return true;
            return false;
        }

        if (source.IsEmpty) return source;
        for (var index = 0; index < source.Length; index++)
        {
            // The first token is never tested, so non-empty input always gives a non-empty range.
            // Example: [A, B, End metadata, C] gives [A, B], and [End metadata, A] gives the whole
            // source.
            if (index == 0) continue;
            var token = source.Span[index];
            if (IsEnd(token)) return source[..index];
        }

        return source;
    }

    /// <inheritdoc />
    public IAsyncEnumerable<IAudioData> Handle(ReadOnlyMemory<ReadingToken> range, TokenHandlerState state,
        CancellationToken cancellationToken)
    {
        // Runs lazily: chunks and their sources are built only as the returned sequence is
        // enumerated, and GetSetting reads the state at that point.
        IEnumerable<IAudioData> CreateAudioData()
        {
            var chunks = Tokenize(range, state);
            var setting = GetSetting(state);
            foreach (var chunk in chunks)
            {
                // ToArray lets the same sources go to SapiAudioData and then be scanned for the
                // last setting.
                var sources = ToSynthesizeSource(chunk, setting).ToArray();
                var audioData = new SapiAudioData(sources, chunk, setting, _settingOwner, _commonOption, _sapiSynthesizer);
                yield return audioData;
                // The next chunk starts from the last voice, speed or volume set inside this one;
                // a chunk without setting sources keeps the previous setting.
                setting = sources.LastOrDefault(x => x.IsSetting)?.Setting ?? setting;
            }
        }

        // Wraps the synchronous iterator as an async sequence.
        return CreateAudioData().ToAsyncEnumerable();
    }

    /// <summary>
    /// このエンジンのエンジン変更タグトークンか判定します。
    /// </summary>
    private bool IsMyEngineChangeToken(IEngineChangeTagToken engineChangeTagToken)
    {
        // Only a voice change tag whose trimmed value matches a registered SAPI voice counts; all
        // other engine change tags return false.
        if (engineChangeTagToken is TagSvChange.Token svChange)
        {
            var change = svChange.Value.Trim();
            return _voiceRegistry.SapiVoices.Value.FirstOrDefault(x => x.Is(change)) != null;
        }

        return false;
    }


    /// <summary>
    /// <see cref="ReadingToken"/>を<see cref="SapiSynthesizeSource"/>に変換します。
    /// </summary>
    private IEnumerable<SapiSynthesizeSource> ToSynthesizeSource(IEnumerable<ReadingToken> tokens,
        SapiSettingDiff initialSetting)
    {
        // The setting accumulates across tokens, and each voice, speed or volume tag yields a
        // source holding the full accumulated setting; an unknown voice name still yields one with
        // the setting unchanged.
        var setting = initialSetting;
        foreach (var token in tokens)
        {
            switch (token.InnerToken)
            {
                case TagSvChange.Token svChange:
                    var change = svChange.Value.Trim();
                    var voice = _voiceRegistry.SapiVoices.Value.FirstOrDefault(x => x.Is(change));
                    if (voice != null)
                        setting = setting with { Voice = voice.Id };
                    yield return new(setting);
                    break;
                case TagSvs.Token svs:
                    setting = setting with { Speed = svs.Value };
                    yield return new(setting);
                    break;
                case TagSvv.Token svv:
                    setting = setting with { Volume = svv.Value };
                    yield return new(setting);
                    break;
                // Tags not handled above produce no source.
                case ITagToken:
                    continue;
                default:
                    // A plain token whose segment value is null yields nothing.
                    if (token.StringSegment.Value is { } text)
                        yield return new(text);
                    break;
            }
        }
    }

    /// <summary>
    /// <see cref="ReadingToken"/>をブロックやイベント等の単位でチャンクに分割します。
    /// </summary>
    private IEnumerable<IReadOnlyList<ReadingToken>> Tokenize(ReadOnlyMemory<ReadingToken> tokens,
        TokenHandlerState state)
    {
        // Each stage splits every token into smaller ones. Without an option, block,
        // multi-language end-of-line and break-at-200 run. Override enables each splitter only by
        // its flag; otherwise block, end-of-line and break always run and newline and length are
        // added by flag.
        var padded = tokens.ToEnumerable();
        var option = state.GetTokenizeOption();
        if (option == null)
        {
            padded = padded.SelectMany(x => x.TokenizeByBlock())
                .SelectMany(x => x.TokenizeEolMultiLang())
                .SelectMany(x => x.TokenizeByBreak(200));
        }
        else if (option.Override)
        {
            padded = option.Block ? padded.SelectMany(x => x.TokenizeByBlock()) : padded;
            padded = option.Newline ? padded.SelectMany(x => x.TokenizeByNewline()) : padded;
            padded = option.Eol ? padded.SelectMany(x => x.TokenizeEolMultiLang()) : padded;
            padded = option.Break ? padded.SelectMany(x => x.TokenizeByBreak(200)) : padded;
            padded = option.Length ? padded.SelectMany(x => x.TokenizeByLength(200)) : padded;
        }
        else
        {
            padded = padded.SelectMany(x => x.TokenizeByBlock());
            padded = option.Newline ? padded.SelectMany(x => x.TokenizeByNewline()) : padded;
            padded = padded.SelectMany(x => x.TokenizeEolMultiLang());
            padded = padded.SelectMany(x => x.TokenizeByBreak(200));
            padded = option.Length ? padded.SelectMany(x => x.TokenizeByLength(200)) : padded;
        }

        // Returns true for an empty list and false when the list's last token ends a block, a
        // line, or a Japanese or English sentence; GroupContinue uses this to group the split
        // tokens into chunks.
        static bool Extend(ReadingToken current, IReadOnlyList<ReadingToken> list)
        {
            if (list.Count == 0) return true;
            var last = list[^1];
            if (last.IsBlockEnd || last.IsEnfOfLine || last.IsJapaneseEndOfSentence || last.IsEnglishEndOfSentence)
                return false;
            return true;
        }

        return padded.GroupContinue(Extend);
    }

    /// <summary>
    /// <see cref="TokenHandlerState"/>から<see cref="SapiSettingDiff"/>を取得する。
    /// </summary>
    private SapiSettingDiff GetSetting(TokenHandlerState state)
    {
        // A SapiVoice already in the state wins over any language lookup, keeping the stored speed
        // and volume.
        var detail = state.GetSapiSetting() ?? new();
        if (state.GetIVoice() is SapiVoice ivoice)
            return detail with { Voice = ivoice.Id };
        var language = state.GetLanguage();
        if (language != null)
        {
            // Language mappings apply only when the registry resolves the mapped id; otherwise the
            // lookup moves on to the root language.
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var lanVv))
            {
                var vLan = _voiceRegistry.GetVoice(lanVv);
                if (vLan != null)
                    return detail with { Voice = vLan.Id };
            }

            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var lanV))
            {
                var v = _voiceRegistry.GetVoice(lanV);
                if (v != null)
                    return detail with { Voice = v.Id };
            }

            // An already set voice is kept only if it speaks the requested language; otherwise the
            // registry's voice for that language replaces it, and if there is none the old voice
            // stays.
            if (detail.Voice != null)
            {
                var voice = _voiceRegistry.GetVoice(detail.Voice);
                if (voice != null && voice.Language.LanguageEquals(language)) return detail;
            }

            var neV = _voiceRegistry.GetVoice(language);
            if (neV != null)
                detail = detail with { Voice = neV.Id };
        }

        return detail;
    }

    /// <summary>
    /// True when at least one SAPI voice is registered; GetPriority checks it first.
    /// </summary>
    private bool Available => _voiceRegistry.SapiVoices.Value.Any();

    /// <summary>
    /// Excluded from data contract serialization.
    /// </summary>
    [IgnoreDataMember]
    private readonly ILogger<SapiTokenHandler> _logger = LogManager.CreateLogger<SapiTokenHandler>();

    /// <summary>
    /// Reads the current option value on each access, so option changes affect the next GetPriority
    /// call.
    /// </summary>
    private VoiceOption VoiceOption => _commonOption.CurrentValue;
}
