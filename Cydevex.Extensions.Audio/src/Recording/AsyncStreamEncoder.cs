/*
 * Runs a synchronous stream encoder's work as tasks on one ThreadTaskScheduler named after the
 * encode profile, so creating, writing and disposing all go through the same scheduler. Initialize
 * must complete first: it asks the profile for an encoder for the path, and until then InputFormat
 * and WriteAsync throw InvalidOperationException. DisposeAsync disposes the encoder on the
 * scheduler, clears it, then disposes the scheduler; before Initialize it does nothing.
 */
using NAudio.Wave;
using Cydevex.Extensions.Threading.Tasks;

namespace Cydevex.Extensions.Audio.Recording;

public interface IAsyncStreamEncoder : IAsyncDisposable
{
    WaveFormat InputFormat { get; }

    Task WriteAsync(IWaveProvider waveProvider, CancellationToken cancellationToken);
}

public sealed class AsyncStreamEncoder : IAsyncStreamEncoder
{
    private readonly IEncodeProfile _profile;

    private readonly ThreadTaskScheduler _taskScheduler;

    private readonly TaskFactory _taskFactory;

    private IStreamEncoder? _streamEncoder;

    public AsyncStreamEncoder(IEncodeProfile profile)
    {
        _profile = profile;
        _taskScheduler = new(profile.Name);
        _taskFactory = new(_taskScheduler);
    }

    public WaveFormat InputFormat
    {
        get
        {
            var inputFormat = _streamEncoder?.InputFormat;
            return inputFormat ?? throw new InvalidOperationException();
        }
    }

    public async Task WriteAsync(IWaveProvider waveProvider, CancellationToken cancellationToken)
    {
        if (_streamEncoder == null)
        {
            throw new InvalidOperationException("StreamEncoder is not initialized.");
        }
        // The token is passed to StartNew, so it can stop a write that has not started yet but
        // does not interrupt one already running.
        await _taskFactory.StartNew(() => _streamEncoder.Write(waveProvider), cancellationToken);
    }

    public async ValueTask DisposeAsync()
    {
        if (_streamEncoder != null)
        {
            await _taskFactory.StartNew(() => _streamEncoder.Dispose());
            _streamEncoder = null;
            _taskScheduler.Dispose();
        }
    }

    public async Task Initialize(string path, CancellationToken cancellationToken)
    {
        _streamEncoder = await _taskFactory.StartNew(() =>
        {
            return _profile.GetStreamEncoder(path);
        }, cancellationToken);
    }
}
