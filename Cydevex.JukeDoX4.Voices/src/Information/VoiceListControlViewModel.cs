/*
 * Gives the voice list tab its header text and the registry's reactive voice list. Voices is the
 * registry's own property instance, not a copy, so a bound view sees every change the registry
 * publishes.
 */
using System.Collections.Generic;
using Prism.Mvvm;
using Reactive.Bindings;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.Voices;

namespace Cydevex.JukeDoX4.Voices.Information;

public sealed class VoiceListControlViewModel : BindableBase, IHeaderItemAware
{
    public string Header { get; } = "音声一覧";
    private readonly CompositeVoiceRegistry _voiceRegistry;

    public VoiceListControlViewModel(CompositeVoiceRegistry voiceRegistry)
    {
        _voiceRegistry = voiceRegistry;
        Voices = voiceRegistry.Voices;
    }

    public IReadOnlyReactiveProperty<IReadOnlyList<IVoice>> Voices { get; }
}
