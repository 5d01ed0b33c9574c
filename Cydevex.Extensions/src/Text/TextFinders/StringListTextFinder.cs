/*
 * Searches a segment for any of a list of literal strings, using a StringComparison turned into
 * CompareInfo calls, and returns the matching pattern string as context. Patterns are tried in
 * list order: StartsWith and EndsWith take the first pattern that fits, not the longest, while
 * Find and FindLast compare every pattern's hit and keep the earliest start or latest end. Match
 * lengths come from CompareInfo, so under a culture-aware comparison they can differ from the
 * pattern's own length.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.Text.TextFinders;

public sealed class StringListTextFinder : ITextFinder<string>
{
    /// <summary>
    /// Comparison defaults to culture-invariant linguistic comparison; the list reference is stored
    /// as given, not copied.
    /// </summary>
    public StringListTextFinder(IReadOnlyList<string> pattern, StringComparison comparison = StringComparison.InvariantCulture)
    {
        Pattern = pattern;
        Comparison = comparison;
    }

    public IReadOnlyList<string> Pattern { get; }

    public StringComparison Comparison { get; }

    public bool StartsWith(in StringSegment check, out int consumed, [NotNullWhen(true)] out string? context)
    {
        var compareInfo = StringTextFinder.GetCompareInfo(Comparison, out var options);
        foreach (var pattern in Pattern)
        {
            // matchLength is the number of characters of check that matched, which is what the
            // caller must skip, not pattern.Length.
            if (compareInfo.IsPrefix(check.AsSpan(), pattern, options, out var matchLength))
            {
                context = pattern;
                consumed = matchLength;
                return true;
            }
        }
        context = null;
        consumed = 0;
        return false;
    }

    public bool EndsWith(in StringSegment check, out int consumed, [NotNullWhen(true)] out string? context)
    {
        var compareInfo = StringTextFinder.GetCompareInfo(Comparison, out var options);
        foreach (var pattern in Pattern)
        {
            if (compareInfo.IsSuffix(check.AsSpan(), pattern, options, out var matchLength))
            {
                context = pattern;
                consumed = matchLength;
                return true;
            }
        }
        context = null;
        consumed = 0;
        return false;
    }

    public bool Find(in StringSegment check, out StringSegment found, [NotNullWhen(true)] out string? context)
    {
        found = default;
        context = null;
        var compareInfo = StringTextFinder.GetCompareInfo(Comparison, out var options);
        foreach (var pattern in Pattern)
        {
            // index and matchLength are relative to the segment's span, which is why the hit is
            // taken with Subsegment rather than from the buffer.
            var index = compareInfo.IndexOf(check.AsSpan(), pattern, options, out var matchLength);
            if (index >= 0)
            {
                var f = check.Subsegment(index, matchLength);
                // A hit at the very start cannot be beaten, so the search stops. Otherwise the
                // earliest hit wins and ties keep the earlier pattern: for check "abcab" and
                // patterns "c" then "b", "c" gives index 2, "b" gives index 1 and replaces it, so
                // the result is "b" at offset 1.
                if (f.Offset == check.Offset)
                {
                    found = f;
                    context = pattern;
                    return true;
                }
                else if (found.HasValue == false)
                {
                    found = f;
                    context = pattern;
                }
                else if (f.Offset < found.Offset)
                {
                    found = f;
                    context = pattern;
                }
            }            
        }
        
        if (found.HasValue && context is not null)
        {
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
        found = default;
        context = null;
        var compareInfo = StringTextFinder.GetCompareInfo(Comparison, out var options);
        foreach (var pattern in Pattern)
        {
            var index = compareInfo.LastIndexOf(check.AsSpan(), pattern, options, out var matchLength);
            if (index >= 0)
            {
                var f = check.Subsegment(index, matchLength);
                // Mirror of Find: a hit ending at the segment's end stops the search, otherwise
                // the hit with the greatest end wins and ties keep the earlier pattern.
                if (f.EndIndex() == check.EndIndex())
                {
                    found = f;
                    context = pattern;
                    return true;
                }
                else if (found.HasValue == false)
                {
                    found = f;
                    context = pattern;
                }
                else if (f.EndIndex() > found.EndIndex())
                {
                    found = f;
                    context = pattern;
                }
            }            
        }
        
        if (found.HasValue && context is not null)
        {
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
