/*
 * Creates a new wave player from the player options, reading CurrentValue on each Create call so
 * that option changes apply to the next player created.
 */
using Microsoft.Extensions.Options;
using NAudio.Wave;
using Cydevex.Extensions.Audio.Player;

namespace Cydevex.Extensions.Windows.Audio.Player;

public sealed class PlayerFactory : IPlayerFactory
{
    private readonly IOptionsMonitor<PlayerOption> _playerSettingOwner;

    public PlayerFactory(IOptionsMonitor<PlayerOption> playerSettingOwner)
    {
        _playerSettingOwner = playerSettingOwner;
    }

    public IWavePlayer Create() => WavePlayerFactory.CreatePlayer(_playerSettingOwner.CurrentValue);
}
