/*
 * Searches a StringSegment for any of several items of type T, each turned into text by a
 * converter and compared under a chosen StringComparison, and reports the matched item as the
 * context. Every call converts each item again and walks Pattern in list order, using the comparer
 * and options that StringTextFinder.GetCompareInfo derives from StringComparison. StartsWith and
 * EndsWith stop at the first item that matches, so list order decides between overlapping
 * patterns. Find and FindLast check all items and keep the earliest-starting or latest-ending
 * match, stopping early only when a match touches the segment's start or end. Matched lengths come
 * from the comparer, not from the converted text.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Text.TextFinders;

public sealed class ConvertListTextFinder<T> : ITextFinder<T>
{
    /// <summary>
    /// Stores the list and converter references as given, so each later call sees the list's
    /// current contents and runs the converter again. The default comparison is culture-sensitive,
    /// not ordinal.
    /// </summary>
    public ConvertListTextFinder(
        IReadOnlyList<T> pattern,
        Func<T, string> converter,
        StringComparison stringComparison = StringComparison.InvariantCulture)
    {
        Pattern = pattern;
        Converter = converter;
        StringComparison = stringComparison;
    }

    public IReadOnlyList<T> Pattern { get; }

    public Func<T, string> Converter { get; }

    public StringComparison StringComparison { get; }

    /// <summary>
    /// The first item in Pattern whose text is a prefix wins, not the longest: with items "a" and
    /// "ab" and text "abc", "a" matches and consumed is 1. An empty Pattern gives false.
    /// </summary>
    public bool StartsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed, [NotNullWhen(true)] out T? context)
    {
        var compareInfo = StringTextFinder.GetCompareInfo(StringComparison, out var options);
        foreach (var item in Pattern)
        {
            var pattern = Converter.Invoke(item);
            if (compareInfo.IsPrefix(check.AsSpan(), pattern, options, out var matchLength))
            {
                context = item;
                // Consumed is the length of the text actually matched, which under culture-aware
                // comparison may differ from the converted pattern's length.
                consumed = matchLength;
                return true;
            }
        }

        context = default;
        consumed = 0;
        return false;
    }

    /// <summary>
    /// Same order rule as StartsWith, tested against the end of the segment; consumed counts the
    /// matched characters at the tail.
    /// </summary>
    public bool EndsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed, [NotNullWhen(true)] out T? context)
    {
        var compareInfo = StringTextFinder.GetCompareInfo(StringComparison, out var options);
        foreach (var item in Pattern)
        {
            var pattern = Converter.Invoke(item);
            if (compareInfo.IsSuffix(check.AsSpan(), pattern, options, out var matchLength))
            {
                context = item;
                consumed = matchLength;
                return true;
            }
        }

        context = default;
        consumed = 0;
        return false;
    }

    /// <summary>
    /// found and context start as defaults and hold the best match so far; IndexOf returns each
    /// item's first occurrence relative to check, and Subsegment keeps the result in check's
    /// buffer.
    /// </summary>
    public bool Find(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found, [NotNullWhen(true)] out T? context)
    {
        found = default;
        context = default;

        var compareInfo = StringTextFinder.GetCompareInfo(StringComparison, out var options);
        foreach (var item in Pattern)
        {
            var pattern = Converter.Invoke(item);
            var index = compareInfo.IndexOf(check.AsSpan(), pattern, options, out var matchLength);
            if (index >= 0)
            {
                var result = check.Subsegment(index, matchLength);
                // A match at the segment's start cannot be beaten by a later item, so the loop
                // stops there.
                if (result.Offset == check.Offset)
                {
                    found = result;
                    context = item;
                    return true;
                }

                // Otherwise the earliest start wins, and because the comparison is strict, ties
                // keep the item that came first in Pattern. For items "b" and "a" in "xab", "b" is
                // recorded at 2 and then replaced by "a" at 1.
                if (!found.HasValue)
                {
                    found = result;
                    context = item;
                }
                else if (result.Offset < found.Offset)
                {
                    found = result;
                    context = item;
                }
            }
        }

        // Success also needs a non-null item, so a match recorded for a null item ends as not
        // found here.
        if (found.HasValue && context is not null)
        {
            return true;
        }
        
        found = default;
        context = default;
        return false;
    }
    
    /// <summary>
    /// Mirrors Find from the end: LastIndexOf gives each item's last occurrence, a match ending at
    /// the segment's end returns at once, and otherwise the latest EndIndex() wins, with ties kept
    /// by the earlier item.
    /// </summary>
    public bool FindLast(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found, [NotNullWhen(true)] out T? context)
    {
        found = default;
        context = default;

        var compareInfo = StringTextFinder.GetCompareInfo(StringComparison, out var options);
        foreach (var item in Pattern)
        {
            var pattern = Converter.Invoke(item);
            var index = compareInfo.LastIndexOf(check.AsSpan(), pattern, options, out var matchLength);
            if (index >= 0)
            {
                var result = check.Subsegment(index, matchLength);
                if (result.EndIndex() == check.EndIndex())
                {
                    found = result;
                    context = item;
                    return true;
                }

                if (!found.HasValue)
                {
                    found = result;
                    context = item;
                }
                else if (result.EndIndex() > found.EndIndex())
                {
                    found = result;
                    context = item;
                }
            }
        }

        if (found.HasValue && context is not null)
        {
            return true;
        }

        found = default;
        context = default;
        return false;
    }

    /// <summary>
    /// Explicit ITextFinder&lt;T&gt; members forward to the public methods; the non-generic
    /// ITextFinder members come from the interface's default implementations.
    /// </summary>
    bool ITextFinder<T>.StartsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed, out T? context)
        => StartsWith(check, out consumed, out context);

    bool ITextFinder<T>.EndsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed, out T? context)
        => EndsWith(check, out consumed, out context);

    bool ITextFinder<T>.Find(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found, out T? context)
        => Find(check, out found, out context);

    bool ITextFinder<T>.FindLast(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found, out T? context)
        => FindLast(check, out found, out context);
}
