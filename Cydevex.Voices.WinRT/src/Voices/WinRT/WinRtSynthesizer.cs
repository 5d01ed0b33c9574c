/*
 * Prepares text for WinRT speech synthesis by running a sequence of sources through two dictionary
 * passes before handing it to LowLevelWinRtVoiceSynthesizer. The mute pass drops words listed for
 * the active voice, and the SAPI pass replaces listed words with their readings. Both passes are
 * lazy iterators chained together, so no dictionary work happens until the low-level synthesizer
 * enumerates the result. Setting sources pass through unchanged and switch the voice whose
 * dictionaries apply to later text.
 */
using System.Buffers;
using System.Reactive.Disposables;
using Microsoft.Extensions.Options;
using NAudio.Wave;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tokenizers;
using Cydevex.Extensions.Threading;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.WinRT.Synthesize;

namespace Cydevex.Voices.WinRT;

[Disposable(nameof(_d))]
public sealed partial class WinRtSynthesizer : IDisposable
{
    private readonly WinRtVoiceRegistry _voiceRegistry;
    private readonly SapiDataStoreProvider _sapiDataStoreProvider;
    private readonly MuteDataStoreProvider _muteDataStoreProvider;

    public WinRtSynthesizer(
        WinRtVoiceRegistry voiceRegistry,
        SapiDataStoreProvider sapiDataStoreProvider,
        MuteDataStoreProvider muteDataStoreProvider)
    {
        _voiceRegistry = voiceRegistry;
        _sapiDataStoreProvider = sapiDataStoreProvider;
        _muteDataStoreProvider = muteDataStoreProvider;
    }

    /// <summary>
    /// Wraps a single string as a one-element text source, so plain text goes through the same
    /// dictionary pipeline as a mixed sequence.
    /// </summary>
    public Task Synthesize(
        string text,
        WinRtSetting setting,
        IBufferWriter<byte> writer,
        LockBag<WaveFormat> formatChannel,
        CancellationToken cancellationToken)
    {
        return Synthesize(
            new[] { new WinRtSynthesizeSource(text) },
            setting,
            writer,
            formatChannel,
            cancellationToken);
    }

    public Task Synthesize(
        IEnumerable<WinRtSynthesizeSource> source,
        WinRtSetting setting,
        IBufferWriter<byte> writer,
        LockBag<WaveFormat> formatChannel,
        CancellationToken cancellationToken)
    {
        // Mute removal runs before SAPI replacement, so a muted word is already gone before any
        // reading could be substituted for it.
        var muteApplied = ApplyMuteDictionary(source, setting);
        var processed = ApplySapiDictionary(muteApplied, setting);
        return LowLevelWinRtVoiceSynthesizer.Synthesize(
            processed,
            setting,
            writer,
            formatChannel,
            cancellationToken);
    }

    private IEnumerable<WinRtSynthesizeSource> ApplyMuteDictionary(
        IEnumerable<WinRtSynthesizeSource> sequence,
        WinRtSetting initialSetting)
    {
        var currentSetting = initialSetting;
        foreach (var s in sequence)
        {
            // The voice is looked up for each item from the current setting's Id, and
            // FirstOrDefault gives null when no registered voice matches.
            var currentVoice = _voiceRegistry.WinRtVoices.Value.FirstOrDefault(x => x.Is(currentSetting.Id));
            if (s.IsText)
            {
                var muteEntries = _muteDataStoreProvider.GetEntries(currentVoice).Select(x => x.Word).ToReadOnlyList();
                // Matched tokens are discarded and the unmatched segments are joined back
                // together; with the mute word "um", "um hello" becomes " hello".
                var muteEntryText = s.Text.Tokenize(muteEntries, StringComparison.InvariantCulture).Where(x => !x.Matched).Select(x => x.StringSegment.Value ?? "").JoinString("");
                yield return new WinRtSynthesizeSource(muteEntryText);
            }
            else if (s.IsSetting && s.Setting is { } settingDiff)
            {
                yield return s;
                // The setting is yielded first and then folded into currentSetting, so only the
                // text items after it use the new voice; sources that are neither text nor a
                // non-null setting are dropped.
                currentSetting = settingDiff.Apply(currentSetting);
            }
        }
    }

    private IEnumerable<WinRtSynthesizeSource> ApplySapiDictionary(
        IEnumerable<WinRtSynthesizeSource> sequence,
        WinRtSetting initialSetting)
    {
        var currentSetting = initialSetting;
        foreach (var s in sequence)
        {
            var currentVoice = _voiceRegistry.WinRtVoices.Value.FirstOrDefault(x => x.Is(currentSetting.Id));
            if (s.IsText)
            {
                var sapiEntries = _sapiDataStoreProvider.GetEntries(currentVoice).ToReadOnlyList();
                var entryText = ReplaceWithReadings(s, sapiEntries);
                yield return new WinRtSynthesizeSource(entryText);
            }
            else if (s.IsSetting && s.Setting is { } settingDiff)
            {
                yield return s;
                currentSetting = settingDiff.Apply(currentSetting);
            }
        }
    }

    /// <summary>
    /// Returns an empty string for null or empty text; otherwise each token matched against an
    /// entry's Word is replaced by that entry's Reading, so an entry with Word "AI" and Reading "ei
    /// ai" turns "AI test" into "ei ai test".
    /// </summary>
    internal static string ReplaceWithReadings(WinRtSynthesizeSource s, IReadOnlyList<SapiEntry> entries)
    {
        return s.Text.IsNullOrEmpty()
            ? ""
            : s.Text.Tokenize(entries, static entry => entry.Word, StringComparison.InvariantCulture)
                .Select(ReadingOf)
                .JoinString("");
    }

    internal static string ReadingOf(Cydevex.Extensions.Text.Tokens.PatternMatchToken<SapiEntry> token) =>
        token is { Matched: true, Pattern: { } entry }
            ? entry.Reading
            : token.StringSegment.Value ?? "";
}
