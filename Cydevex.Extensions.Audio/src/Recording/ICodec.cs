/*
 * Describes an encoder codec: its identity, its media type, and the sample rates, bit depths and
 * channel counts it accepts. GetSupportedBitrate gives the valid bitrates for one combination of
 * those three.
 */
#region

using System.Collections.Generic;

#endregion

namespace Cydevex.Extensions.Audio.Recording;

public enum AudioEncoderMediaType
{
    Unknown,
    Wav,
    Mp3,
    Aac,
    Wma
}

public interface ICodec
{
    string Name { get; }
    string Extension { get; }
    string Description { get; }
    AudioEncoderMediaType MediaType { get; }

    IReadOnlyList<int> SupportedSampleRate { get; }
    IReadOnlyList<int> SupportedBitDepth { get; }
    IReadOnlyList<int> SupportedChannel { get; }

    IReadOnlyList<int> GetSupportedBitrate(int sampleRate, int bits, int channel);
}
