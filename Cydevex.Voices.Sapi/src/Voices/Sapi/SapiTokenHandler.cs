/*
 * Lets SAPI voices take part in a token-handler pipeline that reads tokens aloud. GetPriority bids
 * for a token using the installed SAPI voices, engine-change tags, the voice, engine or language
 * already held in the TokenHandlerState, and the configured engine options. UpdateState writes
 * voice, speed and volume tags into that shared state as SapiSettingDiff copies made with `with`.
 * GetRange picks the slice of tokens to take. Handle splits that slice into sentence-like groups
 * and yields one SapiAudioData per group, carrying the voice, speed and volume setting from one
 * group to the next.
 */
using System.Runtime.CompilerServices;
using System.Linq;
using System.Runtime.Serialization;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Cydevex.Extensions;
using Cydevex.Extensions.Audio;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Sapi.Synthesize;
using Cydevex.Voices.Sapi.Voice;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using ZLogger;

namespace Cydevex.Voices.Sapi;

[Logging("StaticLogger", "_logger")]
public sealed class SapiTokenHandler : IAudioTokenHandler
{
    [IgnoreDataMember] private static readonly ILogger StaticLogger = LogManager.CreateLogger("SapiTokenHandler");

    [IgnoreDataMember] private readonly ILogger<SapiTokenHandler> _logger = LogManager.CreateLogger<SapiTokenHandler>();

    private readonly SapiVoiceRegistry _voiceRegistry;
    private readonly ITagFunctionLock _tagFunctionLock;
    private readonly IOptionsMonitor<SapiSetting> _settingOwner;
    private readonly SapiSynthesizer _sapiSynthesizer;
    private readonly IOptionsMonitor<VoiceOption> _commonOption;
    private readonly SapiDataStoreProvider _sapiDataStoreProvider;
    private readonly MuteDataStoreProvider _muteDataStoreProvider;

    public SapiTokenHandler(
        SapiVoiceRegistry voiceRegistry,
        ITagFunctionLock tagFunctionLock,
        IOptionsMonitor<SapiSetting> settingOwner,
        SapiSynthesizer sapiSynthesizer,
        IOptionsMonitor<VoiceOption> commonOption,
        SapiDataStoreProvider sapiDataStoreProvider,
        MuteDataStoreProvider muteDataStoreProvider,
        LanguageVoiceProvider languageVoiceProvider
        )
    {
        _voiceRegistry = voiceRegistry;
        _tagFunctionLock = tagFunctionLock;
        _settingOwner = settingOwner;
        _sapiSynthesizer = sapiSynthesizer;
        _commonOption = commonOption;
        _sapiDataStoreProvider = sapiDataStoreProvider;
        _muteDataStoreProvider = muteDataStoreProvider;
        LanguageVoiceProvider = languageVoiceProvider;
    }

    #region TokenHandler

    /// <summary>
    /// True when the registry lists at least one SAPI voice. Without one, GetPriority declines
    /// every token with -1.
    /// </summary>
    private bool Available => _voiceRegistry.SapiVoices.Value.Any();
    private VoiceOption VoiceOption => _commonOption.CurrentValue;

    private LanguageVoiceProvider LanguageVoiceProvider { get; }

    /// <summary>
    /// Returns a tier: -1 declines; 0x70000000 for an own voice-change tag or a state already on a
    /// SAPI voice or engine; 0x40600000 or 0x40500000 when the language, or its root, maps to an
    /// installed voice; 0x40400000 or 0x40100000 when an engine option names SAPI; 0x00600000 for
    /// another engine's change tag; 0x00400000 otherwise.
    /// </summary>
    public int GetPriority(ReadingToken token, TokenHandlerState state)
    {
        bool HasVoice(string voiceId) => _voiceRegistry.SapiVoices.Value.Any(x => x.Is(voiceId));

        bool EngineEquals(string engine)
        {
            return engine.Equals("SAPI音声");
        }

        if (!Available)
        {
            return -1;
        }

        if (token.InnerToken is IMetaDataTagToken)
        {
            return -1;
        }

        if (token.InnerToken is IEngineChangeTagToken t)
        {
            if (IsMyEngineChangeToken(t))
            {
                return 0x70000000;
            }
            else
            {
                return 0x00600000;
            }
        }

        if (state.GetIVoice() is SapiVoice)
        {
            return 0x70000000;
        }
        else if (state.GetEngine() == "SAPI音声")
        {
            return 0x70000000;
        }
        else if (state.GetLanguage() is { } language)
        {
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var voice) && HasVoice(voice))
            {
                return 0x40600000;
            }
            else if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var voice2) &&
                     HasVoice(voice2))
            {
                return 0x40500000;
            }
            else if (language.LanguageEquals(Iso639.ja) && VoiceOption.JapaneseEngine.IsNotNullOrWhiteSpace())
            {
                if (EngineEquals(VoiceOption.JapaneseEngine))
                {
                    return 0x40400000;
                }
            }
            else if (VoiceOption.NoJapaneseEngine.IsNotNullOrWhiteSpace() && EngineEquals(VoiceOption.NoJapaneseEngine))
            {
                return 0x40400000;
            }
        }
        else if (VoiceOption.AnyLanguageEngine.IsNotNullOrWhiteSpace() && EngineEquals(VoiceOption.AnyLanguageEngine))
        {
            return 0x40100000;
        }

        return 0x00400000;
    }

    public void UpdateState(ReadingToken token, TokenHandlerState state)
    {
        // While tags are ignored, no tag changes the state.
        if (_tagFunctionLock.IgnoreTag.Value)
        {
            return;
        }

        // Starts from the diff already in the state, or from an empty one, so earlier speed or
        // volume values survive a voice change.
        var setting = state.GetSapiSetting() ?? new SapiSettingDiff();

        switch (token.InnerToken)
        {
            // Matches the trimmed tag value against the installed voices. A name with no match
            // falls to the next case and leaves the state unchanged.
            case TagSvChange.Token t
                when _voiceRegistry.SapiVoices.Value.FirstOrDefault(x => x.Is(t.Value.Trim())) is { } voice:
                state.SetIVoice(voice);
                state.SetSapiSetting(setting with { Voice = voice.Id });
                _logger.OnTrace()?.ZLogTraceWithPayload(state.GetSapiSetting(), "SAPI音声設定更新");
                break;
            case TagSvChange.Token _:
                break;
            case TagSVS.Token t:
                state.SetSapiSetting(setting with { Speed = t.Value });
                _logger.OnTrace()?.ZLogTraceWithPayload(state.GetSapiSetting(), "SAPI音声設定更新");
                break;
            case TagSVV.Token t:
                state.SetSapiSetting(setting with { Volume = t.Value });
                _logger.OnTrace()?.ZLogTraceWithPayload(state.GetSapiSetting(), "SAPI音声設定更新");
                break;
        }
    }

    /// <summary>
    /// Index 0 is never tested, so the first token is always taken, even if it is a tag that would
    /// end the range. For example, [A, B, other-engine change, C] gives [A, B]. An empty source is
    /// returned as it is.
    /// </summary>
    public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state)
    {
        bool IsEnd(ReadingToken next)
        {
            if (next.InnerToken is ITagToken tag)
            {
                if (tag is IEngineChangeTagToken engineChange)
                {
                    return !IsMyEngineChangeToken(engineChange);
                }

                if (tag is IMetaDataTagToken metaData)
                {
                    // Only document-structure metadata ends the range. Other metadata tags stay
                    // inside it.
                    return metaData.Kind is MeteDataKind.DocumentStructure;
                }
            }

            return false;
        }

        if (source.IsEmpty)
        {
            return source;
        }

        for (int i = 0; i < source.Length; i++)
        {
            if (i == 0)
            {
                continue;
            }

            var current = source.Span[i];
            if (IsEnd(current))
            {
                return source[..i];
            }
        }

        return source;
    }

    /// <summary>
    /// The setting comes from the state once. After each group, the last setting-bearing source
    /// becomes the start of the next group, so a speed tag in one group also applies to the groups
    /// after it. The sources are materialized before yielding, so the audio data and the carry-over
    /// scan use the same array.
    /// </summary>
    public async IAsyncEnumerable<IAudioData> Handle(ReadOnlyMemory<ReadingToken> range, TokenHandlerState state,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var tokens = Tokenize(range);
        var setting = GetSetting(state);
        foreach (var t in tokens)
        {
            var sources = ToSynthesizeSource(t, setting).ToArray();
            var target = new SapiAudioData(sources, t, setting, _settingOwner, _commonOption, _sapiSynthesizer);
            yield return target;
            setting = sources.LastOrDefault(x => x.IsSetting)?.Setting ?? setting;
        }
    }

    /// <summary>
    /// Splits each token by block, then by language, then by break, and groups the pieces in order.
    /// CanAppend decides whether a piece joins the group being built.
    /// </summary>
    private IEnumerable<IReadOnlyList<ReadingToken>> Tokenize(ReadOnlyMemory<ReadingToken> tokens)
    {
        return tokens.ToEnumerable()
            .SelectMany(x => x.TokenizeByBlock())
            .SelectMany(x => x.TokenizeByLanguage())
            .SelectMany(x => x.TokenizeByBreak(200))
            .GroupContinue(CanAppend);

        // An empty group takes any piece. A group closes after a piece that ends a block, a line,
        // or a Japanese or English sentence.
        static bool CanAppend(ReadingToken current, IReadOnlyList<ReadingToken> list)
        {
            if (list.Count == 0)
            {
                return true;
            }

            var last = list[^1];

            if (last is { IsBlockEnd: true } or { IsEnfOfLine: true } or { IsJapaneseEndOfSentence: true }
                or { IsEnglishEndOfSentence: true })
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Only a TagSvChange whose trimmed value names an installed SAPI voice counts as this engine's
    /// change. Every other engine-change tag is treated as foreign.
    /// </summary>
    private bool IsMyEngineChangeToken(IEngineChangeTagToken engineChangeTagToken)
    {
        return engineChangeTagToken switch
        { 
            TagSvChange.Token t => _voiceRegistry.SapiVoices.Value.FirstOrDefault(x => x.Is(t.Value.Trim())) is { },
            _ => false,
        };
    }

    /// <summary>
    /// Turns tokens into an ordered mix of text and setting sources, each setting source carrying
    /// the cumulative setting. This keeps a speed or volume change at its place within the text.
    /// </summary>
    private IEnumerable<SapiSynthesizeSource> ToSynthesizeSource(
        IEnumerable<ReadingToken> tokens,
        SapiSettingDiff initialSetting
    )
    {
        var setting = initialSetting;
        foreach (var token in tokens)
        {
            switch (token.InnerToken)
            {
                case TagSvChange.Token t when _voiceRegistry.SapiVoices.Value.FirstOrDefault(x => x.Is(t.Value.Trim())) is
                    { } voice:
                    setting = setting with { Voice = voice.Id };
                    yield return new SapiSynthesizeSource(setting);
                    break;
                // A voice-change tag with no matching voice still yields the unchanged setting, so
                // a setting source marks its place.
                case TagSvChange.Token _:
                    yield return new SapiSynthesizeSource(setting);
                    break;
                case TagSVS.Token t:
                    setting = setting with { Speed = t.Value };
                    yield return new SapiSynthesizeSource(setting);
                    break;
                case TagSVV.Token t:
                    setting = setting with { Volume = t.Value };
                    yield return new SapiSynthesizeSource(setting);
                    break;
                default:
                {
                    // Tags that do not affect SAPI produce nothing. Text tokens with a null string
                    // are skipped.
                    if (token.InnerToken is ITagToken)
                    {
                        break;
                    }
                    else
                    {
                        var s = token.StringSegment.Value;

                        if (s is not null)
                        {
                            yield return new SapiSynthesizeSource(s);
                        }
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Resolves the voice in order: an explicit SAPI voice in the state, then the voice mapped to
    /// the exact language, then the one mapped to its root. After that it keeps the current voice
    /// if it matches the language, and otherwise takes any registered voice for the language. If
    /// none applies, the setting is returned unchanged.
    /// </summary>
    private SapiSettingDiff GetSetting(TokenHandlerState state)
    {
        var setting = state.GetSapiSetting() ?? new SapiSettingDiff();

        if (state.GetIVoice() is SapiVoice voice)
        {
            return setting with { Voice = voice.Id };
        }
        else if (state.GetLanguage() is { } language)
        {
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var voiceId) &&
                _voiceRegistry.GetVoice(voiceId) is { } v1)
            {
                return setting with { Voice = v1.Id };
            }
            else if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var voiceId2) &&
                     _voiceRegistry.GetVoice(voiceId2) is { } v2)
            {
                return setting with { Voice = v2.Id };
            }
            else if (setting.Voice is not null
                     && _voiceRegistry.GetVoice(setting.Voice) is { } v3
                     && v3.Language.LanguageEquals(language))
            {
                // Keeps a voice that already speaks this language instead of switching to the
                // registry's voice for that language.
                return setting;
            }
            else if (_voiceRegistry.GetVoice(language) is { } v4)
            {
                setting = setting with { Voice = v4.Id };
            }
        }

        return setting;
    }

    #endregion
}
