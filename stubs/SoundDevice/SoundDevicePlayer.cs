// Stands in for a sound output device where the machine has none: Cydevex.Extensions.Windows.Audio's PlayerFactory creates
// NAudio's WasapiOut, DirectSoundOut or WaveOutEvent, which need a sound card. These players
// consume the audio as a sound card would: the provider is read in blocks of 100 ms at real-time
// pace (or faster, by the factory's speed factor), Pause holds the reading, Stop ends it, and
// PlaybackStopped is raised when the audio has run out or playback was stopped.
using NAudio.Wave;
using Cydevex.Extensions.Audio.Player;

namespace SoundDevice;

/// <summary>
/// Creates players that play at <paramref name="speed"/> times real time; PositiveInfinity reads as
/// fast as the provider gives.
/// </summary>
public sealed class SoundDevicePlayerFactory(double speed = 1.0) : IPlayerFactory
{
    public IWavePlayer Create() => new SoundDevicePlayer(speed);
}

public sealed class SoundDevicePlayer(double speed) : IWavePlayer
{
    private readonly object _sync = new();
    private readonly ManualResetEventSlim _running = new(true);
    private IWaveProvider? _provider;
    private Thread? _thread;
    private volatile PlaybackState _state = PlaybackState.Stopped;

    public PlaybackState PlaybackState => _state;

    public WaveFormat OutputWaveFormat => _provider?.WaveFormat ?? new WaveFormat();

    public float Volume { get; set; } = 1.0f;

    public event EventHandler<StoppedEventArgs>? PlaybackStopped;

    public void Init(IWaveProvider waveProvider)
    {
        _provider = waveProvider;
    }

    public void Play()
    {
        lock (_sync)
        {
            if (_provider is null) throw new InvalidOperationException("Init must be called before Play.");
            if (_state == PlaybackState.Playing) return;

            var resume = _state == PlaybackState.Paused;
            _state = PlaybackState.Playing;
            _running.Set();
            if (resume) return;

            _thread = new Thread(Run) { IsBackground = true, Name = nameof(SoundDevicePlayer) };
            _thread.Start(_provider);
        }
    }

    public void Pause()
    {
        lock (_sync)
        {
            if (_state != PlaybackState.Playing) return;
            _state = PlaybackState.Paused;
            _running.Reset();
        }
    }

    public void Stop()
    {
        lock (_sync)
        {
            if (_state == PlaybackState.Stopped) return;
            _state = PlaybackState.Stopped;
            _running.Set();
        }
    }

    private void Run(object? state)
    {
        var provider = (IWaveProvider)state!;
        var format = provider.WaveFormat;
        var blockAlign = Math.Max(format.BlockAlign, 1);
        var buffer = new byte[Math.Max(format.AverageBytesPerSecond / 10 / blockAlign, 1) * blockAlign];
        Exception? error = null;
        var played = TimeSpan.Zero;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        try
        {
            while (_state != PlaybackState.Stopped)
            {
                if (_state == PlaybackState.Paused)
                {
                    clock.Stop();
                    _running.Wait();
                    clock.Start();
                    continue;
                }

                var read = provider.Read(buffer, 0, buffer.Length);
                if (read <= 0) break;

                // Real-time pace: wait until the audio handed over so far would have been heard.
                played += TimeSpan.FromSeconds((double)read / format.AverageBytesPerSecond);
                var due = played / speed - clock.Elapsed;
                if (due > TimeSpan.Zero) Thread.Sleep(due);
            }
        }
        catch (Exception e)
        {
            error = e;
        }

        _state = PlaybackState.Stopped;
        PlaybackStopped?.Invoke(this, new StoppedEventArgs(error));
    }

    public void Dispose()
    {
        Stop();
        if (_thread is { } thread && thread != Thread.CurrentThread) thread.Join();
        _running.Dispose();
    }
}
