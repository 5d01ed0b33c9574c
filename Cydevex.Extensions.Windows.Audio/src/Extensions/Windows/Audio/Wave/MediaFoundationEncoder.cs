/*
 * Encodes a wave provider to a file with Media Foundation, using the media type chosen for the
 * subtype GUID, the input format and Bps as the desired bit rate. If a filter is set, it wraps the
 * input before encoding.
 */
using NAudio.MediaFoundation;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.IO;

using System;

namespace Cydevex.Extensions.Windows.Audio.Wave;

internal sealed class MediaFoundationEncoder : IEncoder
{
    private readonly Guid _guid;
    private readonly Func<IWaveProvider, IWaveProvider>? _filter;

    public MediaFoundationEncoder(Guid guid, WaveFormat waveFormat, int bps, Func<IWaveProvider, IWaveProvider>? filter = null)
    {
        this._guid = guid;
        this._filter = filter;
        this.WaveFormat = waveFormat;
        this.Bps = bps;
    }

    public int Bps { get; }

    public WaveFormat WaveFormat { get; }

    public void Save(string path, IWaveProvider waveProvider)
    {
        var output = PathHelper.AsFilePath(path).EnsureParentDirectoryExists();

        // Media Foundation is started before the encoder is built and shut down after Encode.
        MediaFoundationApi.Startup();
        using var encoder = new NAudio.Wave.MediaFoundationEncoder(NAudio.Wave.MediaFoundationEncoder.SelectMediaType(this._guid, this.WaveFormat, this.Bps));

        if (this._filter is not null)
        {
            waveProvider = this._filter.Invoke(waveProvider);
        }

        encoder.Encode(output, waveProvider);
        MediaFoundationApi.Shutdown();
    }
}
