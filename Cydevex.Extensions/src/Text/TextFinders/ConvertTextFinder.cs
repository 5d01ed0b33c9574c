/*
 * Searches a StringSegment for one item of type T, which is turned into text once in the
 * constructor and compared under a chosen StringComparison. Each method gets the comparer and
 * options from StringTextFinder.GetCompareInfo and runs a prefix, suffix, first or last search
 * against StringPattern. On success it returns Pattern itself as the context, with lengths taken
 * from the comparer's match length rather than from StringPattern.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Text.TextFinders;

public sealed class ConvertTextFinder<T> : ITextFinder<T>
{
    /// <summary>
    /// The converter runs once here and is not kept, so StringPattern stays fixed for the life of
    /// the finder. The default comparison is culture-sensitive, not ordinal.
    /// </summary>
    public ConvertTextFinder(T pattern, Func<T,string> converter, StringComparison comparison = StringComparison.InvariantCulture)
    {
        Pattern = pattern;
        StringComparison = comparison;
        StringPattern = converter.Invoke(pattern);
    }

    public T Pattern { get; }
    
    public string StringPattern { get; }
    
    public StringComparison StringComparison { get; }

    public bool StartsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed, [NotNullWhen(true)] out T? context)
    {
        var compareInfo = StringTextFinder.GetCompareInfo(StringComparison, out var options);
        if (compareInfo.IsPrefix(check.AsSpan(), StringPattern.AsSpan(), options, out var matchLength))
        {
            context = Pattern;
            // Consumed is the length of the matched text, which can differ from the pattern's
            // length under culture-sensitive comparison.
            consumed = matchLength;
            return true;
        }

        context = default;
        consumed = 0;
        return false;
    }

    /// <summary>
    /// consumed is the matched length at the end of the segment, or 0 when the pattern is not a
    /// suffix.
    /// </summary>
    public bool EndsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed, [NotNullWhen(true)] out T? context)
    {
        var compareInfo = StringTextFinder.GetCompareInfo(StringComparison, out var options);
        if (compareInfo.IsSuffix(check.AsSpan(), StringPattern.AsSpan(), options, out var matchLength))
        {
            context = Pattern;
            consumed = matchLength;
            return true;
        }

        context = default;
        consumed = 0;
        return false;
    }

    /// <summary>
    /// IndexOf finds the first occurrence; its index is relative to check, and Subsegment turns it
    /// into a segment over check's buffer.
    /// </summary>
    public bool Find(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found, [NotNullWhen(true)] out T? context)
    {
        var compareInfo = StringTextFinder.GetCompareInfo(StringComparison, out var options);
        var index = compareInfo.IndexOf(check.AsSpan(), StringPattern.AsSpan(), options, out var matchLength);

        if (index >= 0)
        {
            found = check.Subsegment(index, matchLength);
            context = Pattern;
            return true;
        }

        found = default;
        context = default;
        return false;
    }
    
    public bool FindLast(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found, [NotNullWhen(true)] out T? context)
    {
        // LastIndexOf gives the start and length of the last occurrence.
        var compareInfo = StringTextFinder.GetCompareInfo(StringComparison, out var options);
        var index = compareInfo.LastIndexOf(check.AsSpan(), StringPattern.AsSpan(), options, out var matchLength);

        if (index >= 0)
        {
            // Subsegment counts from check, so the result starts at check.Offset + index in the
            // same buffer.
            found = check.Subsegment(index, matchLength);
            context = Pattern;
            return true;
        }

        found = default;
        context = default;
        return false;
    }

    /// <summary>
    /// Explicit ITextFinder&lt;T&gt; members forward to the public methods.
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
