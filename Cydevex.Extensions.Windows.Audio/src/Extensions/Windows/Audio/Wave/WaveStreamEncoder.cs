/*
 * Streams PCM into a WAV file at a fixed input format. The constructor creates the parent
 * directory and opens the writer. Each Write drains a provider into the file, resampling through
 * Media Foundation when the provider's format differs. Dispose pads an empty file with 100 ms of
 * silence before closing the writer.
 */
using NAudio.Wave;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.IO;

namespace Cydevex.Extensions.Windows.Audio.Wave;

public sealed class WaveStreamEncoder : IStreamEncoder
{
    private readonly string _path;
    private readonly WaveFileWriter _waveFileWriter;

    public WaveStreamEncoder(string path, WaveFormat inputFormat)
    {
        _path = path;
        InputFormat = inputFormat;
        path.AsFilePath().EnsureParentDirectoryExists();
        _waveFileWriter = new WaveFileWriter(path, inputFormat);
    }

    public void Dispose()
    {
        // Padding has to run before the writer is disposed, because it writes through that same
        // writer.
        EnsureWritten();
        _waveFileWriter.Dispose();
    }

    public WaveFormat InputFormat { get; }

    public void Write(IWaveProvider sourceProvider)
    {
        if (!sourceProvider.WaveFormat.Equals(InputFormat))
        {
            sourceProvider = new MediaFoundationResampler(sourceProvider, InputFormat);
        }

        // After any resampling the format equals InputFormat, so the buffer holds four seconds of
        // audio. At 44.1 kHz 16-bit stereo, 176400 bytes per second gives 705600 bytes.
        var buffer = new byte[sourceProvider.WaveFormat.AverageBytesPerSecond * 4];

        while (true)
        {
            var bytesRead = sourceProvider.Read(buffer, 0, buffer.Length);
            // The loop ends only when the provider returns zero bytes, so a provider that never
            // reports its end keeps this loop running.
            if (bytesRead == 0)
            {
                break;
            }

            _waveFileWriter.Write(buffer, 0, bytesRead);
        }
    }

    private void EnsureWritten()
    {
        // WaveFileWriterは書き込みが無いとファイルが作られない問題があり
        // 録音開始して0バイト以下で停止すると破損ファイルになるので回避する
        if (_waveFileWriter.Position <= 0)
        {
            using var silenceWaveStream = new SilenceWaveStream(TimeSpan.FromMilliseconds(100), InputFormat);
            Write(silenceWaveStream);
        }
    }
}
