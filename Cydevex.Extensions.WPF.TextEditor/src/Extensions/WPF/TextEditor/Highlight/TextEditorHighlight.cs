/*
 * Holds highlighting types for AvalonEdit. HighlightingDefinition serves one main rule set and a
 * fixed list of named colors. TextEditorHighlight relays requests: SetHighlight raises Highlight
 * with the given segment, ResetHighlight raises Reset, and with no subscribers neither call does
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.Highlighting;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.WPF.TextEditor.Highlight;

public sealed class HighlightingDefinition : IHighlightingDefinition
{
    public HighlightingDefinition(string name)
    {
        Name = name;
        MainRuleSet = new HighlightingRuleSet();
        NamedHighlightingColors = Array.Empty<HighlightingColor>();
        Properties = new Dictionary<string, string>();
    }

    public HighlightingDefinition(string name, HighlightingRuleSet mainRuleSet, IEnumerable<HighlightingColor> namedHighlightingColors)
    {
        Name = name;
        MainRuleSet = mainRuleSet;
        NamedHighlightingColors = namedHighlightingColors;
        Properties = new Dictionary<string, string>();
    }

    /// <summary>
    /// Returns the first color with that name, or null if none has it.
    /// </summary>
    public HighlightingColor GetNamedColor(string name)
    {
        return NamedHighlightingColors.FirstOrDefault(c => c.Name == name);
    }

    /// <summary>
    /// Only the main rule set can be found by name; any other name gives null.
    /// </summary>
    public HighlightingRuleSet GetNamedRuleSet(string name)
    {
        return MainRuleSet.Name == name ? MainRuleSet : null;
    }

    public string Name { get; }
    public HighlightingRuleSet MainRuleSet { get; }
    public IEnumerable<HighlightingColor> NamedHighlightingColors { get; }
    public IDictionary<string, string> Properties { get; }
}

public sealed class TextEditorHighlight
{
    public event EventHandler<EventArgs<StringSegment>>? Highlight;
    public event EventHandler<EventArgs>? Reset;

    public void SetHighlight(StringSegment stringSegment)
    {
        OnHighlight(new EventArgs<StringSegment>(stringSegment));
    }

    public void ResetHighlight()
    {
        OnReset();
    }

    private void OnHighlight(EventArgs<StringSegment> e)
    {
        Highlight?.Invoke(this, e);
    }

    private void OnReset()
    {
        Reset?.Invoke(this, EventArgs.Empty);
    }
}
