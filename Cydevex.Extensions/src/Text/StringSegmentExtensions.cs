/*
 * Extends StringSegment, a window (Offset, Length) over a shared buffer string, with searches,
 * containment tests and moves of either edge. Search results are converted from buffer positions
 * to window-relative positions. Edge moves return new segments over the same buffer while the
 * other edge stays fixed. Methods that relate two segments first check that their buffer text is
 * equal, then work on offsets alone. Repeated searches are handed to StringTextFinder, and the
 * moves that extend to a search hit build on its results.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text.TextFinders;

namespace Cydevex.Extensions.Text;

public static class StringSegmentExtensions
{
    /// <summary>
    /// A null buffer or value becomes an empty string, so the other methods can call string members
    /// on it without null checks.
    /// </summary>
    public static string Buffer(this in StringSegment self) => self.Buffer ?? string.Empty;
    public static string Value(this in StringSegment self) => self.Value ?? string.Empty;
    public static Range ToRange(this in StringSegment self) => new(self.Offset, self.EndIndex());
    public static StringSegment Slice(this string self, Range range)
    {
        // Resolves from-end indices such as ^3 against the string length before building the
        // segment.
        var (offset, length) = range.GetOffsetAndLength(self.Length);
        return new StringSegment(self, offset, length);
    }
    public static StringSegment Slice(this string self, int offset, int length) => new (self, offset, length);
    public static int EndIndex(this in StringSegment self) => self.Offset + self.Length;
    /// <summary>
    /// Returns -1 for an empty segment, which has no last element.
    /// </summary>
    public static int LastElementIndexInBuffer(this in StringSegment self) => self.Length < 1 ? -1 : self.Offset + self.Length - 1;

    public static bool IsNullOrEmpty(this in StringSegment self) => StringSegment.IsNullOrEmpty(self);

    public static bool IsNullOrWhiteSpace(this in StringSegment self)
    {
        if (StringSegment.IsNullOrEmpty(self))
            return true;

        var span = self.AsSpan();
        foreach (var c in span)
        {
            if (char.IsWhiteSpace(c) is false)
                return false;
        }

        return true;
    }

    public static bool IsNotNullOrEmpty(this in StringSegment self) => !self.IsNullOrEmpty();

    public static bool IsNotNullOrWhiteSpace(this in StringSegment self) => !self.IsNullOrWhiteSpace();

    public static bool Any(this in StringSegment self) => StringSegment.IsNullOrEmpty(self) is false;

    public static int IndexOf(this in StringSegment self, string content, StringComparison comparison)
    {
        if (self.Buffer is null) return -1;

        // Searches only inside the window and converts the buffer hit to a window-relative index:
        // buffer "xxabc", window offset 2 length 3, content "b" finds 3 and returns 1.
        var index = self.Buffer.IndexOf(content, self.Offset, self.Length, comparison);
        return index == -1 ? -1 : index - self.Offset;
    }

    public static int LastIndexOf(this in StringSegment self, string content, StringComparison comparison)
    {
        // Empty content counts as found at 0; otherwise an empty window never matches.
        if (content.Length <= 0)
            return 0;
        if (self.Length <= 0)
            return -1;

        // Searches backwards from the window's last char over Length chars, so the whole match
        // lies inside the window.
        var index = self.Buffer().LastIndexOf(content, self.LastElementIndexInBuffer(), self.Length, comparison);
        return index == -1 ? -1 : index - self.Offset;
    }

    public static bool ContainsOffset(this in StringSegment self, int offset) => self.Offset <= offset && offset < self.EndIndex();

    public static bool Contains(this in StringSegment self, StringSegment content)
    {
        // Buffers are compared as text with string.Equals; a null self buffer passes this check.
        if (self.Buffer?.Equals(content.Buffer) == false)
            return false;

        // self is empty
        if (self.Length <= 0)
            return content.Length <= 0 && Equals(self.Offset, content.Offset);

        // content is empty
        if (content.Length <= 0)
            return self.Offset <= content.Offset;

        // Both segments are non-empty here, so containment compares first and last element
        // indices: [2,8) contains [3,8) but not [3,9).
        return self.Offset <= content.Offset
               && self.LastElementIndexInBuffer() >= content.LastElementIndexInBuffer();

    }

    public static bool Contains(this in StringSegment self, string content, StringComparison stringComparison)
        => (self.Buffer?.IndexOf(content, self.Offset, self.Length, stringComparison) ?? -1) != -1;

    /// <summary>
    /// Compares positions rather than text: true only for equal buffer text, the same Offset and a
    /// length no greater than self's. Segments at offset 4 with lengths 6 and 3 give true; offsets
    /// 4 and 5 give false even when the text is equal.
    /// </summary>
    public static bool StartsWith(this in StringSegment self, StringSegment stringSegment)
    {
        if (self.Buffer is null)
            return false;

        if (stringSegment.Buffer is null)
            return false;

        if (self.Buffer.Equals(stringSegment.Buffer) is false)
            return false;

        if (self.Offset != stringSegment.Offset)
            return false;

        return stringSegment.Length <= self.Length;
    }

    public static IEnumerable<StringSegment> FindAll(this in StringSegment self, string content, StringComparison comparison)
        => new StringTextFinder(content, comparison).FindAll(self);

    public static IEnumerable<StringSegment> FindAllReverse(this in StringSegment self, string content, StringComparison comparison)
        => new StringTextFinder(content, comparison).FindAllReverse(self);
    /// <summary>
    /// Returns self unchanged when count exceeds its length.
    /// </summary>
    public static StringSegment Take(this in StringSegment self, int count) => self.Length < count ? self : self.Subsegment(0, count);

    /// <summary>
    /// The part of the buffer before Offset; AfterValue and AfterSegment give the part from
    /// EndIndex to the end of the buffer.
    /// </summary>
    public static string BeforeValue(this in StringSegment self)
        => self.Buffer().Substring(0, self.Offset);

    public static StringSegment BeforeSegment(this in StringSegment self)
        => new(self.Buffer(), 0, self.Offset);

    public static string AfterValue(this in StringSegment self)
        => self.Buffer().Substring(self.Offset+self.Length, self.Buffer().Length - (self.Offset + self.Length));

    public static StringSegment AfterSegment(this in StringSegment self)
        => new(
            self.Buffer(),
            self.Offset + self.Length,
            self.Buffer().Length - (self.Offset + self.Length)
        );

    /// <summary>
    /// Moves the start by move while the end stays put, so a positive move shrinks the segment.
    /// Offset 2 length 5 with move 3 gives offset 5 length 2, and move -2 gives offset 0 length 7.
    /// Throws when the new start falls outside [0, buffer length] or the length becomes negative.
    /// </summary>
    public static StringSegment MoveStartPosition(this in StringSegment self, int move)
    {
        var newOffset = self.Offset + move;
        if (newOffset > self.Buffer().Length)
            throw new ArgumentException("newOffset > self.Buffer.Length", nameof(move));

        if (newOffset < 0)
            throw new ArgumentException("newOffset < 0", nameof(move));

        var newLength = self.Length - move;
        if (newLength < 0)
            throw new ArgumentException("newLength < 0", nameof(move));

        return new StringSegment(self.Buffer(), newOffset, newLength);
    }

    public static StringSegment MoveStartPositionToStart(this in StringSegment self) =>
        new(self.Buffer(), 0, self.Offset+self.Length);

    /// <summary>
    /// Extends the start back to a content match within [0, EndIndex). The first match
    /// FindAllReverse yields that self does not wholly contain becomes the new start, and the end
    /// stays. Returns self when no such match exists.
    /// </summary>
    public static StringSegment MoveStartPositionTillStartWith(this in StringSegment self, string content,
        StringComparison comparison)
    {
        var moved = self.MoveStartPositionToStart();
        foreach (var found in moved.FindAllReverse(content, comparison))
        {
            if (self.Contains(found) is false)
                return new StringSegment(self.Buffer(), found.Offset, self.Offset + self.Length - found.Offset);
        }

        return self; // not found, then return original
    }

    /// <summary>
    /// The start jumps to compare.Offset and the end is kept. Self offset 2 length 6 with compare
    /// offset 5 gives offset 5 length 3; compare offset 9 would give length -1 and throws.
    /// Different buffer text also throws, and a null buffer returns self.
    /// </summary>
    public static StringSegment MoveStartPositionToStartOf(this in StringSegment self, StringSegment compare)
    {
        if (self.Buffer?.Equals(compare.Buffer) is false)
            throw new ArgumentException("", nameof(compare));

        if (self.Buffer is null)
            return self;

        var newOffset = compare.Offset;
        var moveRange = compare.Offset - self.Offset;
        var newLength = self.Length - moveRange;

        if (newLength < 0)
            throw new ArgumentException("", nameof(compare));

        return new StringSegment(self.Buffer, newOffset, newLength);
    }

    /// <summary>
    /// Same as MoveStartPositionToStartOf, except the new start is compare's EndIndex.
    /// </summary>
    public static StringSegment MoveStartPositionToEndOf(this in StringSegment self, StringSegment compare)
    {
        if (self.Buffer?.Equals(compare.Buffer) is false)
            throw new ArgumentException("", nameof(compare));

        if (self.Buffer is null)
            return self;

        var newOffset = compare.EndIndex();
        var moveRange = newOffset - self.Offset;
        var newLength = self.Length - moveRange;

        if (newLength < 0)
            throw new ArgumentException("", nameof(compare));

        return new StringSegment(self.Buffer, newOffset, newLength);
    }

    /// <summary>
    /// Moves the end by move with the start fixed; throws when the length becomes negative or the
    /// end passes the end of the buffer.
    /// </summary>
    public static StringSegment MoveEndPosition(this in StringSegment self, int move)
    {
        var newLength = self.Length + move;
        if (newLength < 0)
            throw new ArgumentException("newLength < 0", nameof(move));

        if (self.Offset + newLength > self.Buffer().Length)
            throw new ArgumentException("self.Offset + newLength >  self.Buffer.Length", nameof(move));

        return new StringSegment(self.Buffer(), self.Offset, newLength);
    }

    public static StringSegment MoveEndPositionToEnd(this in StringSegment self) =>
        new(self.Buffer(), self.Offset, self.Buffer().Length - self.Offset);

    /// <summary>
    /// Mirror of MoveStartPositionTillStartWith: searches [Offset, buffer end) with FindAll and
    /// extends the end to the end of the first match that self does not wholly contain.
    /// </summary>
    public static StringSegment MoveEndPositionTillEndWith(this in StringSegment self, string content,
        StringComparison comparison)
    {
        var moved = self.MoveEndPositionToEnd();
        foreach (var found in moved.FindAll(content, comparison))
        {
            if (self.Contains(found) is false)
                return new StringSegment(self.Buffer(), self.Offset, found.Offset+found.Length-self.Offset);
        }

        return self; // not found, then return original
    }

    /// <summary>
    /// The end moves to compare.Offset, or to compare's EndIndex in MoveEndPositionToEndOf; throws
    /// when that point lies before self's Offset.
    /// </summary>
    public static StringSegment MoveEndPositionToStartOf(this in StringSegment self, StringSegment compare)
    {
        if (self.Buffer?.Equals(compare.Buffer) is false)
            throw new ArgumentException("", nameof(compare));

        if (self.Buffer is null)
            return self;

        var newOffset = self.Offset;
        var newLength = compare.Offset - self.Offset;

        if (newLength < 0)
            throw new ArgumentException("", nameof(compare));

        return new StringSegment(self.Buffer, newOffset, newLength);
    }

    public static StringSegment MoveEndPositionToEndOf(this in StringSegment self, StringSegment compare)
    {
        if (self.Buffer?.Equals(compare.Buffer) is false)
            throw new ArgumentException("", nameof(compare));

        if (self.Buffer is null)
            return self;

        var newOffset = self.Offset;
        var newLength = compare.EndIndex() - self.Offset;

        if (newLength < 0)
            throw new ArgumentException("", nameof(compare));

        return new StringSegment(self.Buffer, newOffset, newLength);
    }

    /// <summary>
    /// Covers both segments plus any gap between them: [2,4) and [6,9) give offset 2 length 7. The
    /// != here compares buffer text, not references.
    /// </summary>
    public static StringSegment Merge(this in StringSegment self, StringSegment stringSegment)
    {
        if (self.Buffer != stringSegment.Buffer)
            throw new ArgumentException("", nameof(stringSegment));

        var offset = Math.Min(self.Offset, stringSegment.Offset);
        var length = Math.Max(self.EndIndex(), stringSegment.EndIndex()) - offset;

        return new StringSegment(self.Buffer(), offset, length);
    }

    /// <summary>
    /// Applies the same spanning rule to many segments; throws on an empty sequence or when any
    /// buffer text differs from the first one.
    /// </summary>
    public static StringSegment Merge(this IEnumerable<StringSegment> self)
    {
        var segments = self.ToReadOnlyList();
        if (segments.IsEmpty())
            throw new ArgumentException("", nameof(self));

        if (segments.All(x => x.Buffer().Equals(segments[0].Buffer)) is false)
            throw new ArgumentException("", nameof(self));

        var offset = segments.Min(x => x.Offset);
        var length = segments.Max(x => x.EndIndex()) - offset;
        return new StringSegment(segments[0].Buffer(), offset, length);
    }

    /// <summary>
    /// Cuts after each ordinal match of end, so every piece except a trailing remainder ends with
    /// the splitter; the remainder is yielded only if non-empty. Buffer positions are tracked by
    /// adding the consumed count to the starting offset. "a,,b" with "," gives "a,", ",", "b", or
    /// "a,,", "b" when mergeSplitter is true.
    /// </summary>
    public static IEnumerable<StringSegment> SplitAfter(this StringSegment self, string end, bool mergeSplitter)
    {
        var stringSegmentOffset = self.Offset;

        var span = self;
        var spanOffset = 0;

        while (true)
        {
            var index = span.AsSpan().IndexOf(end);

            if (index < 0)
            {
                if (span.Length > 0)
                    yield return new StringSegment(span.Buffer(), stringSegmentOffset + spanOffset, span.Length);
                yield break;
            }

            if (mergeSplitter)
            {
                index = TryMergeSplitter(span, end, index);
            }

            yield return new StringSegment(span.Buffer(), stringSegmentOffset + spanOffset, index + end.Length);

            spanOffset += index + end.Length;
            span = span.Subsegment(index + end.Length);
        }
    }

    /// <summary>
    /// Returns the index of the last splitter in a run that starts at index: for "a,,b" and index
    /// 1, it finds another "," at 2, recurses, and returns 2.
    /// </summary>
    private static int TryMergeSplitter(ReadOnlySpan<char> span, ReadOnlySpan<char> compare, int index)
    {
        if (index < 0)
            return index;
        return span.Slice(index + compare.Length).IndexOf(compare) == 0
            ? TryMergeSplitter(span, compare, index + compare.Length)
            : index;
    }

    /// <summary>
    /// True when stringSegment starts inside self or ends exactly at self's Offset, with buffers
    /// compared under stringComparison. For self [5,10), [2,5) and [7,12) give true, while [10,12)
    /// gives false.
    /// </summary>
    public static bool IsContinuousTo(this StringSegment self, StringSegment stringSegment, StringComparison stringComparison = StringComparison.InvariantCulture)
    {
        if (StringComparer.FromComparison(stringComparison).Equals(self.Buffer, stringSegment.Buffer) is false)
            return false;

        if (self.ContainsOffset(stringSegment.Offset))
            return true;

        if (stringSegment.EndIndex() == self.Offset)
            return true;

        return false;
    }

    /// <summary>
    /// Throws unless IsContinuousTo holds, then merges the two into one segment spanning both.
    /// </summary>
    public static StringSegment Concat(this StringSegment self, StringSegment stringSegment, StringComparison stringComparison = StringComparison.InvariantCulture)
    {
        if (self.IsContinuousTo(stringSegment, stringComparison) is false)
            throw new ArgumentException(nameof(stringSegment));

        return self.Merge(stringSegment);
    }

    public static ReadOnlySpan<char> ToReadOnlySpan(this in StringSegment self) => self.Buffer.AsSpan(self.Offset, self.Length);
}
