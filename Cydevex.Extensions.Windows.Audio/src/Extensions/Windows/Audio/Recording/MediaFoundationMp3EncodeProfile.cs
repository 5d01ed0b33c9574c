/*
 * Serializable MP3 settings that build whole-file or streaming encoders through the helper, with
 * bit depth fixed at 16 and no input filter. Two presets with fixed identity Guids are provided,
 * at 192 kbps and 320 kbps, both 44.1 kHz stereo.
 */
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.Windows.Audio.Wave;

namespace Cydevex.Extensions.Windows.Audio.Recording;

public sealed record MediaFoundationMp3EncodeProfile(Guid Guid, string Name, int Bitrate, int SampleRate, int Channel)
    : IEncodeProfile
{
    public static MediaFoundationMp3EncodeProfile Mp3Default { get; } =
        new(new Guid("5FD18293-59CD-4B76-A915-2FA225589936"), "MP3", 192000, 44100, 2);
    public static MediaFoundationMp3EncodeProfile Mp3Best { get; } =
        new(new Guid("63B358B9-B976-4501-BFD4-9CBDB4F95B2E"), "MP3-最高音質", 320000, 44100, 2);

    public ICodec Codec => MediaFoundationMp3Codec.Instance;
    /// <summary>
    /// Mp3Best, for example, renders its name followed by "320kbps 44.1kHz 16Bit 2ch".
    /// </summary>
    public string DisplayString => $"{Name} {Bitrate / 1000}kbps {SampleRate / 1000d:0.#}kHz 16Bit {Channel}ch";

    public IEncoder GetEncoder()
    {
        return MediaFoundationMp3Codec.Guid.GetEncoder(Bitrate, SampleRate, 16, Channel);
    }

    public IStreamEncoder GetStreamEncoder(string path)
    {
        return MediaFoundationMp3Codec.Guid.GetStreamEncoder(path, Bitrate, SampleRate, 16, Channel);
    }
}
