/*
 * ISimplePlayer plays a WaveStream asynchronously with cancellation. IWavePlayerInitializer binds
 * a stream to a player and returns an IDisposable that the caller disposes.
 */
#region

using System;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;

#endregion

namespace Cydevex.Extensions.Audio.Player;

public interface ISimplePlayer
{
    ValueTask PlayAsync(WaveStream waveStream, CancellationToken token);
}

public interface IWavePlayerInitializer
{
    IDisposable Initialize(IWavePlayer player, WaveStream waveStream, CancellationToken cancellationToken);
}
