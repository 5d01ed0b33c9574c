/*
 * Turns text into raw PCM audio with System.Speech. A synthesizer is taken from per-thread
 * storage, configured from SapiSetting, and bound to an in-memory stream in the best mono 16-bit
 * PCM format its voice offers. It is then fed sources in which setting items change volume, rate
 * and voice before the text that follows is spoken. The bytes pass through an optional time
 * stretch and then an optional low-pass filter, both at that format's sample rate, and are
 * returned with the format.
 */
using System.Runtime.Serialization;
using System.Speech.AudioFormat;
using System.Speech.Synthesis;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Threading;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Sapi.Setting;
using ZLogger;

namespace Cydevex.Voices.Sapi.Synthesize;

/// <summary>
/// SAPI音声合成の下位関数
/// </summary>
[Logging("StaticLogger", "_logger")]
public static class LowLevelSapiSynthesizer
{
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger("LowLevelSapiSynthesizer");

    private static readonly SpeechAudioFormatInfo AudioInfo16 =
        new(16000, AudioBitsPerSample.Sixteen, AudioChannel.Mono);

    private static readonly SpeechAudioFormatInfo AudioInfo22 =
        new(22050, AudioBitsPerSample.Sixteen, AudioChannel.Mono);

    /// <summary>
    /// SAPIによる音声合成
    /// </summary>
    public static Task<LowLevelSpeechResult> Synthesize(
        string text,
        SapiSetting setting,
        CancellationToken cancellationToken)
    {
        return Synthesize([new SapiSynthesizeSource(text)], setting, cancellationToken);
    }

    /// <summary>
    /// SAPIによる音声合成
    /// </summary>
    public static async Task<LowLevelSpeechResult> Synthesize(
        IEnumerable<SapiSynthesizeSource> source,
        SapiSetting setting,
        CancellationToken cancellationToken)
    {
        // Each post-processing step returns its input unchanged when disabled; the token is
        // checked only before an enabled stretch or filter runs, not while speaking.
        var (wav, om) = await SynthesizeTask(source, setting, cancellationToken);
        return new LowLevelSpeechResult(
            HighCutTask(
                FastTask(
                    wav,
                    setting.Fast,
                    om.SamplesPerSecond,
                    cancellationToken),
                setting.HighCutFilter,
                om.SamplesPerSecond,
                cancellationToken),
            om);
    }

    private static async Task<LowLevelSpeechResult> SynthesizeTask(
        IEnumerable<SapiSynthesizeSource> source,
        SapiSetting setting,
        CancellationToken cancellationToken)
    {
        using var ms = new MemoryStream();
        // The base setting is applied before the format is chosen, so the format matches the voice
        // that setting selects.
        var synthesizer = ThreadStaticStorage<SpeechSynthesizer>.Get(() => new SpeechSynthesizer());
        UpdateSettings(synthesizer, setting);
        var info = GetBestAudioFormat(synthesizer.Voice);
        // The output format is fixed here: later setting items may switch voice, but audio is
        // still written in this format, which is the one returned with the bytes.
        synthesizer.SetOutputToAudioStream(ms, info);

        var localSetting = setting;
        foreach (var src in source)
        {
            if (src.IsSetting)
            {
                // Settings accumulate: each setting item is applied on top of the previous result,
                // not on top of the base setting.
                localSetting = src.Setting.Apply(localSetting);
                UpdateSettings(synthesizer, localSetting);
            }

            if (src.IsText)
            {
                synthesizer.Speak(src.Text ?? "");
            }
        }

        return new LowLevelSpeechResult(ms.ToArray(), info);
    }

    private static SpeechAudioFormatInfo GetBestAudioFormat(VoiceInfo selectedVoice)
    {
        if (selectedVoice.SupportedAudioFormats.Count <= 0)
        {
            return AudioInfo16;
        }

        try
        {
            // Among mono 16-bit PCM formats the highest sample rate wins; for example, if 11025
            // and 22050 are offered, 22050 is chosen. With no match, MaxBy yields null and the 16
            // kHz default is used, as it is when the query throws.
            var format = selectedVoice.SupportedAudioFormats
                             .Where(x => x.EncodingFormat == EncodingFormat.Pcm)
                             .Where(x => x.ChannelCount == 1 && x.BitsPerSample == 16)
                             .MaxBy(x => x.SamplesPerSecond);
            if (format != null)
            {
                return format;
            }
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"{e.Message}");
        }

        return AudioInfo16;
    }

    private static byte[] FastTask(byte[] data, float ratio, int sampleRate, CancellationToken cancellationToken)
    {
        // Ratios within 0.01 of 1, such as 1.005, skip stretching and return the same array.
        if (Math.Abs(ratio - 1) < 0.01)
        {
            return data;
        }

        cancellationToken.ThrowIfCancellationRequested();

        return ArrayPicolaTimeStretcher16.Stretch(data, ratio, sampleRate);
    }

    private static byte[] HighCutTask(byte[] data, bool highCut, int sampleRate, CancellationToken cancellationToken)
    {
        if (!highCut)
        {
            return data;
        }

        cancellationToken.ThrowIfCancellationRequested();
        return Filter.LowPassFilter(data, sampleRate, 6000, 0.3f);
    }

    private static void UpdateSettings(SpeechSynthesizer synthesizer, SapiSetting setting)
    {
        // SpeechSynthesizer accepts Volume from 0 to 100 and Rate from -10 to 10; the setting
        // values pass through SapiValueFixer before they are assigned.
        synthesizer.Volume = SapiValueFixer.FixVolume(setting.Volume);
        synthesizer.Rate = SapiValueFixer.FixSpeed(setting.Speed);
        SelectVoice(synthesizer, setting.Voice);
    }

    private static void SelectVoice(SpeechSynthesizer synthesizer, string voiceName)
    {
        try
        {
            // An enabled installed voice that matches case-insensitively is selected by its exact
            // installed name.
            var insVoice = synthesizer.GetInstalledVoices()
                .FirstOrDefault(x => x.Enabled && string.Equals(x.VoiceInfo.Name, voiceName, StringComparison.OrdinalIgnoreCase));
            if (insVoice != null)
            {
                synthesizer.SelectVoice(insVoice.VoiceInfo.Name);
                return;
            }

            // A blank name with no match leaves the current voice in place.
            if (voiceName.IsNullOrWhiteSpace())
            {
                // 選択したくない
                return;
            }
        }
        catch (Exception)
        {
            // Ignore
        }

        try
        {
            // Reached when no enabled voice matched or the lookup threw; any failure here is
            // swallowed, so the synthesizer keeps its previous voice.
            synthesizer.SelectVoice(voiceName);
        }
        catch (Exception)
        {
            // Ignore
        }
    }
}
