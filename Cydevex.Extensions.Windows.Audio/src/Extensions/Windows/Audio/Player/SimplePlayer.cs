/*
 * Plays a wave stream to completion on a player created fresh for each call, and disposes that
 * player afterwards.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;
using Cydevex.Extensions.Audio.Player;

namespace Cydevex.Extensions.Windows.Audio.Player;

public sealed class SimplePlayer : ISimplePlayer
{
    private readonly IPlayerFactory _playerFactory;
    private readonly IWavePlayerInitializer _initializer;

    public SimplePlayer(IPlayerFactory playerFactory, IWavePlayerInitializer initializer)
    {
        _playerFactory = playerFactory;
        _initializer = initializer;
    }

    public async ValueTask PlayAsync(WaveStream waveStream, CancellationToken token)
    {
        using var player = _playerFactory.Create();
        
        // Initialization must come before Play. The using declarations dispose the initialization
        // result first and then the player, once WaitUntilStop returns or throws.
        using var initialized = _initializer.Initialize(player, waveStream, token);
        player.Play();
        await player.WaitUntilStop(token);
    }
}
