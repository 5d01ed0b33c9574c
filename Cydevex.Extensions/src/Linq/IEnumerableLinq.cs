/*
 * Pairs or triples each element of a sequence with its neighbours, putting null where a neighbour
 * is missing at either end. The two classes hold the same three iterators, one for class types and
 * one for structs; for structs, T? becomes Nullable<T>. Each iterator walks the source once,
 * lazily, and disposes its enumerator when iteration ends. Empty input yields nothing.
 */
using System.Runtime.CompilerServices;

// ReSharper disable once CheckNamespace
namespace Cydevex.Extensions.Linq;

public static class ZipExtensionReference
{
    /// <summary>
    /// Yields (element, previous element); for [a, b, c] that is (a, null), (b, a), (c, b).
    /// </summary>
    public static IEnumerable<(T,T?)> ZipBefore<T>(this IEnumerable<T> self)
        where T : class
    {
        using var enumerator = self.GetEnumerator();
        T? refItem = null;
        while (enumerator.MoveNext())
        {
            yield return (enumerator.Current, refItem);
            // Saved after the yield, so the tuple just returned still held the element before it.
            refItem = enumerator.Current;
        }
    }

    /// <summary>
    /// Stays one step behind the enumerator; for [a, b, c] yields (a, b), (b, c), (c, null).
    /// </summary>
    public static IEnumerable<(T,T?)> ZipAfter<T>(this IEnumerable<T> self)
        where T : class
    {
        using var enumerator = self.GetEnumerator();
        if (!enumerator.MoveNext())
        {
            yield break;
        }
        
        var refItem = enumerator.Current;
        while (enumerator.MoveNext())
        {
            yield return (refItem, enumerator.Current);
            refItem = enumerator.Current;
        }
        // Reached only when there is at least one element, so the last one gets null as its
        // successor.
        yield return (refItem, null);
    }

    /// <summary>
    /// For [a, b, c] yields (a, null, b), (b, a, c), (c, b, null); a single element gives (a, null,
    /// null).
    /// </summary>
    public static IEnumerable<(T,T?,T?)> ZipBeforeAfter<T>(this IEnumerable<T> self)
        where T : class
    {
        using var enumerator = self.GetEnumerator();
        if (!enumerator.MoveNext())
        {
            yield break;
        }
        
        var prevItem = default(T);
        var refItem = enumerator.Current;
        while (enumerator.MoveNext())
        {
            var nextItem = enumerator.Current;
            yield return (refItem, prevItem, nextItem);
            prevItem = refItem;
            refItem = nextItem;
        }
        yield return (refItem, prevItem, null);
    }
}

public static class ZipExtensionValue
{
    /// <summary>
    /// refItem is a Nullable&lt;T&gt;, so the first tuple carries null as its predecessor.
    /// </summary>
    public static IEnumerable<(T, T?)> ZipBefore<T>(this IEnumerable<T> self)
        where T : struct
    {
        using var enumerator = self.GetEnumerator();
        T? refItem = null;
        while (enumerator.MoveNext())
        {
            yield return (enumerator.Current, refItem);
            refItem = enumerator.Current;
        }
    }

    public static IEnumerable<(T,T?)> ZipAfter<T>(this IEnumerable<T> self)
        where T : struct
    {
        using var enumerator = self.GetEnumerator();
        if (!enumerator.MoveNext())
        {
            yield break;
        }
        
        var refItem = enumerator.Current;
        while (enumerator.MoveNext())
        {
            yield return (refItem, enumerator.Current);
            refItem = enumerator.Current;
        }
        yield return (refItem, null);
    }

    public static IEnumerable<(T, T?, T?)> ZipBeforeAfter<T>(this IEnumerable<T> self)
        where T : struct
    {
        using var enumerator = self.GetEnumerator();
        if (!enumerator.MoveNext())
        {
            yield break;
        }
        
        T? prevItem = default;
        T refItem = enumerator.Current;
        while (enumerator.MoveNext())
        {
            var nextItem = enumerator.Current;
            yield return (refItem, prevItem, nextItem);
            prevItem = refItem;
            refItem = nextItem;
        }
        yield return (refItem, prevItem, null);
    }
}
