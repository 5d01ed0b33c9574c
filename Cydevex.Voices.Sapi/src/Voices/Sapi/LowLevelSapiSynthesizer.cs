/*
 * Turns text into headerless 22050 Hz, 16-bit mono PCM by chaining up to four concurrent stages
 * through pipes: SAPI synthesis, an optional time stretch, an optional low-pass filter, and a
 * final copy into the caller's buffer writer. Skipped stages get null pipe ends and return at
 * once, and the stage before them writes straight into the next pipe that exists. Each stage
 * completes its own pipe writer, which ends the next stage's read loop. A run can switch voice,
 * volume and rate between texts.
 */
using System.Buffers;
using System.IO.Pipelines;
using System.Speech.AudioFormat;
using System.Speech.Synthesis;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Cydevex.Extensions;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Threading;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Sapi.Setting;
using Cydevex.Voices.Sapi.Synthesize;

namespace Cydevex.Voices.Sapi;

[Logging]
public static class LowLevelSapiSynthesizer
{
    /// <summary>
    /// Shared by every stage, so the stretch and filter sample rates always match what SAPI
    /// produces.
    /// </summary>
    private static readonly SpeechAudioFormatInfo AudioInfo = new SpeechAudioFormatInfo(
        22050, AudioBitsPerSample.Sixteen, AudioChannel.Mono);

    #region 合成

    public static Task Synthesize(string text, SapiSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken)
        => Synthesize(new[] { new SapiSynthesizeSource(text), }, setting, writer, cancellationToken);

    public static async Task Synthesize(IEnumerable<SapiSynthesizeSource> source, SapiSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        // The stretch stage is only inserted when the speed factor is away from 1 by more than
        // 0.01, so 1.005 skips it and 1.5 uses it.
        var toFastPipe =
            Math.Abs(setting.Fast - 1d) > 0.01
                ? new Pipe()
                : null;
        var toHighCutPipe =
            setting.HighCutFilter
                ? new Pipe()
                : null;
        var toSinkPipe = new Pipe();

        // Each writer falls back to the next existing pipe: with Fast 1.5 and no filter, synthesis
        // feeds the fast pipe and the stretcher feeds the sink; with Fast 1 and the filter on,
        // synthesis feeds the filter pipe and FastTask gets a null reader.
        var t1 = Task.Run(() => SynthesizeTask(source, setting, toFastPipe?.Writer ?? toHighCutPipe?.Writer ?? toSinkPipe.Writer, cancellationToken), cancellationToken);
        var t2 = Task.Run(() => FastTask(setting.Fast, toFastPipe?.Reader, toHighCutPipe?.Writer ?? toSinkPipe.Writer, cancellationToken), cancellationToken);
        var t3 = Task.Run(() => HighCutTask(toHighCutPipe?.Reader, toSinkPipe.Writer, cancellationToken), cancellationToken);
        var t4 = Task.Run(() => toSinkPipe.Reader.CopyToAsync(writer, cancellationToken), cancellationToken);

        // Awaiting all four stages surfaces an exception from any of them.
        await Task.WhenAll(t1, t2, t3, t4);
    }

    private static async Task SynthesizeTask(IEnumerable<SapiSynthesizeSource> source, SapiSetting setting, PipeWriter writer, CancellationToken cancellationToken)
    {
        // A synthesizer is created for each call, so a call that starts on the thread freed by
        // another call's await does not share it.
        using var synthesizer = new SpeechSynthesizer();
        UpdateSettings(synthesizer, setting);
        // SAPI writes raw samples with no WAV header into the pipe.
        synthesizer.SetOutputToAudioStream(writer.AsStream(), AudioInfo);

        var currentSetting = setting;
        foreach (var item in source)
        {
            if (item.IsSetting)
            {
                // Setting items stack on the current settings instead of the base, so later texts
                // keep earlier changes.
                currentSetting = item.Setting.Apply(currentSetting);
                UpdateSettings(synthesizer, currentSetting);
            }

            if (item.IsText)
            {
                await SynthesizeAsync(synthesizer, item.Text ?? "", cancellationToken);
            }
        }

        // Completing the writer lets the downstream stage see the end of the data and finish.
        await writer.CompleteAsync();
    }

    private static async Task SynthesizeAsync(SpeechSynthesizer synthesizer, string text, CancellationToken cancellationToken)
    {
        // Completed by SpeakCompleted, so each text is fully spoken before the loop sends the next
        // one to the same synthesizer.
        var tcs = new TaskCompletionSource();

        void OnSpeakCompleted(object? sender, SpeakCompletedEventArgs e)
        {
            if (sender is SpeechSynthesizer completedSynthesizer)
            {
                // The handler removes itself because the same synthesizer raises SpeakCompleted
                // again for later texts, and a second SetResult on this source would throw.
                completedSynthesizer.SpeakCompleted -= OnSpeakCompleted;
                tcs.SetResult();
            }
        }

        synthesizer.SpeakCompleted += OnSpeakCompleted;

        synthesizer.SpeakAsync(text);
        // Cancelling stops the speech, which still raises SpeakCompleted, so the wait below ends;
        // a token already cancelled stops this text at once.
        using var registration = cancellationToken.Register(synthesizer.SpeakAsyncCancelAll);
        await tcs.Task;
    }

    private static async Task FastTask(float ratio, PipeReader? reader, PipeWriter? writer, CancellationToken cancellationToken)
    {
        if (reader is null || writer is null)
        {
            await Task.CompletedTask;
            return;
        }

        // Runs synchronously inside the Task.Run worker and returns once the reader is exhausted.
        PipePicolaTimeStretcher.Stretch(reader, writer, ratio, AudioInfo.SamplesPerSecond);
        await writer.CompleteAsync().ConfigureAwait(false);
    }

    private static async Task HighCutTask(PipeReader? reader, PipeWriter? writer, CancellationToken cancellationToken)
    {
        if (reader is null || writer is null)
        {
            await Task.CompletedTask;
            return;
        }

        // Filters at the shared sample rate with the fixed values 6000 and 0.3.
        Filter.LowPassFilter(reader, writer, AudioInfo.SamplesPerSecond, 6000f, 0.3f);
        await writer.CompleteAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Picks the voice first, then maps volume and speed through SapiValueFixer into SAPI's own
    /// ranges.
    /// </summary>
    private static void UpdateSettings(SpeechSynthesizer synthesizer, SapiSetting setting)
    {
        SelectVoice(synthesizer, setting.Voice);
        synthesizer.Volume = SapiValueFixer.FixVolume(setting.Volume);
        synthesizer.Rate = SapiValueFixer.FixSpeed(setting.Speed);
    }

    private static void SelectVoice(SpeechSynthesizer synthesizer, string? voiceName)
    {
        // Matches installed voices case-insensitively, then selects by the installed voice's exact
        // name.
        var installedVoice = synthesizer.GetInstalledVoices()
            .FirstOrDefault(x => string.Equals(x.VoiceInfo.Name, voiceName, StringComparison.OrdinalIgnoreCase));
        if (installedVoice is not null)
        {
            synthesizer.SelectVoice(installedVoice.VoiceInfo.Name);
        }
        else
        {
            // A blank name keeps whatever voice is already selected, while any other unmatched
            // name is passed to SAPI as given.
            if (voiceName.IsNullOrWhiteSpace())
            {
                return;
            }
            synthesizer.SelectVoice(voiceName);
        }
    }

    #endregion
}
