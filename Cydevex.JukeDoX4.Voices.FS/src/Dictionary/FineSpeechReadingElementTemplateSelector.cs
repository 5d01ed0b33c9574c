/*
 * Picks a DataTemplate for each reading element by its runtime type. Char elements get
 * CharElement, separators get SeparatorElement, and anything else, including null, gets
 * DefaultElement. A template left unset yields null.
 */
using System.Windows;
using System.Windows.Controls;
using Cydevex.Voices.FS.Dictionary;

namespace Cydevex.JukeDoX4.Voices.FS.Dictionary;

public sealed class FineSpeechReadingElementTemplateSelector : DataTemplateSelector
{
    public DataTemplate? CharElement { get; set; }

    public DataTemplate? SeparatorElement { get; set; }

    public DataTemplate? DefaultElement { get; set; }

    public override DataTemplate? SelectTemplate(object? item, DependencyObject container)
    {
        return item switch
        {
            FineSpeechCharReadingElement => CharElement,
            FineSpeechSeparatorReadingElement => SeparatorElement,
            _ => DefaultElement
        };
    }
}
