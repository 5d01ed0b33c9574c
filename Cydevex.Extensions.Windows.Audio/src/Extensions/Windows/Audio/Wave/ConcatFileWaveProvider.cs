/*
 * Plays a list of WAV files back to back as one provider, converting each one to the shared
 * WaveFormat through a Media Foundation resampler. Read keeps calling ReadCurrentOrNext until the
 * caller's count is filled or no file has data left, so one call can span a file boundary.
 * FileIndex and the open provider are the only state, and they only move forward, so the provider
 * cannot be rewound.
 */
using NAudio.Wave;

using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.IO;

using System.IO;

namespace Cydevex.Extensions.Windows.Audio.Wave;

public class ConcatFileWaveProvider : IWaveProvider
{
    public ConcatFileWaveProvider(FilePath[] wavFiles, WaveFormat waveFormat)
    {
        this.WaveFormat = waveFormat;
        this.Files = wavFiles;
        // -1 means no file is open yet, so the first read advances to index 0.
        this.FileIndex = -1;
    }

    public ConcatFileWaveProvider(FilePath[] wavFiles, int samplingRate, int bitDepth, int channelCount)
    {
        this.WaveFormat = new(samplingRate, bitDepth, channelCount);
        this.Files = wavFiles;
        this.FileIndex = -1;
    }

    public FilePath[] Files { get; }

    public int FileIndex { get; private set; }

    private DisposableWaveProvider? WaveProvider { get; set; }

    public WaveFormat WaveFormat { get; }

    public int Read(byte[] buffer, int offset, int count)
    {
        var total = 0;
        var position = offset;
        var remaining = count;

        while (true)
        {
            var read = this.ReadCurrentOrNext(buffer, position, remaining);

            if (read <= 0)
            {
                return total;
            }

            total += read;

            if (total == count)
            {
                return total;
            }

            if (total > count)
            {
                return total;
            }

            remaining -= read;
            position += read;
        }
    }

    private int ReadCurrentOrNext(byte[] buffer, int offset, int count)
    {
        if (this.ReadCurrent(buffer, offset, count, out var r1))
        {
            return r1;
        }

        int r2;
        // Loops past files that are missing or give no data. ReadNext returns true either when a
        // file yields bytes or once the list is exhausted, and in the second case r2 is 0.
        while (!this.ReadNext(buffer, offset, count, out r2))
        {
        }

        return r2;
    }

    private bool ReadCurrent(byte[] buffer, int offset, int count, out int read)
    {
        read = this.ReadCore(buffer, offset, count);
        return read > 0;
    }

    private bool ReadNext(byte[] buffer, int offset, int count, out int read)
    {
        // Once past the last file, returns true with 0 so the loop in ReadCurrentOrNext stops.
        if (this.FileIndex >= this.Files.Length)
        {
            read = 0;
            return true;
        }

        this.SelectNextWaveFile();
        read = this.ReadCore(buffer, offset, count);
        return read > 0;
    }

    private void SelectNextWaveFile()
    {
        if (this.WaveProvider is not null)
        {
            this.WaveProvider.Dispose();
            this.WaveProvider = null;
        }

        // When this moves past the last file, WaveProvider stays null. The next ReadCore then
        // returns 0, and the following ReadNext reports the end.
        this.FileIndex++;

        if (this.FileIndex >= this.Files.Length)
        {
            return;
        }

        var f = this.Files[this.FileIndex];
        if (File.Exists(f) is false)
        {
            return;
        }

        var reader = new WaveFileReader(f);
        // The previous provider was disposed above, so at most one file is open at a time.
        this.WaveProvider = new DisposableWaveProvider(reader, w => new MediaFoundationResampler(w, this.WaveFormat));
    }

    private int ReadCore(byte[] buffer, int offset, int count)
    {
        if (this.WaveProvider is null)
        {
            return 0;
        }

        return this.WaveProvider.Read(buffer, offset, count);
    }
}
