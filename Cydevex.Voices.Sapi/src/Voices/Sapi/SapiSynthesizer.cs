/*
 * Synthesizes SAPI audio into a buffer writer from text, or from a stream that mixes text with
 * setting changes. Input passes through two lazy filters, first mute-word removal and then reading
 * substitution, before the low-level synthesizer consumes it. Each filter applies setting items as
 * they pass, so a text item's dictionary belongs to the voice in effect at that point in the
 * stream.
 */
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.Sapi.Synthesize;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tokenizers;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.Voices.Sapi.Voice;



namespace Cydevex.Voices.Sapi;

public sealed class SapiSynthesizer
{
    private readonly SapiVoiceRegistry _voiceRegistry;
    private readonly SapiDataStoreProvider _sapiDataStoreProvider;
    private readonly MuteDataStoreProvider _muteDataStoreProvider;

    public SapiSynthesizer(SapiVoiceRegistry voiceRegistry, SapiDataStoreProvider sapiDataStoreProvider, MuteDataStoreProvider muteDataStoreProvider)
    {
        _voiceRegistry = voiceRegistry;
        _sapiDataStoreProvider = sapiDataStoreProvider;
        _muteDataStoreProvider = muteDataStoreProvider;
    }

    public Task Synthesize(string text, SapiSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        // A plain string becomes a one-item list, so it takes the same pipeline as the sequence
        // overload.
        return Synthesize([new SapiSynthesizeSource(text)], setting, writer, cancellationToken);
    }

    public Task Synthesize(IEnumerable<SapiSynthesizeSource> source, SapiSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        // Muting runs first, so readings that the SAPI dictionary inserts are never muted; both
        // filters use yield, so nothing runs until the low-level synthesizer enumerates.
        return LowLevelSapiSynthesizer.Synthesize(ApplySapiDictionary(ApplyMuteDictionary(source, setting), setting), setting, writer, cancellationToken);
    }

    private IEnumerable<SapiSynthesizeSource> ApplyMuteDictionary(IEnumerable<SapiSynthesizeSource> sequence, SapiSetting initialSetting)
    {
        SapiSetting currentSetting = initialSetting;
        foreach (var item in sequence)
        {
            // The voice is looked up again for every item because an earlier setting item may have
            // switched it; FirstOrDefault gives null when no registered voice matches.
            var voice = _voiceRegistry.SapiVoices.Value.FirstOrDefault(x => x.Is(currentSetting.Voice));

            if (item.IsText)
            {
                var regex = _muteDataStoreProvider.GetEntries(voice).Select(x => x.Word).ToReadOnlyList();
                // Tokens that match a mute word are dropped, and the remaining segments are joined
                // with no separator, so the text around them is kept as it is.
                var text = item.Text.Tokenize(regex, StringComparison.InvariantCulture).Where(x => !x.Matched).Select(x => x.StringSegment.Value ?? "").JoinString("");
                yield return new SapiSynthesizeSource(text);
            }
            else if (item.IsSetting)
            {
                var settingDiff = item.Setting;
                // A setting item with a null Setting is dropped, as is any item that is neither
                // text nor a setting.
                if (settingDiff is not null)
                {
                    yield return item;
                    currentSetting = settingDiff.Apply(currentSetting);
                }
            }
        }

    }

    private IEnumerable<SapiSynthesizeSource> ApplySapiDictionary(IEnumerable<SapiSynthesizeSource> sequence, SapiSetting initialSetting)
    {
        SapiSetting currentSetting = initialSetting;
        foreach (var item in sequence)
        {
            // This works the same way as the mute filter: the voice comes from the setting in
            // effect, and setting items are forwarded before they are applied.
            var voice = _voiceRegistry.SapiVoices.Value.FirstOrDefault(x => x.Is(currentSetting.Voice));

            if (item.IsText)
            {
                var entries = _sapiDataStoreProvider.GetEntries(voice).ToReadOnlyList();
                var text = ReplaceWithReadings(item, entries);
                yield return new SapiSynthesizeSource(text);
            }
            else if (item.IsSetting)
            {
                var settingDiff = item.Setting;
                if (settingDiff is not null)
                {
                    yield return item;
                    currentSetting = settingDiff.Apply(currentSetting);
                }
            }
        }
    }

    /// <summary>
    /// Null or empty text gives an empty string; otherwise every token is mapped through ToReading
    /// and the results are joined.
    /// </summary>
    internal static string ReplaceWithReadings(SapiSynthesizeSource s, IReadOnlyList<SapiEntry> entries) => s.Text.IsNullOrEmpty() ? "" :
        s.Text.Tokenize(entries, x => x.Word, StringComparison.InvariantCulture).Select(ToReading).JoinString();

    internal static string ToReading(PatternMatchToken<SapiEntry> token)
    {
        // A matched token that has an entry becomes that entry's Reading; any other token keeps
        // its own text, or an empty string when its segment has no value.
        return token is {Matched: true } && (token.Pattern is { } entry) ? entry.Reading : token.StringSegment.Value ?? "";
    }
}
