/*
 * Serializable AAC settings that become either a whole-file encoder or a streaming file encoder.
 * Both are built through the helper's Guid extensions with bit depth fixed at 16. When
 * EnableAntiNoise is set, each encoder's input provider is wrapped in an AacAntiNoiseWaveProvider
 * configured with AntiNoisePower. Otherwise the provider passes through unchanged.
 */
using NAudio.Wave;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.Windows.Audio.Wave;

namespace Cydevex.Extensions.Windows.Audio.Recording;

public sealed record MediaFoundationAacEncodeProfile(
    Guid Guid,
    string Name,
    int Bitrate,
    int SampleRate,
    int Channel,
    bool EnableAntiNoise,
    int AntiNoisePower
) : IEncodeProfile
{
    /// <summary>
    /// Built-in preset with a fixed identity Guid: 192 kbps, 44.1 kHz stereo, with anti-noise
    /// enabled at power 16.
    /// </summary>
    public static MediaFoundationAacEncodeProfile AacPreferred { get; } =
        new(new Guid("F7901EB9-23F4-4B41-AD4C-6AF4B9A5BA9B"), "AAC-おすすめ", 192000, 44100, 2, true, 16);

    public ICodec Codec => MediaFoundationAacCodec.Instance;

    /// <summary>
    /// For AacPreferred this renders the name, then "192kbps 44.1kHz 16Bit 2ch", then the
    /// anti-noise suffix with 16. Bitrate is integer-divided, so 128999 would show as 128kbps.
    /// </summary>
    public string DisplayString => $"{Name} {Bitrate / 1000}kbps {SampleRate / 1000d:0.#}kHz 16Bit {Channel}ch" +
                                   (EnableAntiNoise ? $" ノイズ対策 {AntiNoisePower}" : "");

    public IEncoder GetEncoder()
    {
        // Bitrate is only a target here; the helper snaps it to the nearest bitrate Media
        // Foundation reports for this sample rate and channel count.
        return MediaFoundationAacCodec.Guid.GetEncoder(
            Bitrate, SampleRate, 16, Channel,
            provider =>
            {
                if (!EnableAntiNoise)
                {
                    return provider;
                }

                IWaveProvider withNoise =
                    new AacAntiNoiseWaveProvider(provider, new AacAntiNoiseWaveProvider.Options(AntiNoisePower));
                return withNoise;
            });
    }

    public IStreamEncoder GetStreamEncoder(string path)
    {
        return MediaFoundationAacCodec.Guid.GetStreamEncoder(
            path,
            Bitrate, SampleRate, 16, Channel,
            provider =>
            {
                if (!EnableAntiNoise)
                {
                    return provider;
                }

                IWaveProvider withNoise =
                    new AacAntiNoiseWaveProvider(provider, new AacAntiNoiseWaveProvider.Options(AntiNoisePower));
                return withNoise;
            });
    }
}
