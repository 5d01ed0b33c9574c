/*
 * Adapts a sequence to IList<T> or IReadOnlyList<T> without copying where it can. An instance that
 * already has the wanted interface is returned as is, and other collection interfaces are wrapped
 * in adapters, chained when no single adapter fits.
 */
namespace Cydevex.Extensions.Collections.Converters;

public static class EnumerableToListHelper
{
    /// <summary>
    /// IList is checked first so lists pass through unchanged. ICollection is tested before
    /// IReadOnlyList, so a type with both but no IList gets the collection adapter.
    /// </summary>
    public static IList<T> EnsureList<T>(this IEnumerable<T> enumerable)
    {
        if (enumerable is IList<T> list)
        {
            return list;
        }
        if (enumerable is ICollection<T> collection)
        {
            return new CollectionToList<T>(collection);
        }
        if (enumerable is IReadOnlyList<T> readOnlyList)
        {
            return new ReadOnlyListToList<T>(readOnlyList);
        }
        if (enumerable is IReadOnlyCollection<T> readOnlyCollection)
        {
            return new ReadOnlyListToList<T>(new ReadOnlyCollectionToReadOnlyList<T>(readOnlyCollection));
        }
        // Null or a sequence with no collection interface, such as a deferred query, ends here and
        // is not materialized.
        throw new ArgumentException("", nameof(enumerable));
    }

    public static IReadOnlyList<T> EnsureReadOnlyList<T>(this IEnumerable<T> enumerable)
    {
        if (enumerable is IReadOnlyList<T> readOnlyList)
        {
            return readOnlyList;
        }
        if (enumerable is IList<T> list)
        {
            return new ListToReadOnlyList<T>(list);
        }
        if (enumerable is IReadOnlyCollection<T> readOnlyCollection)
        {
            return new ReadOnlyCollectionToReadOnlyList<T>(readOnlyCollection);
        }
        if (enumerable is ICollection<T> collection)
        {
            return new ReadOnlyCollectionToReadOnlyList<T>(new CollectionToReadOnlyCollection<T>(collection));
        }
        throw new ArgumentException("", nameof(enumerable));
    }
}
