/*
 * Base for editable symbol elements: each one exposes its display text and a Delete command that
 * raises DeleteRequested with itself as sender, leaving the removal to whoever subscribes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Reactive.Bindings;

namespace Cydevex.Voices.HitVoice.Symbol;

public abstract class HitVoiceSymbolElementBase : ObservableObject,
    IHitVoiceSymbolElement
{
    public abstract string Text { get; }

    public HitVoiceSymbolElementBase()
    {
        Delete = new ReactiveCommand().WithSubscribe(OnDeleteRequested);
    }

    public event EventHandler? DeleteRequested;

    public System.Windows.Input.ICommand Delete { get; }

    private void OnDeleteRequested()
    {
        DeleteRequested?.Invoke(this, EventArgs.Empty);
    }
}
