/*
 * Lets callers await a player's PlaybackStopped event as a task.
 */
#region

using System;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;

#endregion

namespace Cydevex.Extensions.Audio.Player;

public static class WavePlayerExtension
{
    /// <summary>
    /// Completes on the first PlaybackStopped raised after subscribing, then unsubscribes so
    /// SetResult runs only once. A stop that happened before this call is not observed.
    /// </summary>
    public static async ValueTask WaitUntilStop(this IWavePlayer self, CancellationToken token, int delayIntervalMs = 100)
    {
        TaskCompletionSource tcs = new TaskCompletionSource();

        EventHandler<StoppedEventArgs>? onPlaybackStopped = null;
        onPlaybackStopped = (sender, args) =>
        {
            tcs.SetResult();

            self.PlaybackStopped -= onPlaybackStopped;
        };
        self.PlaybackStopped += onPlaybackStopped;

        await tcs.Task;
    }
}
