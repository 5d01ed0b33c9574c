#region

using System;
using NAudio.Wave;

#endregion

namespace Cydevex.Extensions.Audio.Player;

public sealed class EmptyWavePlayer : IWavePlayer
{
    public void Dispose()
    {
    }

    /// <summary>
    /// This property has no setter, so it keeps the enum default, Stopped.
    /// </summary>
    public PlaybackState PlaybackState { get; }
    public WaveFormat OutputWaveFormat { get; } = new();
    public event EventHandler<StoppedEventArgs>? PlaybackStopped;

    public void Play()
    {
        OnPlaybackStopped(new StoppedEventArgs());
    }

    public void Stop()
    {
    }

    public void Pause()
    {
    }

    public void Init(IWaveProvider waveProvider)
    {
    }

    public float Volume { get; set; }


    private void OnPlaybackStopped(StoppedEventArgs e)
    {
        PlaybackStopped?.Invoke(this, e);
    }
}
