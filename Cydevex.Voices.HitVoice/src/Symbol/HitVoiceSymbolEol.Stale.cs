/*
 * Models an end-of-sentence symbol whose Char is "." or "?", with commands that switch between the
 * two. Text mirrors Char, so every change to Char also raises a change notification for Text.
 */
using System.Windows.Input;

using Microsoft.Extensions.Primitives;

using Reactive.Bindings;

namespace Cydevex.Voices.HitVoice.Symbol;

public sealed class HitVoiceSymbolEol : HitVoiceSymbolElementBase, IHitVoiceSymbolElement
{

    public string[] Values { get; } = [".", "?"];

    public HitVoiceSymbolEol(StringSegment ch)
    {
        _char = ch.Value;
        ToNormal = new ReactiveCommand().WithSubscribe(() => Char = ".");
        ToQuestion = new ReactiveCommand().WithSubscribe(() => Char = "?");
    }

    private string _char;
    public string Char
    {
        get => _char;
        set
        {
            // Text is notified only when SetProperty reports an actual change.
            if (SetProperty(ref _char, value))
            {
                OnPropertyChanged(nameof(Text));
            }
        }
    }


    public ICommand ToNormal { get; }

    public ICommand ToQuestion { get; }

    public override string Text => Char;

}
