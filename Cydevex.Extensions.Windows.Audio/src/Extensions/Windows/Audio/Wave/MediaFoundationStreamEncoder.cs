using System.Runtime.InteropServices;
using NAudio.MediaFoundation;
using NAudio.Wave;
using Cydevex.Extensions.Audio.Recording;

namespace Cydevex.Extensions.Windows.Audio.Wave;

/// <summary>
/// Encodes every Write into one Media Foundation output file, one sample after another; the file
/// is finished on Dispose. Input in any format other than InputFormat is resampled first.
/// </summary>
public sealed class MediaFoundationStreamEncoder : IStreamEncoder
{
    private readonly Func<IWaveProvider, IWaveProvider>? _filter;
    private readonly IMFSinkWriter _writer;
    private readonly int _streamIndex;
    private long _position;

    public MediaFoundationStreamEncoder(MediaType outputMediaType, string path, WaveFormat inputFormat, Func<IWaveProvider, IWaveProvider>? filter = null)
    {
        InputFormat = inputFormat;
        _filter = filter;

        var attributes = MediaFoundationApi.CreateAttributes(1);
        attributes.SetUINT32(MediaFoundationAttributes.MF_READWRITE_ENABLE_HARDWARE_TRANSFORMS, 1);
        try
        {
            // The container is chosen from the file extension.
            MediaFoundationInterop.MFCreateSinkWriterFromURL(path, null, attributes, out _writer);
        }
        finally
        {
            Marshal.ReleaseComObject(attributes);
        }

        var inputMediaType = new MediaType(inputFormat);
        try
        {
            _writer.AddStream(outputMediaType.MediaFoundationObject, out _streamIndex);
            _writer.SetInputMediaType(_streamIndex, inputMediaType.MediaFoundationObject, null);
        }
        finally
        {
            Marshal.ReleaseComObject(inputMediaType.MediaFoundationObject);
        }

        _writer.BeginWriting();
    }

    public WaveFormat InputFormat { get; }

    /// <summary>
    /// Drains the provider; its samples are timed on after those of the previous calls.
    /// </summary>
    public void Write(IWaveProvider waveProvider)
    {
        if (!waveProvider.WaveFormat.Equals(InputFormat))
        {
            waveProvider = new MediaFoundationResampler(waveProvider, InputFormat);
        }

        if (_filter is not null)
        {
            waveProvider = _filter.Invoke(waveProvider);
        }

        // Four seconds of input per sample, as NAudio's MediaFoundationEncoder does.
        var managedBuffer = new byte[InputFormat.AverageBytesPerSecond * 4];
        while (true)
        {
            var read = waveProvider.Read(managedBuffer, 0, managedBuffer.Length);
            if (read == 0)
            {
                break;
            }

            var buffer = MediaFoundationApi.CreateMemoryBuffer(read);
            var sample = MediaFoundationApi.CreateSample();
            try
            {
                sample.AddBuffer(buffer);
                buffer.Lock(out var pointer, out _, out _);
                Marshal.Copy(managedBuffer, 0, pointer, read);
                buffer.SetCurrentLength(read);
                buffer.Unlock();

                // Sample times are in 100 ns units.
                var duration = TimeSpan.TicksPerSecond * read / InputFormat.AverageBytesPerSecond;
                sample.SetSampleTime(_position);
                sample.SetSampleDuration(duration);
                _writer.WriteSample(_streamIndex, sample);
                _position += duration;
            }
            finally
            {
                Marshal.ReleaseComObject(sample);
                Marshal.ReleaseComObject(buffer);
            }
        }
    }

    public void Dispose()
    {
        _writer.DoFinalize();
        Marshal.ReleaseComObject(_writer);
    }
}
