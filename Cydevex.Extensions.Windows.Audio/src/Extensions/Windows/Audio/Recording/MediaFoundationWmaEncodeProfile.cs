/*
 * Describes WMA encoding settings identified by a Guid and offers two predefined profiles. It
 * hands out Media Foundation encoders built from the profile's bitrate and sample rate, always at
 * 16 bits and 2 channels.
 */
using Cydevex.Extensions.Audio.Recording;
using System;

namespace Cydevex.Extensions.Windows.Audio.Recording;

// ReSharper disable once InconsistentNaming
public sealed record MediaFoundationWmaEncodeProfile(Guid Guid, string Name, int Bitrate, int SampleRate) : IEncodeProfile
{
    /// <summary>
    /// 192kbps 44.1kHz
    /// </summary>
    public static MediaFoundationWmaEncodeProfile WmaDefault { get; } =
        new(new Guid("3864A3D1-81C0-44FC-8187-96BC736CB16A"), "WMA", 192_040, 44100);

    /// <summary>
    /// 440kbps 44.1kHz
    /// </summary>
    public static MediaFoundationWmaEncodeProfile WmaBest { get; } =
        new(new Guid("DAFD98F6-90F6-45F9-9F32-D47A9DFB0958"), "WMA-最高音質", 440_016, 44100);

    public ICodec Codec => MediaFoundationWmaCodec.Instance;
    /// <summary>
    /// Bitrate uses integer division, so WmaDefault shows as "WMA 192kbps 44.1kHz 16Bit 2ch"
    /// (192040 / 1000 = 192, and 44100 / 1000.0 = 44.1).
    /// </summary>
    public string DisplayString => $"{Name} {Bitrate / 1000}kbps {SampleRate / 1000.0:0.#}kHz 16Bit 2ch";

    public IEncoder GetEncoder()
    {
        return MediaFoundationEncoderHelper.GetEncoder(MediaFoundationWmaCodec.Guid, Bitrate, SampleRate, 16, 2);
    }

    public IStreamEncoder GetStreamEncoder(string path)
    {
        return MediaFoundationEncoderHelper.GetStreamEncoder(MediaFoundationWmaCodec.Guid, path,
            Bitrate, SampleRate, 16, 2);
    }
}
