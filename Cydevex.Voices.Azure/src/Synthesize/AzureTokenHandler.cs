using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Cydevex.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Azure.TokenHandlers;
using Cydevex.Voices.Azure.Voice;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ZLogger;

namespace Cydevex.Voices.Azure.Synthesize;

[Logging("StaticLogger", "_logger")]
public sealed class AzureTokenHandler : IAudioTokenHandler
{
    [IgnoreDataMember] private static readonly ILogger StaticLogger = LogManager.CreateLogger("AzureTokenHandler");

    [IgnoreDataMember] private readonly ILogger<AzureTokenHandler> _logger = LogManager.CreateLogger<AzureTokenHandler>();

    private readonly AzureSynthesizer _synthesizer;
    private readonly AzureVoiceSystem _azureVoiceSystem;
    private readonly ITagFunctionLock _tagFunctionLock;
    private readonly IOptionsMonitor<AzureVoiceOption> _settingOwner;
    private readonly IOptionsMonitor<AzureVoiceConfiguration> _configurationOwner;
    private readonly IOptionsMonitor<VoiceOption> _commonOption;
    private readonly SapiDataStoreProvider _sapiDataStoreProvider;
    private readonly MuteDataStoreProvider _muteDataStoreProvider;

    public AzureTokenHandler(AzureSynthesizer synthesizer,
        AzureVoiceSystem azureVoiceSystem,
        ITagFunctionLock tagFunctionLock,
        IOptionsMonitor<AzureVoiceOption> settingOwner,
        IOptionsMonitor<AzureVoiceConfiguration> configurationOwner,
        IOptionsMonitor<VoiceOption> commonOption,
        SapiDataStoreProvider sapiDataStoreProvider,
        MuteDataStoreProvider muteDataStoreProvider,
        LanguageVoiceProvider languageVoiceProvider)
    {
        _synthesizer = synthesizer;
        _settingOwner = settingOwner;
        _configurationOwner = configurationOwner;
        _commonOption = commonOption;
        _sapiDataStoreProvider = sapiDataStoreProvider;
        _muteDataStoreProvider = muteDataStoreProvider;
        _azureVoiceSystem = azureVoiceSystem;
        _tagFunctionLock = tagFunctionLock;
        LanguageVoiceProvider = languageVoiceProvider;
    }

    /// <summary>
    /// Availability is judged only by whether the Azure voice list has at least one entry. While it
    /// is empty, GetPriority returns -1 for every token.
    /// </summary>
    public bool Available => _azureVoiceSystem.AzureVoices.Value.Count > 0;

    public VoiceOption VoiceOption => _commonOption.CurrentValue;

    public LanguageVoiceProvider LanguageVoiceProvider { get; }

    /// <summary>
    /// Checks the cases in a fixed order and returns on the first match. The return values in
    /// descending order are 0x70000000, 0x40600000, 0x40500000, 0x40400000, 0x40100000, 0x600000
    /// and the 0x400000 fallback, with -1 for tokens that are refused. For example, if the state
    /// language is en-US, en-US has no mapping, and its root maps to a listed voice, the result is
    /// 0x40500000.
    /// </summary>
    public int GetPriority(ReadingToken token, TokenHandlerState state)
    {
        // This is an exact ordinal, case-sensitive comparison with the same engine name literal
        // that the state check below uses.
        bool EngineEquals(string engine) => engine.Equals("Azureクラウド音声");
        bool HasVoice(string voiceId) => _azureVoiceSystem.AzureVoices.Value.Any(
            x => x.Is(voiceId));

        if (Available is false)
            return -1;

        if (token.InnerToken is IMetaDataTagToken)
            return -1;

        // An engine change tag for some other engine still scores 0x600000. That is above the
        // 0x400000 fallback but below every Azure-specific value.
        if (token.InnerToken is IEngineChangeTagToken engineChangeTagToken)
            return IsMyEngineChangeToken(engineChangeTagToken)
                ? 0x70000000
                : 0x600000;

        if (state.GetIVoice() is AzureVoice)
            return 0x70000000;

        if (state.GetEngine() is "Azureクラウド音声")
            return 0x70000000;

        LanguageTag? language = state.GetLanguage();

        if (language is not null)
        {
            // A language mapping counts only if the mapped voice id is in the current voice list.
            // Otherwise the check falls through to the root language.
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var value) && HasVoice(value))
                return 0x40600000;

            var root = language.GetRoot();
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(root, out var value2) && HasVoice(value2))
                return 0x40500000;

            // Japanese and non-Japanese languages read separate engine options. Both give
            // 0x40400000 when the option names this engine.
            if (language.LanguageEquals(Iso639.ja))
            {
                if (VoiceOption.JapaneseEngine.IsNotNullOrWhiteSpace() && EngineEquals(VoiceOption.JapaneseEngine))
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

        return 0x400000;
    }

    /// <summary>
    /// Folds voice, rate and volume tags into the Azure setting stored in the state, so later
    /// ranges start from it. Each case copies the stored setting with one field changed. Tags are
    /// skipped entirely while the lock's IgnoreTag flag is set.
    /// </summary>
    public void UpdateState(ReadingToken token, TokenHandlerState state)
    {
        if (_tagFunctionLock.IgnoreTag.Value)
            return;

        // With no stored setting, a default diff is the base, so the first tag creates the state
        // entry.
        var settingDiff = state.GetAzureSetting() ?? new();
        switch (token.InnerToken)
        {
            case TagSvChange.Token tagToken:
            {
                var svChangeValue = tagToken.Value.Trim();
                var azureVoice = _azureVoiceSystem.AzureVoices.Value.FirstOrDefault(x => x.Is(svChangeValue));
                // A voice change naming no known Azure voice leaves both the current voice and the
                // setting untouched.
                if (azureVoice is not null)
                {
                    state.SetIVoice(azureVoice);
                    state.SetAzureSetting(settingDiff with { VoiceName = azureVoice.Id });
                    _logger.OnTrace()
                        ?.ZLogTraceWithPayload(state.GetAzureSetting(), "Azure音声設定更新");
                }

                break;
            }
            case TagSVS.Token tagToken:
            {
                state.SetAzureSetting(settingDiff with { Rate = tagToken.Value.Convert() });
                _logger.OnTrace()?.ZLogTraceWithPayload(state.GetAzureSetting(), "Azure音声設定更新");
                break;
            }
            case TagSVV.Token tagToken:
            {
                state.SetAzureSetting(settingDiff with { Volume = tagToken.Value });
                _logger.OnTrace()?.ZLogTraceWithPayload(state.GetAzureSetting(), "Azure音声設定更新");
                break;
            }
        }
    }

    /// <summary>
    /// Returns the leading slice of source to be handled in one pass. The slice ends just before
    /// the first later token that is either an engine change tag for a voice missing from the Azure
    /// list or a document-structure metadata tag.
    /// </summary>
    public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state)
    {
        bool IsEnd(ReadingToken next)
        {
            if (next.InnerToken is ITagToken tagToken)
                switch (tagToken)
                {
                    case IEngineChangeTagToken engineChangeTagToken:
                        return IsMyEngineChangeToken(engineChangeTagToken) is false;

                    case IMetaDataTagToken metaDataTagToken:
                        // Only document structure metadata (title, chapter, section) splits the
                        // range. Other kinds, including None, stay inside it.
                        return metaDataTagToken.Kind switch
                        {
                            MeteDataKind.None => false,
                            MeteDataKind.DocumentStructure => true,
                            _ => false
                        };
                }

            return false;
        }

        if (source.IsEmpty)
            return source;

        for (var i = 0; i < source.Length; i++)
        {
            // The first token is never tested, so a non-empty source always yields a non-empty
            // slice, even when it starts with a boundary tag.
            if (i is 0)
                continue;

            var readingToken = source.Span[i];
            if (IsEnd(readingToken))
                return source[..i];
        }
        return source;
    }

    /// <summary>
    /// Builds the starting setting from state, then yields one AzureAudioData per pair from
    /// GetSources. Each item receives the setting as it stood after the previous pair, while its
    /// sources carry the settings in force at their own text.
    /// </summary>
    public async IAsyncEnumerable<IAudioData> Handle(ReadOnlyMemory<ReadingToken> range, TokenHandlerState state,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var setting = GetSetting(state);
        // Stepping the lazy sequence by hand lets each pair be turned into audio data as soon as
        // it is built. The using disposes the iterator if the consumer stops early.
        using var sourceEnumerator = GetSources(range, setting).GetEnumerator();
        while (sourceEnumerator.MoveNext())
        {
            var source = sourceEnumerator.Current;
            yield return new AzureAudioData(
                source.Sources,
                source.Tokens,
                _synthesizer,
                _settingOwner,
                _configurationOwner,
                _commonOption,
                setting);
            // Carries the last source's setting forward to the next pair. An empty Sources list
            // keeps the previous value.
            setting = source.Sources.LastOrDefault()?.Setting ?? setting;
        }
    }

    /// <summary>
    /// Only voice change tags can match, by trimmed value against the voice list. Every other
    /// engine change tag type returns false.
    /// </summary>
    private bool IsMyEngineChangeToken(IEngineChangeTagToken engineChangeTagToken)
    {
        if (engineChangeTagToken is not TagSvChange.Token svChangeToken)
            return false;

        var svChangeValue = svChangeToken.Value.Trim();
        var azureVoice = _azureVoiceSystem.AzureVoices.Value.FirstOrDefault(x => x.Is(svChangeValue));
        return (azureVoice is not null);
    }

    /// <summary>
    /// Holds the tokens consumed since the previous yield, including any tag tokens, together with
    /// the synthesis sources built from them.
    /// </summary>
    private sealed record SourcePair(IReadOnlyList<ReadingToken> Tokens, IReadOnlyList<AzureSynthesizeSource> Sources);

    /// <summary>
    /// Walks the range once, folding each tag token into a running setting. Each text token is
    /// split with Tokenize, and every piece is yielded at once together with the tags gathered
    /// since the last yield, so each pair holds exactly one source. Tags after the last text piece
    /// are never yielded, and a range with no text yields nothing.
    /// </summary>
    private IEnumerable<SourcePair> GetSources(ReadOnlyMemory<ReadingToken> tokens,
        AzureVoiceOptionDiff initialSetting)
    {
        var currentSetting = initialSetting;
        var list = new List<ReadingToken>();
        var sources = new List<AzureSynthesizeSource>();
        foreach (var readingToken in tokens.ToEnumerable())
        {
            if (readingToken.InnerToken is ITagToken tagToken)
            {
                // An unrecognized tag or an unknown voice name keeps the current setting, but the
                // tag is still kept in the token list.
                if (TrySetAzureSetting(tagToken, currentSetting, out var updatedSetting))
                    currentSetting = updatedSetting;

                list.Add(readingToken);
                continue;
            }

            foreach (var token in Tokenize(readingToken))
            {
                list.Add(token);
                var source = new AzureSynthesizeSource(token, currentSetting);
                sources.Add(source);
                yield return new SourcePair(list, sources);

                // New lists are created after the yield instead of being cleared, because the
                // yielded pair keeps references to the lists it was given.
                list = new();
                sources = new();
            }
        }
    }

    /// <summary>
    /// Resolves the voice name in this order: an Azure voice already in state, the voice mapped to
    /// the exact language, the voice mapped to its root, the stored name if its voice has the same
    /// language, and then the voice GetVoice returns for the language. With no language, the stored
    /// setting is returned unchanged. For example, for fr-CA with no mappings and a stored en-US
    /// voice, the stored name is replaced by the fr-CA result if there is one.
    /// </summary>
    private AzureVoiceOptionDiff GetSetting(TokenHandlerState state)
    {
        var setting = state.GetAzureSetting() ?? new AzureVoiceOptionDiff();
        if (state.GetIVoice() is AzureVoice azureVoice)
        {
            return setting with { VoiceName = azureVoice.Id };
        }

        var language = state.GetLanguage();
        if (language is not null)
        {
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var value))
            {
                var voice = _azureVoiceSystem.GetVoice(value);
                if (voice is not null)
                    return setting with { VoiceName = voice.Id };
            }


            var root = language.GetRoot();
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(root, out var value2))
            {
                var voice = _azureVoiceSystem.GetVoice(value2);
                if (voice is not null)
                    return setting with { VoiceName = voice.Id };
            }

            var memo = setting.VoiceName;
            if (memo is not null)
            {
                var voiceMemo = _azureVoiceSystem.GetVoice(memo);
                // A stored voice of another language is not kept, so that a language change does
                // not go on reading with the previous language's voice.
                if (voiceMemo is not null && voiceMemo.Language.LanguageEquals(language))
                    return setting;
            }

            var first = _azureVoiceSystem.GetVoice(language);
            if (first is not null)
                return setting with { VoiceName = first.Id };
        }

        return setting;
    }

    /// <summary>
    /// Applies the same three tag kinds as UpdateState, but to a local setting instead of the
    /// state. It returns false with a null out value for unknown voice names and for any other tag
    /// type.
    /// </summary>
    private bool TrySetAzureSetting(ITagToken tagToken, AzureVoiceOptionDiff currentSetting,
        [NotNullWhen(true)] out AzureVoiceOptionDiff? updatedSetting)
    {
        switch (tagToken)
        {
            case TagSvChange.Token tagTokenSvChange:
            {
                var svChangeValue = tagTokenSvChange.Value.Trim();
                var azureVoice = _azureVoiceSystem.AzureVoices.Value.FirstOrDefault(x => x.Is(svChangeValue));
                if (azureVoice is not null)
                {
                    updatedSetting = currentSetting with { VoiceName = azureVoice.Id };
                    return true;
                }

                break;
            }
            case TagSVS.Token tagTokenSvs:
            {
                updatedSetting = currentSetting with { Rate = tagTokenSvs.Value.Convert() };
                return true;
            }
            case TagSVV.Token tagTokenSvv:
            {
                updatedSetting = currentSetting with { Volume = tagTokenSvv.Value };
                return true;
            }
        }

        updatedSetting = null;
        return false;
    }

    /// <summary>
    /// Splits the token by block, then each block by language, then each piece with
    /// TokenizeByBreak(200). SelectMany keeps the input order at every stage.
    /// </summary>
    internal static IEnumerable<ReadingToken> Tokenize(ReadingToken readingToken)
    {
        return
            new[] { readingToken }
                .SelectMany(x => x.TokenizeByBlock())
                .SelectMany(x => x.TokenizeByLanguage())
                .SelectMany(x => x.TokenizeByBreak(200));
    }
}
