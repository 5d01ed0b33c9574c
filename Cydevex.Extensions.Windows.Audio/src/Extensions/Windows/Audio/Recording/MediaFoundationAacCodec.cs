/*
 * Describes the Media Foundation AAC codec: its .m4a extension, its media type, and the 44.1 or 48
 * kHz, 16-bit, stereo or mono formats it offers. Bitrate choices are queried from Media Foundation
 * on each call.
 */
using Cydevex.Extensions.Audio.Recording;
using NAudio.MediaFoundation;

namespace Cydevex.Extensions.Windows.Audio.Recording;

public sealed class MediaFoundationAacCodec : ICodec
{
    public string Name { get; } = "AAC";
    public string Extension { get; } = ".m4a";
    public string Description { get; } = "Microsoft Media Foundation AAC MediaFoundationEncoder";
    public AudioEncoderMediaType MediaType { get; } = AudioEncoderMediaType.Aac;
    public IReadOnlyList<int> SupportedSampleRate { get; } = new[] { 44100, 48000 };
    public IReadOnlyList<int> SupportedBitDepth { get; } = new[] { 16 };
    public IReadOnlyList<int> SupportedChannel { get; } = new[] { 2, 1 };

    public IReadOnlyList<int> GetSupportedBitrate(int sampleRate, int bits, int channel)
    {
        return Guid.GetSupportedBitrate(sampleRate, bits, channel);
    }

    /// <summary>
    /// The profiles use this static subtype Guid to build encoders through the helper's Guid
    /// extensions. Instance is the one shared descriptor they return.
    /// </summary>
    public static Guid Guid { get; } = AudioSubtypes.MFAudioFormat_AAC;
    public static ICodec Instance { get; } = new MediaFoundationAacCodec();
}
