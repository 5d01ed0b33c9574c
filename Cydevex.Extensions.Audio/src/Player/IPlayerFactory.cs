/*
 * Supplies IWavePlayer instances through Create, which keeps the choice of output device out of
 * callers.
 */
#region

using NAudio.Wave;

#endregion

namespace Cydevex.Extensions.Audio.Player;

public interface IPlayerFactory
{
    IWavePlayer Create();
}
