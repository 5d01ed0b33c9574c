/*
 * Picks a WPF DataTemplate for each voice-symbol item from the item's runtime type. The templates
 * come from the settable properties, and any of them left unset yields null.
 */
using System.Windows;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Symbol;

/// <summary>
/// 音声記号表示用DataTemplateSelector
/// </summary>
public sealed class HitVoiceSymbolEntryTemplateSelector : System.Windows.Controls.DataTemplateSelector
{

    public DataTemplate? Eol { get; set; }

    public DataTemplate? PhraseSplitter { get; set; }

    public DataTemplate? PhraseProperty { get; set; }

    public DataTemplate? WordSplitter { get; set; }

    public DataTemplate? Mora { get; set; }

    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
        // Type patterns never match null, so a null item, like any type not listed, falls through
        // to the Mora template.
        return item switch
        {
            Cydevex.Voices.HitVoice.Symbol.HitVoiceSymbolEol => Eol,
            Cydevex.Voices.HitVoice.Symbol.HitVoiceSymbolPhraseSplitter => PhraseSplitter,
            Cydevex.Voices.HitVoice.Symbol.HitVoiceSymbolPhraseProperty => PhraseProperty,
            Cydevex.Voices.HitVoice.Symbol.HitVoiceSymbolWordSplitter => WordSplitter,
            _ => Mora,
        };

    }
}
