using System.Windows;
using System.Windows.Controls;
using Cydevex.Voices.HitVoice.Dictionary.Entry;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Dictionary.Entry;

public sealed class HitachiEntryTemplateSelector : DataTemplateSelector
{
    public DataTemplate CharTemplate { get; set; }
    public DataTemplate SeparatorTemplate { get; set; }
    public DataTemplate ResetTemplate { get; set; }

    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
        var template = item switch
        {
            HitachiCharElement => CharTemplate,
            HitachiSeparatorElement => SeparatorTemplate,
            HitachiResetElement => ResetTemplate,
            _ => CharTemplate
        };
        return template;
    }
}
