/*
 * Describes PCM WAV output settings identified by a Guid, with a default mono profile and a
 * CD-format stereo one. It builds wave encoders or file stream encoders from a WaveFormat made of
 * SampleRate, Bits and Channel.
 */
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.Windows.Audio.Wave;
using System;

namespace Cydevex.Extensions.Windows.Audio.Recording;

public sealed record WaveEncodeProfile(Guid Guid, string Name, int SampleRate, int Bits, int Channel) : IEncodeProfile
{
    /// <summary>
    /// 22.05kHz 16Bits モノラル
    /// </summary>
    public static WaveEncodeProfile WavDefault { get; } =
        new(new Guid("473F93BF-6DF9-4C93-9F9E-6C3A94573064"), "WAV-既定", 22050, 16, 1);

    /// <summary>
    /// CD 44.1kHz 16Bits ステレオ
    /// </summary>
    public static WaveEncodeProfile WavCd { get; } =
        new(new Guid("30B5992A-5AFA-48A1-A2C6-5A0D1FFC9120"), "WAV-CD形式", 44100, 16, 2);

    public ICodec Codec => Wav.Instance;
    /// <summary>
    /// For WavCd this yields "WAV-CD形式 44.1kHz 16Bit 2ch"; the format "0.#" keeps at most one
    /// decimal place.
    /// </summary>
    public string DisplayString => $"{Name} {SampleRate / 1000.0:0.#}kHz 16Bit {Channel}ch";

    public IEncoder GetEncoder() => new WaveEncoder(new NAudio.Wave.WaveFormat(SampleRate, Bits, Channel));

    public IStreamEncoder GetStreamEncoder(string path)
    {
        var waveFormat = new NAudio.Wave.WaveFormat(SampleRate, Bits, Channel);
        return new WaveStreamEncoder(path, waveFormat);
    }
}
