/*
 * Builds the playback chain for a player. The stream is wrapped for cancellation, gets a
 * latency-dependent wrapper when the player is WasapiOut, passes through a volume stage and is
 * handed to player.Init. The returned disposable owns a subscription that pushes later Volume
 * changes from the options owner into that volume stage, so disposing it stops volume updates.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using Microsoft.Extensions.Options;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Audio.Player;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Options;

namespace Cydevex.Extensions.Windows.Audio.Player;

public class WavePlayerInitializer : IWavePlayerInitializer
{
    private readonly IOptionsOwner<PlayerOption> _settingOwner;

    public WavePlayerInitializer(IOptionsOwner<PlayerOption> playerSettingOwner)
    {
        _settingOwner = playerSettingOwner;
    }

    public IDisposable Initialize(IWavePlayer player, WaveStream waveStream, CancellationToken cancellationToken)
    {
        IWaveProvider provider = new CancelableWaveProvider(waveStream, cancellationToken);
        
        if (player is WasapiOut)
        {
            provider = new WasapiOutLatencyFixWaveProvider(provider, GetLatency(_settingOwner.CurrentValue));
        }
        
        // Sets the starting volume from the current options; later changes arrive through the
        // subscription below.
        VolumeSampleProvider volume =
            new VolumeSampleProvider(provider.ToSampleProvider()) { Volume = _settingOwner.CurrentValue.Volume };
        var providerToUse = new SampleToWaveProvider(volume);

        player.Init(providerToUse);

        CompositeDisposable compositeDisposable = new CompositeDisposable();

        _settingOwner
            .Select(x => x.Volume)
            .Subscribe(v => { volume.Volume = v; }).AddTo(compositeDisposable);

        return compositeDisposable;
    }

    private static int GetLatency(PlayerOption option)
    {
        // PlayerType is matched against the factory's names, so an unrecognized type uses
        // WasapiLatency, the same rule as WavePlayerFactory.GetLatency.
        return option.PlayerType switch
        {
            nameof(WavePlayerFactory.Wasapi) => option.WasapiLatency,
            nameof(WavePlayerFactory.DirectShow) => option.DirectShowLatency,
            nameof(WavePlayerFactory.Wave) => option.WaveOutLatency,
            _ => option.WasapiLatency
        };
    }
}
