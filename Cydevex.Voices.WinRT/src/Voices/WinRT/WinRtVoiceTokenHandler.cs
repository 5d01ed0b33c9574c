/*
 * Handles reading tokens for the WinRT speech voices. It bids a priority for each token, records
 * voice, rate and volume tags into the shared TokenHandlerState, cuts the run of tokens it will
 * speak, and streams that run as audio data objects. Settings travel as a WinRtSettingDiff record
 * that is copied with `with` expressions. UpdateState stores that record in the state, while
 * Handle starts from GetSetting and carries each page's last setting into the next page. A voice
 * tag only counts when its trimmed value matches a voice in the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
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
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using Cydevex.Voices.WinRT.Synthesize;
using ZLogger;

namespace Cydevex.Voices.WinRT
{
    [Logging("StaticLogger", "_logger")]
    public sealed class WinRtVoiceTokenHandler : IAudioTokenHandler
    {
        /// <summary>
        /// Source of the installed voices; voice tags, GetPriority and GetSetting all resolve names
        /// against it.
        /// </summary>
        private readonly WinRtVoiceRegistry _voiceRegistry;
        private readonly ITagFunctionLock   _tagFunctionLock;
        private readonly WinRtSynthesizer   _synthesizer;

        /// <summary>
        /// Both monitors are handed to every WinRtAudioData; VoiceOption reads the current value on
        /// each access, so option changes reach the next priority check.
        /// </summary>
        private readonly IOptionsMonitor<WinRtSetting>  _settingOwner;
        private readonly IOptionsMonitor<VoiceOption>   _commonOption;
        private readonly SapiDataStoreProvider          _sapiDataStoreProvider;
        private readonly MuteDataStoreProvider          _muteDataStoreProvider;

        public WinRtVoiceTokenHandler(WinRtVoiceRegistry voiceRegistry, ITagFunctionLock tagFunctionLock,
            WinRtSynthesizer synthesizer,
            IOptionsMonitor<WinRtSetting> settingOwner, IOptionsMonitor<VoiceOption> commonOption,
            SapiDataStoreProvider sapiDataStoreProvider, MuteDataStoreProvider muteDataStoreProvider,
            LanguageVoiceProvider languageVoiceProvider)
        {
            _voiceRegistry          = voiceRegistry;
            _tagFunctionLock        = tagFunctionLock;
            _synthesizer            = synthesizer;
            _settingOwner           = settingOwner;
            _commonOption           = commonOption;
            _sapiDataStoreProvider  = sapiDataStoreProvider;
            _muteDataStoreProvider  = muteDataStoreProvider;
            LanguageVoiceProvider   = languageVoiceProvider;
        }

        /// <summary>
        /// False when the registry lists no voices, which makes GetPriority decline every token.
        /// </summary>
        private bool Available => _voiceRegistry.WinRtVoices.Value.Any();
        private VoiceOption VoiceOption => _commonOption.CurrentValue;
        private LanguageVoiceProvider LanguageVoiceProvider { get; }

        /// <summary>
        /// Returns -1 to decline a token, otherwise one of several fixed ranks. From largest to
        /// smallest: a voice tag naming a registered voice, or a state already set to a WinRT voice
        /// or engine; a language mapped to a registered voice; its root language; the configured
        /// Japanese or non-Japanese engine; the any-language engine. Everything else gets the small
        /// default.
        /// </summary>
        public int GetPriority(ReadingToken token, TokenHandlerState state)
        {
            bool HasVoice(string voiceId) => _voiceRegistry.WinRtVoices.Value.Any(by => by.Is(voiceId));
            // The engine name is compared literally, so an option value with other spelling or
            // padding does not match.
            bool EngineEquals(string engine) => engine.Equals("WinRT音声");

            if (Available == false)
                return -1;
            if (token.InnerToken is IMetaDataTagToken)
                return -1;
            // Engine change tags never fall through: one naming a registered voice takes the top
            // rank, and any other returns a low value that is still above the default.
            if (token.InnerToken is IEngineChangeTagToken by)
            {
                return IsMyEngineChangeToken(by)
                    ? 1879048192
                    : 6291456;
            }

            if (state.GetIVoice() is WinRtVoice)
                return 1879048192;
            if (state.GetEngine() is "WinRT音声")
                return 1879048192;

            if (state.GetLanguage() is { } language)
            {
                if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var voiceName) &&
                    HasVoice(voiceName))
                    return 1080033280;
                // Checked only after the exact language finds no registered voice, so an exact
                // mapping always wins over the root mapping.
                if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var rootVoiceName) &&
                    HasVoice(rootVoiceName))
                    return 1078984704;

                // When the language is Japanese and a Japanese engine is configured, only that
                // option is consulted; if it names another engine, the method falls through to the
                // default.
                if (language.LanguageEquals(Iso639.ja) && VoiceOption.JapaneseEngine.IsNotNullOrWhiteSpace())
                {
                    if (EngineEquals(VoiceOption.JapaneseEngine))
                        return 1077936128;
                }
                else if (VoiceOption.NoJapaneseEngine.IsNotNullOrWhiteSpace() &&
                         EngineEquals(VoiceOption.NoJapaneseEngine))
                    return 1077936128;
            }
            else if (VoiceOption.AnyLanguageEngine.IsNotNullOrWhiteSpace() &&
                     EngineEquals(VoiceOption.AnyLanguageEngine))
                return 1074790400;

            return 4194304;
        }

        /// <summary>
        /// Applies this handler's tags to the shared state unless tags are locked out. Each case
        /// copies the current diff with one field changed, so earlier voice, rate or volume values
        /// survive. A voice tag naming no registered voice leaves the state untouched, and other
        /// tokens are ignored.
        /// </summary>
        public void UpdateState(ReadingToken token, TokenHandlerState state)
        {
            if (_tagFunctionLock.IgnoreTag.Value)
                return;
            // A fresh diff is used when the state holds none yet.
            var setting = state.GetWinRtSetting() ?? new WinRtSettingDiff();
            switch (token.InnerToken)
            {
                case TagSvChange.Token svTag:
                {
                    var svChangeValue = svTag.Value.Trim();
                    var voice = _voiceRegistry.WinRtVoices.Value
                        .FirstOrDefault(x => x.Is(svChangeValue));
                    if (voice is not null)
                    {
                        state.SetIVoice(voice);
                        state.SetWinRtSetting(setting with { Id = voice.Id });
                        // The null-conditional call skips the trace entry when OnTrace returns
                        // null.
                        _logger.OnTrace()?.ZLogTraceWithPayload(state.GetWinRtSetting(), "WinRT音声設定更新");
                    }

                    break;
                }
                case TagSVS.Token svsToken:
                {
                    var rate = WinRtSettingValueConverter.ToWinRtRate(svsToken.Value);
                    state.SetWinRtSetting(setting with {Rate = rate});
                    _logger.OnTrace()?.ZLogTraceWithPayload(state.GetWinRtSetting(), "WinRT音声設定更新");
                    break;
                }
                case TagSVV.Token svvToken:
                {
                    var volume = WinRtSettingValueConverter.ToWinVolume(svvToken.Value);
                    state.SetWinRtSetting(setting with {Volume = volume});
                    _logger.OnTrace()?.ZLogTraceWithPayload(state.GetWinRtSetting(), "WinRT音声設定更新");
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the leading run of tokens this handler speaks. It stops before the first later
        /// token that is an engine change tag not meant for WinRT, or document structure metadata,
        /// and returns the whole input when none is found.
        /// </summary>
        public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state)
        {
            if (source.IsEmpty)
                return source;

            bool IsEnd(ReadingToken next)
            {
                if (next.InnerToken is not ITagToken tag)
                    return false;

                if (tag is IEngineChangeTagToken engineChangeToken)
                    return !IsMyEngineChangeToken(engineChangeToken);

                if (tag is not IMetaDataTagToken meta)
                    return false;

                // Document structure metadata ends the range; other kinds do not.
                return meta.Kind switch
                {
                    MeteDataKind.DocumentStructure => true,
                    _                              => false
                };
            }

            for (var i = 0; i < source.Length; i++)
            {
                // Index 0 is never tested, so a range always holds at least its first token even
                // if that token would end a range. Example: [text, text, voice tag for another
                // engine, text] yields the first two tokens.
                if (i != 0 && IsEnd(source.Span[i]))
                {
                    return source.Slice(0, i);
                }
            }

            return source;
        }

        /// <summary>
        /// [IgnoreDataMember] keeps both loggers out of data contract serialization.
        /// </summary>
        [IgnoreDataMember]
        private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(WinRtVoiceTokenHandler));

        [IgnoreDataMember]
        private readonly ILogger<WinRtVoiceTokenHandler> _logger = LogManager.CreateLogger<WinRtVoiceTokenHandler>();

        /// <summary>
        /// Lazily yields one WinRtAudioData per page. No tokenizing or page building happens until
        /// the caller enumerates.
        /// </summary>
        public async IAsyncEnumerable<IAudioData> Handle(ReadOnlyMemory<ReadingToken> range, TokenHandlerState state,
            [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            var pages = Tokenize(range);
            var initSetting = GetSetting(state);
            foreach (var tuple in pages)
            {
                // The page is materialized once, so the same list feeds the audio data and the
                // LastOrDefault search below.
                var pageSource = ToTextSettingSequence(tuple, initSetting).ToReadOnlyList();
                var res = new WinRtAudioData(pageSource, tuple, initSetting, _settingOwner, _commonOption, _synthesizer);
                yield return res;
                // The last setting entry of this page becomes the start of the next. For example,
                // a rate tag on page one still applies on page two, and a page without tags keeps
                // the previous setting.
                initSetting = pageSource.LastOrDefault(x => x.IsSetting)?.Setting ?? initSetting;
            }
        }

        /// <summary>
        /// Splits each token by block, then by language, then by break with a limit of 200, and
        /// regroups the pieces into pages with GroupContinue and CanAppend.
        /// </summary>
        private IEnumerable<IReadOnlyList<ReadingToken>> Tokenize(ReadOnlyMemory<ReadingToken> tokens)
        {
            return tokens.ToEnumerable()
                .SelectMany(x => x.TokenizeByBlock())
                .SelectMany(x => x.TokenizeByLanguage())
                .SelectMany(x => x.TokenizeByBreak(200))
                .GroupContinue(CanAppend);

            // Answers true for an empty list and false once the list's last token ends a block,
            // line or sentence, so a page closes at such a boundary.
            static bool CanAppend(ReadingToken current, IReadOnlyList<ReadingToken> list)
            {
                if (list.Count == 0)
                {
                    return true;
                }

                var last = list[^1];
                if (last.IsBlockEnd || last.IsEnfOfLine || last.IsJapaneseEndOfSentence ||
                    last.IsEnglishEndOfSentence)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Only a voice change tag whose trimmed value matches a registered voice counts; every
        /// other engine change tag is left to other handlers.
        /// </summary>
        private bool IsMyEngineChangeToken(IEngineChangeTagToken engineChangeTagToken)
        {
            if (engineChangeTagToken is TagSvChange.Token svTag)
            {
                var svChangeValue = svTag.Value.Trim();
                var voice = _voiceRegistry.WinRtVoices.Value
                    .FirstOrDefault(x => x.Is(svChangeValue));
                return voice is not null;
            }

            return false;
        }

        /// <summary>
        /// Turns a page into an ordered mix of setting entries and text entries, starting from
        /// initialSetting. Each tag yields the full accumulated diff, not just the changed field.
        /// Unknown voice names and other tags produce nothing, and empty text is dropped.
        /// </summary>
        private IEnumerable<WinRtSynthesizeSource> ToTextSettingSequence(IEnumerable<ReadingToken> tokens,
            WinRtSettingDiff initialSetting)
        {
            var setting = initialSetting;
            foreach (var i in tokens)
            {
                switch (i.InnerToken)
                {
                    // ReSharper disable once ConvertIfStatementToReturnStatement
                    case TagSvChange.Token svTag:
                    {
                        var svChangeValue = svTag.Value.Trim();
                        var voice = _voiceRegistry.WinRtVoices.Value
                            .FirstOrDefault(x => x.Is(svChangeValue));
                        if (voice is not null)
                        {
                            setting = setting with {Id = voice.Id};
                            yield return new WinRtSynthesizeSource(setting);
                        }

                        continue;
                    }
                    case TagSVS.Token svsToken:
                    {
                        var rate = WinRtSettingValueConverter.ToWinRtRate(svsToken.Value);
                        setting = setting with {Rate = rate};
                        yield return new WinRtSynthesizeSource(setting);
                        continue;
                    }
                    case TagSVV.Token svvToken:
                    {
                        var volume = WinRtSettingValueConverter.ToWinVolume(svvToken.Value);
                        setting = setting with {Volume = volume};
                        yield return new WinRtSynthesizeSource(setting);
                        continue;
                    }
                    case ITagToken:
                        continue;
                    default:
                        // Only non-tag tokens reach here; the pattern check skips both null and
                        // empty segments.
                        var value = i.StringSegment.Value;
                        if (value is {Length: > 0})
                        {
                            yield return new WinRtSynthesizeSource(value);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Chooses the starting voice in this order: the WinRT voice in the state, the voice mapped
        /// to the language, the voice mapped to its root, the diff's own Id if that voice speaks
        /// the language, then any registry voice for the language. Rate and volume come from the
        /// state diff unchanged.
        /// </summary>
        private WinRtSettingDiff GetSetting(TokenHandlerState state)
        {
            var setting = state.GetWinRtSetting() ?? new WinRtSettingDiff();
            if (state.GetIVoice() is WinRtVoice voice)
            {
                return setting with {Id = voice.Id};
            }

            if (state.GetLanguage() is { } speaking)
            {
                if (LanguageVoiceProvider.LanguageVoices.TryGetValue(speaking, out var voiceName) &&
                    _voiceRegistry.GetVoice(voiceName) is { } speakingVoice)
                {
                    return setting with {Id = speakingVoice.Id};
                }

                if (LanguageVoiceProvider.LanguageVoices.TryGetValue(speaking.GetRoot(), out var rootVoiceName) &&
                    _voiceRegistry.GetVoice(rootVoiceName) is { } rootVoice)
                {
                    return setting with {Id = rootVoice.Id};
                }

                if (setting.Id is not null &&
                    _voiceRegistry.GetVoice(setting.Id) is { } preference &&
                    preference.Language.LanguageEquals(speaking))
                {
                    return setting;
                }

                // If no registry voice matches the language, the diff is returned as it stands,
                // which may keep an Id chosen earlier or none.
                if (_voiceRegistry.GetVoice(speaking) is { } language)
                {
                    setting = setting with {Id = language.Id};
                }
            }

            return setting;
        }
    }
}
