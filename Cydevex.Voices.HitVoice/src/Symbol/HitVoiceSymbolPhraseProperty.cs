namespace Cydevex.Voices.HitVoice.Symbol;

/// <summary>
/// Phrase property: a pause digit ("3") or a speed, pitch or intonation code ("S3", "P5", "F2"),
/// allowed only at the start or after a phrase splitter.
/// </summary>
public sealed class HitVoiceSymbolPhraseProperty : HitVoiceSymbolElementBase
{
    private string _value;

    public HitVoiceSymbolPhraseProperty(string value)
    {
        _value = value;
    }

    public string Value
    {
        get => _value;
        set
        {
            // Text mirrors Value, so bindings to Text are told of the change too.
            if (SetProperty(ref _value, value)) OnPropertyChanged(nameof(Text));
        }
    }

    public override string Text => Value;
}
