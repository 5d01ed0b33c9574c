/*
 * Describes the WAV codec: its name, extension and media type, plus the sample rates, bit depths
 * and channel counts offered for it. Everything is exposed through the single shared Instance.
 */
using Cydevex.Extensions.Audio.Recording;
using System.Collections.Generic;

namespace Cydevex.Extensions.Windows.Audio.Recording;

public sealed class Wav : ICodec
{
    public static ICodec Instance { get; } = new Wav();

    public string Name { get; } = "WAV";

    public string Extension { get; } = ".wav";

    public string Description { get; } = "WAVE";

    public AudioEncoderMediaType MediaType { get; } = AudioEncoderMediaType.Wav;

    public IReadOnlyList<int> SupportedSampleRate { get; } =
        [8000, 11025, 16000, 22050, 32000, 44100, 48000, 88200, 96000, 176400, 192000];

    public IReadOnlyList<int> SupportedBitDepth { get; } = [8, 16, 24];

    public IReadOnlyList<int> SupportedChannel { get; } = [2, 1];

    /// <summary>
    /// The only bitrate is the product of the three inputs, for example 44100 × 16 × 2 = 1,411,200.
    /// </summary>
    public IReadOnlyList<int> GetSupportedBitrate(int sampleRate, int bits, int channel) =>
        new[] { sampleRate * bits * channel };
}
