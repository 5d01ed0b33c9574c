using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.Text.TextFinders;

/// <summary>
/// Finds one fixed string under the given comparison, culture-aware by default.
/// </summary>
public sealed class StringTextFinder : ITextFinder<string>
{
    public StringTextFinder(string pattern, StringComparison comparison = StringComparison.InvariantCulture)
    {
        Pattern = pattern;
        Comparison = comparison;
    }

    public string Pattern { get; }

    public StringComparison Comparison { get; }

    public bool StartsWith(in StringSegment check, out int consumed, [NotNullWhen(true)] out string? context)
    {
        if (check.StartsWith(Pattern, Comparison))
        {
            context = Pattern;
            consumed = Pattern.Length;
            return true;
        }
        else
        {
            context = null;
            consumed = 0;
            return false;
        }
    }

    public bool EndsWith(in StringSegment check, out int consumed, [NotNullWhen(true)] out string? context)
    {
        if (check.EndsWith(Pattern, Comparison))
        {
            context = Pattern;
            consumed = Pattern.Length;
            return true;
        }
        else
        {
            context = null;
            consumed = 0;
            return false;
        }
    }

    public bool Find(in StringSegment check, out StringSegment found, [NotNullWhen(true)] out string? context)
    {
        var index = check.IndexOf(Pattern, Comparison);
        
        if (index >= 0)
        {
            found = check.Subsegment(index, Pattern.Length);
            context = Pattern;
            return true;
        }
        else
        {
            found = default;
            context = null;
            return false;
        }
    }

    public bool FindLast(in StringSegment check, out StringSegment found, [NotNullWhen(true)] out string? context)
    {
        // LastIndexOf gives the start of the last occurrence relative to the segment, so
        // Subsegment can use it directly.
        var index = check.LastIndexOf(Pattern, Comparison);
        
        if (index >= 0)
        {
            found = check.Subsegment(index, Pattern.Length);
            context = Pattern;
            return true;
        }
        else
        {
            found = default;
            context = null;
            return false;
        }
    }
}
