/*
 * Finds a single line break in a StringSegment, where a "\r\n" pair counts as one two-character
 * break and a lone '\r' or '\n' as a one-character break. StartsWith and EndsWith check only the
 * segment's first or last characters and report how many they cover. Find and FindLast locate the
 * first or last break anywhere in it and return a segment over the input's buffer, offset by the
 * input's own offset. A pair is recognized only in the order "\r\n", so "\n\r" is two separate
 * breaks.
 */
namespace Cydevex.Extensions.Text.TextFinders;

public sealed class NewLineFinder : ITextFinder
{
    /// <summary>
    /// Empty input gives false with consumed 0; a leading "\r\n" consumes 2, and any other leading
    /// '\r' or '\n' consumes 1, so "\n\rx" consumes only the '\n'.
    /// </summary>
    public bool StartsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed)
    {
        var span = check.AsSpan();
        if (span.IsEmpty)
        {
            consumed = 0;
            return false;
        }
        switch (span[0])
        {
            case '\n':
            case '\r':
            {
                if (span.Length >= 2 && span.Slice(0, 2).SequenceEqual("\r\n"))
                {
                    consumed = 2;
                    return true;
                }

                consumed = 1;
                return true;
            }
            default:
            {
                consumed = 0;
                return false;
            }
        }
    }

    /// <summary>
    /// Looks at the last character, then at the last two: "a\r\n" consumes 2, while "a\n\r"
    /// consumes 1 because its last two characters are not "\r\n".
    /// </summary>
    public bool EndsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed)
    {
        var span = check.AsSpan();
        if (span.IsEmpty)
        {
            consumed = 0;
            return false;
        }
        switch (span[^1])
        {
            case '\n':
            case '\r':
            {
                if (span.Length >= 2)
                {
                    int end = span.Length, start = end - 2;
                    if (span.Slice(start, end - start).SequenceEqual("\r\n"))
                    {
                        consumed = 2;
                        return true;
                    }
                }

                consumed = 1;
                return true;
            }
            default:
            {
                consumed = 0;
                return false;
            }
        }
    }

    /// <summary>
    /// IndexOfAny finds the first '\r' or '\n'; the break is widened to two characters only when it
    /// is '\r' followed by '\n'. For "ab\r\ncd" the result sits at check.Offset + 2 with length 2.
    /// </summary>
    public bool Find(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found)
    {
        var span = check.AsSpan();

        var index = span.IndexOfAny('\r', '\n');
        if (index < 0)
        {
            found = default;
            return false;
        }
        
        var result = span[index..];
        if (result.Length >= 2 && result[..2].SequenceEqual("\r\n"))
        {
            found = new Microsoft.Extensions.Primitives.StringSegment(check.Buffer, check.Offset + index, 2);
            return true;
        }
        
        found = new Microsoft.Extensions.Primitives.StringSegment(check.Buffer, check.Offset + index, 1);
        return true;
    }

    /// <summary>
    /// LastIndexOfAny finds the last '\r' or '\n'; result runs up to and including it, so its final
    /// two characters tell whether that break is the '\n' of a "\r\n" pair.
    /// </summary>
    public bool FindLast(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found)
    {
        var span = check.AsSpan();
        var index = span.LastIndexOfAny('\r', '\n');
        if (index < 0)
        {
            found = default;
            return false;
        }

        var result = span[..(index + 1)];
        if (result.Length >= 2)
        {
            int end = result.Length, start = end - 2;
            if (result.Slice(start, end - start).SequenceEqual("\r\n"))
            {
                // The pair begins one character before index; for "ab\r\n" index is 3 and the
                // segment covers positions 2 and 3 past check.Offset.
                found = new Microsoft.Extensions.Primitives.StringSegment(check.Buffer, check.Offset + index - 1, 2);
                return true;
            }
        }
        
        found = new Microsoft.Extensions.Primitives.StringSegment(check.Buffer, check.Offset + index, 1);
        return true;
    }

    /// <summary>
    /// Explicit ITextFinder members forward to the public methods.
    /// </summary>
    bool ITextFinder.StartsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed)
        => StartsWith(check, out consumed);

    bool ITextFinder.EndsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed)
        => EndsWith(check, out consumed);

    bool ITextFinder.Find(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found)
        => Find(check, out found);

    bool ITextFinder.FindLast(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found)
        => FindLast(check, out found);
}
