/*
 * Turns text, optionally interleaved with setting changes, into audio bytes written to a
 * caller-supplied buffer writer. The input goes lazily through a mute pass, an FS dictionary pass
 * and a SAPI dictionary pass, and adjacent text pieces are then joined so each run between setting
 * changes is synthesized once with the setting in effect at that point. Each run flows through
 * pipes: the engine writes either into a stretch pipe or straight into a sink pipe, an optional
 * time stretcher moves data from the stretch pipe to the sink pipe, and a copier drains the sink
 * pipe into the caller's writer.
 */
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.IO.Pipelines;
using System.Reactive.Disposables;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.Extensions.Text.Tokenizers;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.FS.Dictionary;
using Cydevex.Voices.FS.Setting;

namespace Cydevex.Voices.FS;

[Disposable]
[Logging]
public sealed partial class FsVoiceSynthesizer(FsVoiceSynthesizeSystem synthesizeSystem, FineSpeechDataStoreProvider fineSpeechDataStoreProvider, SapiDataStoreProvider sapiDataStoreProvider, MuteDataStoreProvider muteDataStoreProvider) : IDisposable
{
    private readonly FsVoiceSynthesizeSystem _synthesizeSystem = synthesizeSystem;
    private readonly FineSpeechDataStoreProvider _fineSpeechDataStoreProvider = fineSpeechDataStoreProvider;
    private readonly SapiDataStoreProvider _sapiDataStoreProvider = sapiDataStoreProvider;
    private readonly MuteDataStoreProvider _muteDataStoreProvider = muteDataStoreProvider;

    /// <summary>
    /// Wraps the plain string as a single text item, so it goes through the same dictionary passes
    /// as a sequence.
    /// </summary>
    public Task Synthesize(string text, FsSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        return Synthesize([new FsVoiceSynthesizeSource(text)], setting, writer, cancellationToken);
    }

    /// <summary>
    /// The passes are chained lazy iterators, so nothing is tokenized until the loop below pulls
    /// items, and each pass tracks settings from the same starting setting.
    /// </summary>
    public async Task Synthesize(IEnumerable<FsVoiceSynthesizeSource> source, FsSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        var afterMute = ApplyMuteDictionary(source, setting);
        var afterFsDictionary = ApplyFsDictionary(afterMute, setting);
        var afterSapiDictionary = ApplySapiDictionary(afterFsDictionary, setting);
        var joined = ConcatContinuedText(afterSapiDictionary);

        var currentSetting = setting;
        foreach (var s in joined)
        {
            if (s.IsText)
            {
                await SynthesizeText(s.Text.Value, currentSetting, writer, cancellationToken);
            }
            else if (s.IsSetting)
            {
                // Diffs accumulate: a diff that changes Name makes every later text run use that
                // voice until another diff changes it.
                currentSetting = s.Setting.Apply(currentSetting);
            }
        }
    }

    private async Task SynthesizeText(StringSegment source, FsSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        // When no wrapper exists for the current voice name, the run yields no audio and no error.
        var fsWrapper = _synthesizeSystem.GetFsWrapper(setting.Name);
        if (fsWrapper is not null)
        {
            var sinkPipe = new System.IO.Pipelines.Pipe();
            // A stretch pipe is created only when Fast differs from 1.0 by more than 0.01; for
            // example 1.005 writes straight to the sink pipe, while 1.5 goes through the
            // stretcher.
            var fastPipe = Math.Abs(setting.Fast - 1.0f) > 0.01 ? new System.IO.Pipelines.Pipe() : null;

            var synthesizeTask = Task.Run(() => SynthesizeAsync(fsWrapper, setting, source, fastPipe?.Writer ?? sinkPipe.Writer, cancellationToken), cancellationToken);
            // Without a stretch pipe the reader is null and this task does nothing, so the sink
            // pipe's writer is completed by SynthesizeAsync instead.
            var fastTask = Task.Run(() => FastModeAsync(setting.Fast, fastPipe?.Reader, sinkPipe.Writer, cancellationToken), cancellationToken);
            // The copy finishes only once the sink pipe's writer is completed, which is why both
            // producers complete their writers in finally blocks.
            var sinkTask = Task.Run(() => sinkPipe.Reader.CopyToAsync(writer, cancellationToken), cancellationToken);

            await Task.WhenAll([synthesizeTask, fastTask, sinkTask])
                .ConfigureAwait(false);
        }
    }

    private static async Task SynthesizeAsync(FsWrapper fsWrapper, FsSetting setting, StringSegment source, PipeWriter sink, CancellationToken cancellationToken)
    {
        try
        {
            fsWrapper.ApplySettings(setting);
            fsWrapper.SynthesizeText(source.Value ?? "", sink, cancellationToken);
        }
        finally
        {
            // Completing the writer, whether or not synthesis threw, is what lets the downstream
            // reader see the end of data.
            await sink.CompleteAsync()
                .ConfigureAwait(false);
        }
    }

    private static async Task FastModeAsync(float ratio, PipeReader? reader, PipeWriter writer, CancellationToken cancellationToken)
    {
        if (reader is not null && writer is not null)
        {
            try
            {
                PipePicolaTimeStretcher.Stretch(reader, writer, ratio, 22050);
            }
            finally
            {
                // When stretching is active, this is the only place the sink pipe's writer is
                // completed, so it is completed even when the stretcher throws.
                await writer.CompleteAsync().ConfigureAwait(false);
            }
        }
        else
        {
            // No stretching is needed here; the engine wrote directly into the sink pipe and
            // completes it itself.
            await Task.CompletedTask;
        }
    }

    /// <summary>
    /// Removes muted words from text items, using the word list for the voice named by the setting
    /// in effect; for a mute word "uh", "uh hello" becomes " hello". Setting items pass through and
    /// update the tracked setting after being yielded.
    /// </summary>
    private IEnumerable<FsVoiceSynthesizeSource> ApplyMuteDictionary(
        IEnumerable<FsVoiceSynthesizeSource> sequence,
        FsSetting initialSetting)
    {
        var currentSetting = initialSetting;

        foreach (var s in sequence)
        {
            // The voice may be null when no voice matches the name, and it is passed to the entry
            // lookup as is.
            var voice = _synthesizeSystem.FsVoices.Value.FirstOrDefault(x => x.Is(currentSetting.Name));

            if (s.IsText)
            {
                // Entries are fetched again for each text item, so a voice change takes effect on
                // the next text.
                var words = _muteDataStoreProvider.GetEntries(voice)
                    .Select(x => x.Word)
                    .ToReadOnlyList();

                var result = s.Text.Value.Value.Tokenize(words, StringComparison.InvariantCulture)
                    .Where(x => !x.Matched)
                    .Select(x => x.StringSegment.Value ?? "")
                    .JoinString();

                yield return new FsVoiceSynthesizeSource(new StringSegment(result));
            }
            else if (s.IsSetting)
            {
                var diff = s.Setting;
                if (diff is { } x)
                {
                    yield return s;
                    currentSetting = x.Apply(currentSetting);
                }
                else
                {
                    yield return s;
                }
            }
            else
            {
                yield return s;
            }
        }
    }

    /// <summary>
    /// Splits each text into tokens against the FS dictionary and marks matched tokens, so the SAPI
    /// pass leaves those pieces unchanged. Items that are neither text nor setting are not yielded.
    /// </summary>
    private IEnumerable<FsVoiceSynthesizeSource> ApplyFsDictionary(
        IEnumerable<FsVoiceSynthesizeSource> sequence,
        FsSetting initialSetting)
    {
        var fsEntries = _fineSpeechDataStoreProvider.GetEntries()
            .Proxy(x => x.Word);

        foreach (var s in sequence)
        {
            if (s.IsText)
            {
                foreach (var token in s.Text.Value.Tokenize(fsEntries, StringComparison.InvariantCulture))
                {
                    if (token.Matched)
                    {
                        yield return new(token.StringSegment, true);
                    }
                    else
                    {
                        yield return new(token.StringSegment);
                    }
                }
            }
            else if (s.IsSetting)
            {
                yield return s;
            }
        }
    }

    /// <summary>
    /// Replaces words in unmarked text with their SAPI readings when the current setting enables
    /// the SAPI dictionary; matched tokens become the entry's Reading and other tokens keep their
    /// text.
    /// </summary>
    private IEnumerable<FsVoiceSynthesizeSource> ApplySapiDictionary(
        IEnumerable<FsVoiceSynthesizeSource> sequence,
        FsSetting initialSetting)
    {
        var currentSetting = initialSetting;

        foreach (var s in sequence)
        {
            // The voice is looked up before a setting item in this iteration is applied, so it
            // reflects the setting before that item.
            var voice = _synthesizeSystem.FsVoices.Value.FirstOrDefault(x => x.Is(currentSetting.Name));
            // Setting items are never caught by this branch, so a later diff can still turn the
            // SAPI dictionary back on.
            if (!currentSetting.UseSapiDictionary && !s.IsSetting)
            {
                yield return s;
            }
            else if (s is { IsText: true, IsInDictionary: false })
            {
                var entries = _sapiDataStoreProvider.GetEntries(voice).ToReadOnlyList();

                var result = s.Text.Value.Value.Tokenize(entries, x => x.Word, StringComparison.InvariantCulture)
                    .Select(token => token is { Matched: true, Pattern: { } x } ? x.Reading : token.StringSegment.Value ?? "")
                    .JoinString();

                yield return new FsVoiceSynthesizeSource(new StringSegment(result));
            }
            else if (s is { IsSetting: true })
            {
                var diff = s.Setting;
                if (diff is { } x)
                {
                    yield return s;
                    currentSetting = x.Apply(currentSetting);
                }
                else
                {
                    yield return s;
                }
            }
            else
            {
                yield return s;
            }
        }
    }

    /// <summary>
    /// Accumulates text until a setting item arrives, emitting the gathered text first; for [a, b,
    /// setting, c] this yields [ab, setting, c]. Empty runs are not emitted, and joined items lose
    /// their dictionary marking.
    /// </summary>
    private IEnumerable<FsVoiceSynthesizeSource> ConcatContinuedText(IEnumerable<FsVoiceSynthesizeSource> sequence)
    {
        string text = "";

        foreach (var s in sequence)
        {
            if (s.IsText)
            {
                text += s.Text ?? "";
            }

            if (s.IsSetting)
            {
                if (text.IsNotNullOrEmpty())
                {
                    yield return new FsVoiceSynthesizeSource(text);
                    text = "";
                }

                yield return s;
            }
        }

        if (text.IsNotNullOrEmpty())
        {
            yield return new FsVoiceSynthesizeSource(text);
        }
    }
}

/// <summary>
/// Holds either a piece of text or a setting diff, chosen by the constructor used; IsInDictionary
/// is set only by the two-argument constructor and is otherwise false.
/// </summary>
public sealed record FsVoiceSynthesizeSource
{
    public FsVoiceSynthesizeSource(StringSegment text, bool isInDictionary)
    {
        IsText = true;
        Text = text;
        IsInDictionary = isInDictionary;
    }

    public FsVoiceSynthesizeSource(StringSegment text)
    {
        IsText = true;
        Text = text;
    }

    public FsVoiceSynthesizeSource(FsSettingDiff setting)
    {
        IsSetting = true;
        Setting = setting;
    }

    /// <summary>
    /// Lets callers use Text without a null check once IsText is true.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Text))]
    public bool IsText { get; }

    [MemberNotNullWhen(true, nameof(Setting))]
    public bool IsSetting { get; }

    public bool IsInDictionary { get; }

    public StringSegment? Text { get; init; }

    public FsSettingDiff? Setting { get; init; }
}
