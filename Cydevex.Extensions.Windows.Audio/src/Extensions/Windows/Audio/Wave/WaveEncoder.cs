/*
 * Writes a whole WAV file by resampling the given provider to the configured format through Media
 * Foundation. Media Foundation is started before the resampler is created and shut down after the
 * file is written.
 */
using NAudio.MediaFoundation;
using NAudio.Wave;
using Cydevex.Extensions.Audio.Recording;

namespace Cydevex.Extensions.Windows.Audio.Wave;

internal sealed class WaveEncoder : IEncoder
{
    public WaveEncoder(WaveFormat waveFormat)
    {
        WaveFormat = waveFormat;
    }

    public WaveFormat WaveFormat { get; }

    public void Save(string path, IWaveProvider waveProvider)
    {
        MediaFoundationApi.Startup();

        // Quality 60 is the top of the resampler's 1–60 range.
        using var resampler = new MediaFoundationResampler(waveProvider, WaveFormat)
        {
            ResamplerQuality = 60
        };

        WaveFileWriter.CreateWaveFile(path, resampler);

        MediaFoundationApi.Shutdown();
    }
}
