/*
 * Holds five wrappers that present one collection interface as another by forwarding every call to
 * the wrapped instance, so they reflect its later changes and keep no copy. Operations the target
 * interface declares but the source cannot perform throw NotSupportedException. Reads by position
 * on sources without an indexer walk the enumeration.
 */
using System.Collections;

namespace Cydevex.Extensions.Collections;

/// <summary>
/// Non-copying adapters between the collection interfaces. Reads and writes go to the source.
/// </summary>
public sealed class CollectionToList<T>(ICollection<T> collection) : IList<T>
{
    public int Count => collection.Count;

    public bool IsReadOnly => collection.IsReadOnly;

    public T this[int index]
    {
        // ElementAt walks the enumeration up to index, so a read costs O(index), and positions
        // follow the collection's enumeration order.
        get => collection.ElementAt(index);
        set => throw new NotSupportedException();
    }

    public int IndexOf(T item)
    {
        // Counts in the same enumeration order as the indexer, so this[IndexOf(x)] returns an
        // element equal to x.
        var index = 0;
        foreach (var x in collection)
        {
            if (EqualityComparer<T>.Default.Equals(x, item)) return index;
            index++;
        }
        return -1;
    }

    public void Insert(int index, T item) => throw new NotSupportedException();

    /// <summary>
    /// The element at index is fetched first and then removed by value, so when there are several
    /// equal elements the source's Remove decides which one goes.
    /// </summary>
    public void RemoveAt(int index) => collection.Remove(this[index]);

    public void Add(T item) => collection.Add(item);

    public void Clear() => collection.Clear();

    public bool Contains(T item) => collection.Contains(item);

    public void CopyTo(T[] array, int arrayIndex) => collection.CopyTo(array, arrayIndex);

    public bool Remove(T item) => collection.Remove(item);

    public IEnumerator<T> GetEnumerator() => collection.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class ReadOnlyListToList<T>(IReadOnlyList<T> list) : IList<T>
{
    public int Count => list.Count;

    /// <summary>
    /// Always true, matching the mutators below, which all throw.
    /// </summary>
    public bool IsReadOnly => true;

    public T this[int index]
    {
        get => list[index];
        set => throw new NotSupportedException();
    }

    public int IndexOf(T item)
    {
        // Linear scan with the default equality comparer; Contains is built on it.
        for (var i = 0; i < list.Count; i++)
        {
            if (EqualityComparer<T>.Default.Equals(list[i], item)) return i;
        }
        return -1;
    }

    public void Insert(int index, T item) => throw new NotSupportedException();

    public void RemoveAt(int index) => throw new NotSupportedException();

    public void Add(T item) => throw new NotSupportedException();

    public void Clear() => throw new NotSupportedException();

    public bool Contains(T item) => IndexOf(item) >= 0;

    public void CopyTo(T[] array, int arrayIndex)
    {
        // Copies Count elements in index order, starting at arrayIndex.
        for (var i = 0; i < list.Count; i++) array[arrayIndex + i] = list[i];
    }

    public bool Remove(T item) => throw new NotSupportedException();

    public IEnumerator<T> GetEnumerator() => list.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class ReadOnlyCollectionToReadOnlyList<T>(IReadOnlyCollection<T> collection) : IReadOnlyList<T>
{
    public int Count => collection.Count;

    /// <summary>
    /// Uses the same ElementAt walk as CollectionToList; an index outside 0..Count-1 throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public T this[int index] => collection.ElementAt(index);

    public IEnumerator<T> GetEnumerator() => collection.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class ListToReadOnlyList<T>(IList<T> list) : IReadOnlyList<T>
{
    public int Count => list.Count;

    public T this[int index] => list[index];

    public IEnumerator<T> GetEnumerator() => list.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class CollectionToReadOnlyCollection<T>(ICollection<T> collection) : IReadOnlyCollection<T>
{
    public int Count => collection.Count;

    public IEnumerator<T> GetEnumerator() => collection.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
