/*
 * Turns a sequence into IList<T> or IReadOnlyList<T>, returning it as is when it already
 * implements the target interface and otherwise wrapping it in adapter types. Sequences that
 * implement no collection interface are rejected with an ArgumentException.
 */
namespace Cydevex.Extensions.Collections;

public static class EnumerableToListHelper
{
    /// <summary>
    /// 可能ならコピーしない変換
    /// </summary>
    public static IList<T> EnsureList<T>(this IEnumerable<T> enumerable)
    {
        if (enumerable is IList<T> list) return list;

        // Collections that are not IList<T>, such as HashSet<T>, take this branch before the
        // read-only checks are reached.
        if (enumerable is ICollection<T> collection)
        {
            return new CollectionToList<T>(collection);
        }

        if (enumerable is IReadOnlyList<T> ro)
        {
            return new ReadOnlyListToList<T>(ro);
        }

        if (enumerable is IReadOnlyCollection<T> ro2)
        {
            return new ReadOnlyListToList<T>(new ReadOnlyCollectionToReadOnlyList<T>(ro2));
        }

        // Lazy sequences such as iterator blocks end here with an ArgumentException instead of
        // being materialized.
        throw new ArgumentException("", nameof(enumerable));
    }

        /// <summary>
        /// 可能ならコピーしない変換
        /// </summary>
        public static IReadOnlyList<T> EnsureReadOnlyList<T>(this IEnumerable<T> enumerable)
    {
        if (enumerable is IReadOnlyList<T> list) return list;

        if (enumerable is IList<T> ro)
        {
            return new ListToReadOnlyList<T>(ro);
        }

        if (enumerable is IReadOnlyCollection<T> ro2)
        {
            return new ReadOnlyCollectionToReadOnlyList<T>(ro2);
        }

        if (enumerable is ICollection<T> collection)
        {
            return new ReadOnlyCollectionToReadOnlyList<T>(new CollectionToReadOnlyCollection<T>(collection));
        }

        throw new ArgumentException("", nameof(enumerable));
    }
}
