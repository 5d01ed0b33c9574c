/*
 * Splits a sequence into consecutive runs in one lazy pass, starting a new run whenever the
 * supplied test rejects the next element, so equal elements with others between them land in
 * different runs, unlike GroupBy. Each overload builds the open run in a fresh list and yields it
 * only once the run is closed or the input ends, so a yielded list is never added to afterwards.
 * Empty input yields nothing.
 */
using System.Linq;

namespace Cydevex.Extensions.Linq;

public static class EnumerableContinueExtension
{
    public static IEnumerable<IReadOnlyList<T>> GroupContinue<T>(this IEnumerable<T> enumerable, IsGroup<T> isGroup)
    {
        using var enumerator = enumerable.GetEnumerator();
        if (!enumerator.MoveNext()) yield break;
        // prev is reassigned only when a run starts, so isGroup compares each element with the
        // run's first element, not its immediate predecessor: with c - p <= 1 over 1,2,3, the 3 is
        // tested against 1 and the result is [1,2],[3].
        var prev = enumerator.Current;
        var list = new List<T> { prev };
        while (enumerator.MoveNext())
        {
            if (isGroup(enumerator.Current, prev))
                list.Add(enumerator.Current);
            else
            {
                yield return list;
                prev = enumerator.Current;
                list = new List<T> { enumerator.Current };
            }
        }

        if (list.Any())
            yield return list;
    }

    public delegate bool IsGroup<in T>(T current, T prev);

    public static IEnumerable<IReadOnlyList<T>> GroupContinue<T>(this IEnumerable<T> enumerable,
                                                                 CanAppend<T> canAppend)
    {
        using var enumerator = enumerable.GetEnumerator();
        if (!enumerator.MoveNext()) yield break;
        var list = new List<T> { enumerator.Current };
        while (enumerator.MoveNext())
        {
            // canAppend is given the live list of the open run, so it can decide by the whole run,
            // for example its length.
            if (canAppend(enumerator.Current, list))
                list.Add(enumerator.Current);
            else
            {
                yield return list;
                list = new List<T> { enumerator.Current };
            }
        }

        if (list.Any())
            yield return list;
    }

    public static IEnumerable<IGrouping<TKey, T>> GroupContinue<T, TKey>(this IEnumerable<T> enumerable,
                                                                         Func<T, TKey> keySelector,
                                                                         IEqualityComparer<TKey> comparer)
    {
        using var enumerator = enumerable.GetEnumerator();
        if (!enumerator.MoveNext()) yield break;
        var prev = keySelector(enumerator.Current);
        var list = new List<T> { enumerator.Current };
        while (enumerator.MoveNext())
        {
            var key = keySelector(enumerator.Current);
            if (comparer.Equals(prev, key))
                list.Add(enumerator.Current);
            else
            {
                // The reported key is that of the run's first element, because prev changes only
                // when a new run starts.
                yield return new ContinueGrouping<TKey, T>(prev, list);
                prev = key;
                list = new List<T> { enumerator.Current };
            }
        }

        if (list.Any())
            yield return new ContinueGrouping<TKey, T>(prev, list);
    }

    public delegate bool CanAppend<in T>(T current, IReadOnlyList<T> prev);
}
