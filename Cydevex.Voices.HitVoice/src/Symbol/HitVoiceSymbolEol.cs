/*
 * End-of-sentence mark element whose character can be switched between "." and "?" through the
 * ToNormal and ToQuestion commands, or by setting Char directly.
 */
using Reactive.Bindings;

namespace Cydevex.Voices.HitVoice.Symbol;

public sealed class HitVoiceSymbolEol : HitVoiceSymbolElementBase,
    IHitVoiceSymbolElement
{
    private string _char;

    public HitVoiceSymbolEol(Microsoft.Extensions.Primitives.StringSegment ch)
    {
        _char = ch.Value;
        ToNormal = new ReactiveCommand().WithSubscribe(() => Char = ".");
        ToQuestion = new ReactiveCommand().WithSubscribe(() => Char = "?");
    }

    public string Char
    {
        get => _char;
        set
        {
            // Text mirrors Char, so its change is announced only when SetProperty reports that the
            // value really changed.
            if (SetProperty(ref _char, value))
            {
                OnPropertyChanged(nameof(Text));
            }
        }
    }

    public override string Text => Char;
    public System.Windows.Input.ICommand ToNormal { get; }
    public System.Windows.Input.ICommand ToQuestion { get; }
    public string[] Values { get; } = [".", "?"];
}
