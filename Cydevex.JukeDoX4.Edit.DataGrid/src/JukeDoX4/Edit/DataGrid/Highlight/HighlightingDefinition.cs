/*
 * Minimal AvalonEdit highlighting definition with a fixed name, holding one main rule set and a
 * list of named colors. GetNamedColor returns the first color whose name matches, or null if none
 * does. GetNamedRuleSet returns the main rule set only when its name matches, and null otherwise.
 * The parameterless constructor gives an empty rule set and no colors, and Properties starts empty
 * in both constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.Highlighting;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Highlight;

public sealed class HighlightingDefinition : IHighlightingDefinition
{
    public HighlightingDefinition()
    {
        MainRuleSet = new HighlightingRuleSet();
        NamedHighlightingColors = Array.Empty<HighlightingColor>();
        Properties = new Dictionary<string, string>();
    }

    public HighlightingDefinition(HighlightingRuleSet mainRuleSet, IEnumerable<HighlightingColor> namedHighlightingColors)
    {
        MainRuleSet = mainRuleSet;
        NamedHighlightingColors = namedHighlightingColors;
        Properties = new Dictionary<string, string>();
    }

    public string Name { get; } = "JukeDoX4TagHighlight";

    public HighlightingColor GetNamedColor(string name)
    {
        return NamedHighlightingColors.FirstOrDefault(c => c.Name == name);
    }

    public HighlightingRuleSet GetNamedRuleSet(string name)
    {
        if (MainRuleSet.Name == name)
        {
            return MainRuleSet;
        }

        return null;
    }

    public HighlightingRuleSet MainRuleSet { get; }

    public IEnumerable<HighlightingColor> NamedHighlightingColors { get; }

    public IDictionary<string, string> Properties { get; }
}
