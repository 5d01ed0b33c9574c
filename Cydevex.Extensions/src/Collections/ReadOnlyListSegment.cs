/*
 * Presents a contiguous window of a read-only list as its own IReadOnlyList<T> and checks the
 * bounds once at construction. The ToSegment extension creates one.
 */
using System.Collections;
using CommunityToolkit.Diagnostics;

namespace Cydevex.Extensions.Collections;

public sealed class ReadOnlyListSegment<T> : IReadOnlyList<T>
{
    public ReadOnlyListSegment(IReadOnlyList<T> items, int offset, int count)
    {
        if (offset < 0)
        {
            ThrowHelper.ThrowArgumentException(nameof(offset), "offset < 0");
        }
        
        if (count < 0)
        {
            ThrowHelper.ThrowArgumentException(nameof(count), "count < 0");
        }

        if (offset > items.Count)
        {
            ThrowHelper.ThrowArgumentException(nameof(offset), "offset > items.Count");
        }

        if (count > items.Count)
        {
            ThrowHelper.ThrowArgumentException(nameof(count), "count > items.Count");
        }

        // With 5 items, offset 3 and count 3 fail here; offset 5 with count 0 passes and gives an
        // empty segment.
        if (offset + count > items.Count)
        {
            ThrowHelper.ThrowArgumentException("offset + Count > items.Count");
        }

        Items = items;
        Offset = offset;
        Count = count;
    }

    public IReadOnlyList<T> Items { get; }

    public int Offset { get; }

    public int Count { get; }

    public IEnumerator<T> GetEnumerator()
    {
        // Enumeration walks Items through Skip and Take on every pass, so it reads the list as it
        // stands at that moment.
        foreach (var item in Items.Skip(Offset).Take(Count))
        {
            yield return item;
        }
    }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Index i maps to Items[i + Offset]; with Offset 2, this[0] reads Items[2].
    /// </summary>
    public T this[int index] => Items[index + Offset];
}

public static class ReadOnlyListSegmentExtension
{
    public static IReadOnlyList<T> ToSegment<T>(this IReadOnlyList<T> items, int offset, int count) => new ReadOnlyListSegment<T>(items, offset, count);
}
