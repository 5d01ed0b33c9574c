/*
 * Decides how strongly this handler claims each reading token, cuts the range it will read, folds
 * voice and prosody tags into the shared TokenHandlerState, and turns a range into FsAudioData
 * items. GetPriority and GetRange both depend on IsMyEngineChangeToken to treat a kind tag, or a
 * change tag naming an installed voice, as its own. UpdateState writes an FsSettingDiff and voice
 * into the state. GetSetting reads them back, with the requested language, to choose the starting
 * voice for Handle. Handle then splits the range into sentence-sized groups and carries the
 * setting from each group into the next.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokenizers;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.Extensions.Threading;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.FS.Auth;
using Cydevex.Voices.FS.Dictionary;
using Cydevex.Voices.FS.Setting;
using Cydevex.Voices.FS.Tag;
using Cydevex.Voices.FS.Voice;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.Dictionary.Mute;
using ZLogger;
using System.Runtime.InteropServices;

namespace Cydevex.Voices.FS.Synthesize;

/// <summary>
/// Token handler for the FS voices. Every constructor parameter is captured as a
/// primary-constructor field, so any property that reads them, such as Available or VoiceOption, is
/// evaluated again on each access.
/// </summary>
[Logging("StaticLogger", "_logger")]
public sealed class FsTokenHandler(
    ITagFunctionLock tagFunctionLock,
    IFsVoiceUseMode fsVoiceUseMode,
    IOptionsMonitor<FsSetting> settingOwner,
    FsVoiceSynthesizeSystem synthesizeSystem,
    FsVoiceSynthesizer synthesizer,
    IOptionsMonitor<VoiceOption> commonOption,
    FineSpeechDataStoreProvider dataStoreProvider,
    SapiDataStoreProvider sapiDataStoreProvider,
    MuteDataStoreProvider muteDataStoreProvider,
    LanguageVoiceProvider languageVoiceProvider) : IAudioTokenHandler
{
    /// <summary>
    /// Per-instance logger, kept out of data-contract serialization by IgnoreDataMember.
    /// </summary>
    [IgnoreDataMember]
    private readonly ILogger<FsTokenHandler> _logger = LogManager.CreateLogger<FsTokenHandler>();

    /// <summary>
    /// Static logger named after the class, also kept out of serialization.
    /// </summary>
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(FsTokenHandler));

    /// <summary>
    /// True only when the use mode reports support and at least one FS voice is loaded; while
    /// false, GetPriority returns -1 for every token.
    /// </summary>
    private bool Available =>
        fsVoiceUseMode.IsSupported.Value && synthesizeSystem.FsVoices.Value.Count > 0;

    private VoiceOption VoiceOption => commonOption.CurrentValue;

    private LanguageVoiceProvider LanguageVoiceProvider => languageVoiceProvider;

    /// <summary>
    /// Returns a priority score where the first matching check wins, ordered 1879048192 &gt;
    /// 1080033280 &gt; 1078984704 &gt; 1077936128 &gt; 1074790400 &gt; 8388608 &gt; 4194304 &gt;
    /// -1; a token this handler must not take gets -1.
    /// </summary>
    public int GetPriority(ReadingToken token, TokenHandlerState state)
    {
        // Linear search of the loaded voices; true when any voice matches the id through Is.
        bool HasVoice(string voiceId)
        {
            var voice = synthesizeSystem.FsVoices.Value
                .FirstOrDefault(x => x.Is(voiceId));

            return voice is not null;
        }

        // Exact string.Equals against the two engine names, so a configured engine setting counts
        // only when it is spelled exactly as one of them.
        bool EngineEquals(string engine) => engine.Equals("個人向け高品質日本語音声") || engine.Equals("日本語音声");

        // With no usable voices, nothing is claimed, not even this handler's own tags.
        if (!Available) return -1;

        switch (token.InnerToken)
        {
            // システムによる制御
            case IMetaDataTagToken _:
                // Metadata tags are always refused.
                return -1;

            // エンジン変更タグ
            case IEngineChangeTagToken change:
                {
                    // 自処理用にエンジン変更タグが挿入されているので自分で変換できるなら優先率を高める
                    if (IsMyEngineChangeToken(change))
                        return 1879048192;
                    // An engine change meant for another handler still scores above the 4194304
                    // fallback but far below the values this handler uses for tokens it owns.
                    return 8388608;
                }
        }

        // Nullになる可能性はない
        if (state.GetIVoice() is FsVoice)
            return 1879048192;

        // Nullになる可能性はない
        if (state.GetEngine() == "個人向け高品質日本語音声")
            return 1879048192;

        // Language chain: an exact language-to-voice mapping with an installed voice wins, then
        // the root language's mapping, then a configured engine name. Example: language en-US with
        // no mapping of its own, whose root en maps to an installed voice, returns 1078984704.
        if (state.GetLanguage() is var language && language is not null)
        {
            // 要求された言語である
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var voiceId) && HasVoice(voiceId))
                return 1080033280;

            // セグメントごとの分割ではroot要求になることがある
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var voiceId2) &&
                HasVoice(voiceId2))
                return 1078984704;

            // 要求された言語ではないけど、設定された言語エンジンを持っている
            if (language.LanguageEquals(Cydevex.Extensions.Languages.Iso639.ja) &&
                VoiceOption.JapaneseEngine.IsNotNullOrWhiteSpace())
            {
                // Japanese text scores this value only when the configured Japanese engine is one
                // of the two names.
                if (EngineEquals(VoiceOption.JapaneseEngine))
                    return 1077936128;
            }
            else
            {
                // Non-Japanese text is checked against the separate non-Japanese engine setting.
                if (VoiceOption.NoJapaneseEngine.IsNotNullOrWhiteSpace())
                {
                    if (EngineEquals(VoiceOption.NoJapaneseEngine))
                        return 1077936128;
                }
            }
        }
        else
        {
            // With no language in the state, only the any-language engine setting can lift the
            // score above the fallback.
            if (VoiceOption.AnyLanguageEngine.IsNotNullOrWhiteSpace())
            {
                if (EngineEquals(VoiceOption.AnyLanguageEngine))
                    return 1074790400;
            }
        }

        // Lowest positive score: the handler can still read the token when no other handler ranks
        // higher.
        return 4194304;
    }

    /// <summary>
    /// Returns the prefix of source that ends before the first boundary tag after index 0. The
    /// first token is always included, so a range that starts on a boundary tag still advances.
    /// Example: [text, text, foreign engine change, text] gives the first two tokens.
    /// </summary>
    public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state)
    {
        // A boundary is an engine change this handler cannot apply or a structural metadata tag;
        // plain text and other tags never end the range.
        bool IsEnd(ReadingToken next)
        {
            if (next.InnerToken is ITagToken tag)
            {
                switch (tag)
                {
                    case IEngineChangeTagToken change:
                        return !IsMyEngineChangeToken(change);
                    case IMetaDataTagToken meta:
                        // A metadata tag of no kind does not end the range, but document
                        // structure, document property and embedded data tags do.
                        return meta.Kind switch
                        {
                            MeteDataKind.None => false,
                            MeteDataKind.DocumentStructure => true,
                            MeteDataKind.DocumentProperty => true,
                            MeteDataKind.EmbedData => true,
                            _ => false,
                        };
                }
            }

            // Non-tag tokens and tags of any other type never end the range.
            return false;
        }

        // An empty source comes back unchanged.
        if (source.IsEmpty)
            return source;

        for (var index = 0; index < source.Length; index++)
        {
            // Index 0 is skipped so the leading token can never end its own range.
            if (index != 0)
            {
                var next = source.Span[index];

                if (IsEnd(next))
                    return source[..index];
            }
        }

        // No boundary found: the whole source is taken.
        return source;
    }

    /// <summary>
    /// Applies one tag to the shared state. Each case stores a copy of the current FsSettingDiff
    /// with one member replaced through a record with expression, so the previous diff object is
    /// never mutated.
    /// </summary>
    public void UpdateState(ReadingToken token, TokenHandlerState state)
    {
        // While the tag function lock says to ignore tags, the state is left as it is.
        if (tagFunctionLock.IgnoreTag.Value)
            return;

        // A state with no stored diff starts from an empty FsSettingDiff.
        var currentSetting = state.GetFsSetting() ?? new FsSettingDiff();

        switch (token.InnerToken)
        {
            case KindTag.Token kind:
                {
                    // Trimmed name is looked up; an unknown name leaves both the voice and the
                    // setting untouched.
                    var voiceName = kind.Value.Trim();
                    var v = synthesizeSystem.GetVoice(voiceName);
                    if (v is not null)
                    {
                        state.SetIVoice(v);
                        state.SetFsSetting(currentSetting with { Name = v.IdText });
                        _logger.OnTrace()?.ZLogTraceWithPayload(state.GetFsSetting(), "個人向け音声設定更新");
                    }

                    break;
                }

            // Male and female pitch tags leave the state unchanged; ToSource still passes their
            // text on to the synthesizer.
            case MalePitchTag.Token:
            case FemalePitchTag.Token:
                break;

            // ピッチ
            // MalePitchTag.Token値と合成しているのでTagPitchChangeの直接比較はfalse
            case PitchTag.Token pitch:
                // Pitch, speed, volume, tone, intonation and speed-rate cases each copy the tag
                // value into the matching diff member and log the new diff at trace level.
                state.SetFsSetting(currentSetting with { Pitch = pitch.Value });
                _logger.OnTrace()?.ZLogTraceWithPayload(state.GetFsSetting(), "個人向け音声設定更新");
                break;

            case SpeedTag.Token speed:
                state.SetFsSetting(currentSetting with { Speed = speed.Value });
                _logger.OnTrace()?.ZLogTraceWithPayload(state.GetFsSetting(), "個人向け音声設定更新");
                break;

            case VolumeTag.Token volume:
                state.SetFsSetting(currentSetting with { Volume = volume.Value });
                _logger.OnTrace()?.ZLogTraceWithPayload(state.GetFsSetting(), "個人向け音声設定更新");
                break;

            case ToneTag.Token tone:
                state.SetFsSetting(currentSetting with { Tone = tone.Value });
                _logger.OnTrace()?.ZLogTraceWithPayload(state.GetFsSetting(), "個人向け音声設定更新");
                break;

            case IntonationTag.Token intonation:
                state.SetFsSetting(currentSetting with { Intonation = intonation.Value });
                _logger.OnTrace()?.ZLogTraceWithPayload(state.GetFsSetting(), "個人向け音声設定更新");
                break;
            case SpeedRateTag.Token speedRate:
                state.SetFsSetting(currentSetting with { SpeedRate = speedRate.Value });
                _logger.OnTrace()?.ZLogTraceWithPayload(state.GetFsSetting(), "個人向け音声設定更新");
                break;

            case TagSvChange.Token change:
                {
                    // Handled like a kind tag: a known voice replaces the current voice and the
                    // Name member.
                    var voiceName = change.Value.Trim();
                    var v = synthesizeSystem.GetVoice(voiceName);
                    if (v is not null)
                    {
                        state.SetIVoice(v);
                        state.SetFsSetting(currentSetting with { Name = v.IdText });
                        _logger.OnTrace()?.ZLogTraceWithPayload(state.GetFsSetting(), "個人向け音声設定更新");
                    }

                    // The name JPN also switches to the default voice from GetVoice(). Because it
                    // starts from the diff as it was before this tag, it overrides any match made
                    // just above.
                    if (voiceName == "JPN")
                    {
                        var defaultVoice = synthesizeSystem.GetVoice();
                        if (defaultVoice is not null)
                        {
                            state.SetIVoice(defaultVoice);
                            state.SetFsSetting(currentSetting with { Name = defaultVoice.IdText });
                            _logger.OnTrace()?.ZLogTraceWithPayload(state.GetFsSetting(), "個人向け音声設定更新");
                        }
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Lazily yields one FsAudioData per token group. The starting setting comes from GetSetting
    /// and then follows the last setting change seen in each group, so a voice switch inside one
    /// sentence carries into the following sentences.
    /// </summary>
    public async IAsyncEnumerable<IAudioData> Handle(ReadOnlyMemory<ReadingToken> range, TokenHandlerState state, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var tokensList = Tokenize(range);

        var currentSetting = GetSetting(state);

        foreach (var tokens in tokensList)
        {
            // The sources are materialised first, so the same list can go to FsAudioData and be
            // searched for the last setting.
            var sourceArray = ToSource(tokens, currentSetting).ToReadOnlyList();

            yield return new FsAudioData(sourceArray, tokens, currentSetting, settingOwner, commonOption, synthesizer);

            // Groups without a setting source keep the previous setting.
            currentSetting = sourceArray.LastOrDefault(x => x.IsSetting)?.Setting ?? currentSetting;
        }
    }

    /// <summary>
    /// Pipeline: dictionary splitting of text tokens, then splitting by block, by language and by
    /// TokenizeByBreak(200), then grouping with CanAppend. The dictionary entries are fetched once
    /// for each call.
    /// </summary>
    private IEnumerable<IReadOnlyList<ReadingToken>> Tokenize(ReadOnlyMemory<ReadingToken> tokens)
    {
        var dic = dataStoreProvider.GetEntries();

        return tokens.ToEnumerable()
            .SelectMany(x => Dictionary(x, dic))
            .SelectMany(x => x.TokenizeByBlock())
            .SelectMany(x => x.TokenizeByLanguage())
            .SelectMany(x => x.TokenizeByBreak(200))
            .GroupContinue(CanAppend);

        // Returns false when the group's last token ends a block, a line, or a Japanese or English
        // sentence; an empty group accepts any token. Example: the group ["Hello."] refuses
        // "World", because "Hello." ends an English sentence.
        bool CanAppend(ReadingToken current, IReadOnlyList<ReadingToken> list)
        {
            if (list.Count == 0)
                return true;

            var last = list[list.Count - 1];
            if (last.IsBlockEnd ||
                last.IsEnfOfLine ||
                last.IsJapaneseEndOfSentence ||
                last.IsEnglishEndOfSentence)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Tags pass through untouched. Text is split around dictionary words found by
    /// invariant-culture matching on each entry's Word.
    /// </summary>
    private static IEnumerable<ReadingToken> Dictionary(ReadingToken readingToken, IReadOnlyList<VoiceDictionaryEntry> entries)
    {
        if (readingToken.IsTag)
        {
            yield return readingToken;
            yield break;
        }

        var tokens = readingToken.StringSegment
            .Tokenize(entries, x => x.Word, StringComparison.InvariantCulture)
            .Select(x => new ReadingToken(x));

        foreach (var t in tokens)
            yield return t;
    }

    /// <summary>
    /// A kind tag always belongs to this handler. A change tag belongs to it only when its trimmed
    /// value names a loaded voice, so JPN counts only if some voice answers Is("JPN").
    /// </summary>
    private bool IsMyEngineChangeToken(IEngineChangeTagToken engineChangeTagToken)
    {
        // Kindタグ変換は十分高い優先度で実行できる
        if (engineChangeTagToken is KindTag.Token)
            return true;

        // change:エンジン変更はキャラ変更も担当してるので
        // 現在のVoiceに存在すれば、十分高い優先度で実行できる
        if (engineChangeTagToken is TagSvChange.Token change)
        {
            // cang:JPNからネイティブ音声への切り換え
            var svChangeValue = change.Value.Trim();
            var target = synthesizeSystem.FsVoices.Value.FirstOrDefault(x => x.Is(svChangeValue));

            if (target is not null) return true;
        }

        return false;
    }

    /// <summary>
    /// Turns a group into synthesis sources, keeping its own running setting. Voice-change tags
    /// yield setting sources, prosody tags yield their raw text segment, any other tag yields
    /// nothing, and text yields a text source.
    /// </summary>
    private IEnumerable<FsVoiceSynthesizeSource> ToSource(IReadOnlyList<ReadingToken> tokens, FsSettingDiff initialSetting)
    {
        var currentSetting = initialSetting;

        foreach (var readingToken in tokens)
        {
            switch (readingToken.InnerToken)
            {
                case KindTag.Token kind:
                    // Here the Name member is set to the tag value as written, not to a looked-up
                    // voice's IdText as in UpdateState.
                    currentSetting = currentSetting with { Name = kind.Value };
                    yield return new FsVoiceSynthesizeSource(currentSetting);
                    break;

                case MalePitchTag.Token t:
                    yield return new FsVoiceSynthesizeSource(t.StringSegment);
                    break;

                case FemalePitchTag.Token t:
                    yield return new FsVoiceSynthesizeSource(t.StringSegment);
                    break;

                case PitchTag.Token t:
                    yield return new FsVoiceSynthesizeSource(t.StringSegment);
                    break;

                // これは内部能力で処理してくれないので
                case SpeedTag.Token t:
                    // Each prosody tag is forwarded as its original text, not as a setting change.
                    yield return new FsVoiceSynthesizeSource(t.StringSegment);
                    break;

                case SpeedRateTag.Token t:  // st:倍速
                    yield return new FsVoiceSynthesizeSource(t.StringSegment);
                    break;

                case VolumeTag.Token t:
                    yield return new FsVoiceSynthesizeSource(t.StringSegment);
                    break;

                case ToneTag.Token t:
                    yield return new FsVoiceSynthesizeSource(t.StringSegment);
                    break;

                case IntonationTag.Token t:
                    yield return new FsVoiceSynthesizeSource(t.StringSegment);
                    break;

                case TagSvChange.Token change:
                    {
                        // cang:JPNからネイティブ音声への切り換え
                        var svChangeValue = change.Value.Trim();
                        var target = synthesizeSystem.FsVoices.Value.FirstOrDefault(x => x.Is(svChangeValue));

                        // A change to a voice that is not loaded yields no source, and the running
                        // setting stays the same.
                        if (target is not null)
                        {
                            currentSetting = currentSetting with { Name = svChangeValue };
                            yield return new FsVoiceSynthesizeSource(currentSetting);
                        }

                        break;
                    }

                default:
                    {
                        // continue moves on to the next token, so tags of any other type produce
                        // no source.
                        if (readingToken.InnerToken is ITagToken)
                            continue;

                        yield return new FsVoiceSynthesizeSource(readingToken.StringSegment);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Chooses the starting voice name in this order: an FsVoice stored in the state, the exact
    /// language mapping, the root language mapping, the stored name if its voice already speaks the
    /// language, and finally the language's default voice.
    /// </summary>
    private FsSettingDiff GetSetting(TokenHandlerState state)
    {
        var currentSetting = state.GetFsSetting() ?? new FsSettingDiff();

        if (state.GetIVoice() is FsVoice v)
            return currentSetting with { Name = v.Name };

        if (state.GetLanguage() is var language && language is not null)
        {
            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language, out var voiceId))
            {
                var lv = synthesizeSystem.GetVoice(voiceId);

                if (lv is not null)
                    return currentSetting with { Name = lv.Name };
            }

            if (LanguageVoiceProvider.LanguageVoices.TryGetValue(language.GetRoot(), out var voiceId2))
            {
                var lv = synthesizeSystem.GetVoice(voiceId2);

                if (lv is not null)
                    return currentSetting with { Name = lv.Name };
            }

            {
                // Keeps the stored voice when its language already equals the requested one,
                // rather than switching to the language default.
                var cvoiceId = currentSetting.Name;
                if (cvoiceId is not null)
                {
                    var lv = synthesizeSystem.GetVoice(cvoiceId);

                    if (lv is not null)
                    {
                        if (lv.Language.LanguageEquals(language))
                            return currentSetting;
                    }
                }
            }

            {
                // Falls back to the voice that GetVoice returns for the language; if there is
                // none, the stored setting is kept.
                var defaultVoice = synthesizeSystem.GetVoice(language);

                if (defaultVoice is not null)
                {
                    currentSetting = currentSetting with { Name = defaultVoice.Name };
                }
            }
        }

        // With no language, or with no voice found, the stored setting is returned as it is.
        return currentSetting;
    }
}
