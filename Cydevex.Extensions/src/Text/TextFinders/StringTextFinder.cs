/*
 * Searches a StringSegment for one pattern by turning the StringComparison into a CompareInfo and
 * options through GetCompareInfo, which StringListTextFinder also calls. Each search method uses
 * the CompareInfo overload that reports matchLength, so the consumed count or found segment
 * reflects the span matched in check rather than Pattern.Length. On a miss, the out values are
 * null, zero or a default segment.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.Text.TextFinders;

/// <summary>
/// Finds one fixed string under the given comparison, culture-aware by default.
/// </summary>
public sealed class StringTextFinder : ITextFinder<string>
{
    /// <summary>
    /// Both values are stored as given; an unsupported comparison only throws later, when a search
    /// method calls GetCompareInfo.
    /// </summary>
    public StringTextFinder(string pattern, StringComparison comparison = StringComparison.InvariantCulture)
    {
        Pattern = pattern;
        Comparison = comparison;
    }

    public string Pattern { get; }

    public StringComparison Comparison { get; }

    public bool StartsWith(in StringSegment check, out int consumed, [NotNullWhen(true)] out string? context)
    {
        var compareInfo = GetCompareInfo(Comparison, out var options);

        if (compareInfo.IsPrefix(check.AsSpan(), Pattern.AsSpan(), options, out var matchLength))
        {
            context = Pattern;
            // Under a culture comparison, ignorable characters can make matchLength differ from
            // Pattern.Length, so callers that advance past the match must use consumed.
            consumed = matchLength;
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
        var compareInfo = GetCompareInfo(Comparison, out var options);

        if (compareInfo.IsSuffix(check.AsSpan(), Pattern.AsSpan(), options, out var matchLength))
        {
            context = Pattern;
            // For a suffix, consumed is counted back from the segment end, which is how
            // FindLastContinuous pulls the end back.
            consumed = matchLength;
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
        var compareInfo = GetCompareInfo(Comparison, out var options);
        // The index is relative to the span, which begins at the segment's own offset.
        var index = compareInfo.IndexOf(check.AsSpan(), Pattern.AsSpan(), options, out var matchLength);
        
        if (index >= 0)
        {
            // Subsegment keeps the underlying buffer, so found.Offset is absolute; for example,
            // check at offset 5 with a match at index 2 gives found.Offset 7.
            found = check.Subsegment(index, matchLength);
            context = Pattern;
            return true;
        }
        else
        {
            // A default StringSegment has HasValue false, which separates a miss from an empty
            // match.
            found = default;
            context = null;
            return false;
        }
    }

    public bool FindLast(in StringSegment check, out StringSegment found, [NotNullWhen(true)] out string? context)
    {
        // LastIndexOf gives the start of the last occurrence relative to the segment, so
        // Subsegment can use it directly.
        var compareInfo = GetCompareInfo(Comparison, out var options);
        var index = compareInfo.LastIndexOf(check.AsSpan(), Pattern.AsSpan(), options, out var matchLength);
        
        if (index >= 0)
        {
            found = check.Subsegment(index, matchLength);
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

    /// <summary>
    /// The culture and options that a StringComparison stands for, so a match reports its own length.
    /// </summary>
    internal static CompareInfo GetCompareInfo(StringComparison comparison, out CompareOptions options)
    {
        // The ordinal cases use the invariant CompareInfo, and their Ordinal or OrdinalIgnoreCase
        // options compare without culture rules.
        switch (comparison)
        {
            case StringComparison.CurrentCulture:
                options = CompareOptions.None;
                return CultureInfo.CurrentCulture.CompareInfo;
            case StringComparison.CurrentCultureIgnoreCase:
                options = CompareOptions.IgnoreCase;
                return CultureInfo.CurrentCulture.CompareInfo;
            case StringComparison.InvariantCulture:
                options = CompareOptions.None;
                return CultureInfo.InvariantCulture.CompareInfo;
            case StringComparison.InvariantCultureIgnoreCase:
                options = CompareOptions.IgnoreCase;
                return CultureInfo.InvariantCulture.CompareInfo;
            case StringComparison.Ordinal:
                options = CompareOptions.Ordinal;
                return CultureInfo.InvariantCulture.CompareInfo;
            case StringComparison.OrdinalIgnoreCase:
                options = CompareOptions.OrdinalIgnoreCase;
                return CultureInfo.InvariantCulture.CompareInfo;
            default:
                // Any value outside the six named members, such as an integer cast to
                // StringComparison, lands here.
                throw new ArgumentException("Unsupported string comparison.", nameof(comparison));
        }
    }
}
