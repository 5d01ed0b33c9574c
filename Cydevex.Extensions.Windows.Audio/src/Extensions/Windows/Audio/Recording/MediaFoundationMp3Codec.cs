/*
 * Describes the Media Foundation MP3 codec: its .mp3 extension, its media type, and sample rates
 * of 44.1, 48 and 32 kHz at 16 bits in stereo or mono. Bitrate choices come from Media Foundation
 * at call time through the helper. A single shared Instance and the subtype Guid are exposed
 * statically.
 */
using Cydevex.Extensions.Audio.Recording;
using NAudio.MediaFoundation;

namespace Cydevex.Extensions.Windows.Audio.Recording;

public sealed class MediaFoundationMp3Codec : ICodec
{
    public string Name => "MP3";
    public string Extension { get; } = ".mp3";
    public string Description { get; } = "Microsoft MP3 Audio encoder";
    public AudioEncoderMediaType MediaType { get; } = AudioEncoderMediaType.Mp3;
    public IReadOnlyList<int> SupportedSampleRate { get; } = new[] { 44100, 48000, 32000 };
    public IReadOnlyList<int> SupportedBitDepth { get; } = new[] { 16 };
    public IReadOnlyList<int> SupportedChannel { get; } = new[] { 2, 1 };

    public IReadOnlyList<int> GetSupportedBitrate(int sampleRate, int bits, int channel)
    {
        return Guid.GetSupportedBitrate(sampleRate, bits, channel);
    }

    public static Guid Guid { get; } = AudioSubtypes.MFAudioFormat_MP3;
    public static ICodec Instance { get; } = new MediaFoundationMp3Codec();
}
