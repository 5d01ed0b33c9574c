// Stand-in for the package AvalonEdit (not served here): the highlighting definition types the
// project builds its tag colouring from.
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace ICSharpCode.AvalonEdit.Highlighting;

public interface IHighlightingDefinition
{
    string Name { get; }
    HighlightingRuleSet MainRuleSet { get; }
    HighlightingRuleSet GetNamedRuleSet(string name);
    HighlightingColor GetNamedColor(string name);
    IEnumerable<HighlightingColor> NamedHighlightingColors { get; }
    IDictionary<string, string> Properties { get; }
}

public abstract class HighlightingBrush
{
    public abstract Brush GetBrush();
}

public sealed class SimpleHighlightingBrush : HighlightingBrush
{
    private readonly SolidColorBrush _brush;

    public SimpleHighlightingBrush(Color color)
    {
        _brush = new SolidColorBrush(color);
        _brush.Freeze();
    }

    public override Brush GetBrush() => _brush;
}

/// <summary>
/// Holds only a name and a foreground here, while AvalonEdit's HighlightingColor also has
/// background, font weight and font style.
/// </summary>
public class HighlightingColor
{
    public string? Name { get; set; }
    public HighlightingBrush? Foreground { get; set; }
}

public class HighlightingRuleSet
{
    public string? Name { get; set; }
    public IList<HighlightingRule> Rules { get; } = new List<HighlightingRule>();
}

public class HighlightingRule
{
    public Regex? Regex { get; set; }
    public HighlightingColor? Color { get; set; }
}
