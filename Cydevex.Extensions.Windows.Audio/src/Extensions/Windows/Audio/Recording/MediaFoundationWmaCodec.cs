/*
 * Describes the Media Foundation Windows Media Audio V9 codec: its .wma extension, its media type,
 * and 44.1 or 48 kHz at 16 bits, stereo only. Bitrate options are queried from Media Foundation on
 * each call through the helper. A shared Instance and the subtype Guid are exposed statically.
 */
using Cydevex.Extensions.Audio.Recording;
using NAudio.MediaFoundation;

namespace Cydevex.Extensions.Windows.Audio.Recording;

public sealed class MediaFoundationWmaCodec : ICodec
{
    public string Name => "WMA";
    public string Extension { get; } = ".wma";
    public string Description { get; } = "Microsoft Windows Media Audio encoder";
    public AudioEncoderMediaType MediaType { get; } = AudioEncoderMediaType.Wma;
    public IReadOnlyList<int> SupportedSampleRate { get; } = new[] { 44100, 48000 };
    public IReadOnlyList<int> SupportedBitDepth { get; } = new[] { 16 };
    /// <summary>
    /// Only two channels are offered, unlike AAC and MP3, which also list mono.
    /// </summary>
    public IReadOnlyList<int> SupportedChannel { get; } = new[] { 2 };

    public IReadOnlyList<int> GetSupportedBitrate(int sampleRate, int bits, int channel)
    {
        return Guid.GetSupportedBitrate(sampleRate, bits, channel);
    }

    public static Guid Guid { get; } = AudioSubtypes.MFAudioFormat_WMAudioV9;
    public static ICodec Instance { get; } = new MediaFoundationWmaCodec();
}
