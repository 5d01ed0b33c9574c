/*
 * Wraps a Dictionary so that nearly every member runs under one private lock object, serializing
 * access from several threads. Keys, Values and enumeration return copies made inside the lock, so
 * callers iterate a snapshot that later writes do not change. Each call is atomic on its own, but
 * a sequence such as ContainsKey then Add takes the lock twice and is not.
 */
namespace Cydevex.Extensions.Collections.Dictionary;

public class LockDictionary<TKey, T> : IDictionary<TKey, T>
{
    private readonly Dictionary<TKey, T> _dictionary;
    /// <summary>
    /// Same instance as _dictionary, typed as ICollection to reach its explicitly implemented
    /// CopyTo and pair-based Remove.
    /// </summary>
    private readonly ICollection<KeyValuePair<TKey, T>> _collection;
    private readonly object _syncRoot = new();

    public LockDictionary()
    {
        _dictionary = [];
        _collection = _dictionary;
    }

    public void Add(KeyValuePair<TKey, T> item)
    {
        lock (_syncRoot)
        {
            _dictionary.Add(item.Key, item.Value);
        }
    }

    public void Clear()
    {
        lock (_syncRoot)
        {
            _dictionary.Clear();
        }
    }

    public bool Contains(KeyValuePair<TKey, T> item)
    {
        lock (_syncRoot)
        {
            return _dictionary.Contains(item);
        }
    }

    public void CopyTo(KeyValuePair<TKey, T>[] array, int arrayIndex)
    {
        lock (_syncRoot)
        {
            _collection.CopyTo(array, arrayIndex);
        }
    }

    public bool Remove(KeyValuePair<TKey, T> item)
    {
        lock (_syncRoot)
        {
            // Removes the entry only when both key and value match.
            return _collection.Remove(item);
        }
    }

    public int Count { get { lock (_syncRoot) return _collection.Count; } }

    public bool IsReadOnly => _collection.IsReadOnly;

    public T this[TKey key]
    {
        get { lock (_syncRoot) return _dictionary[key]; }
        set { lock (_syncRoot) _dictionary[key] = value; }
    }

    public void Add(TKey key,
        T value)
    {
        lock (_syncRoot)
        {
            _dictionary.Add(key, value);
        }
    }

    public bool ContainsKey(TKey key)
    {
        lock (_syncRoot)
        {
            return _dictionary.ContainsKey(key);
        }
    }

    public bool Remove(TKey key)
    {
        lock (_syncRoot)
        {
            return _dictionary.Remove(key);
        }
    }

    public bool TryGetValue(TKey key, out T value)
    {
        lock (_syncRoot)
        {
            return _dictionary.TryGetValue(key, out value);
        }
    }

    public ICollection<TKey> Keys { get { lock (_syncRoot) return new List<TKey>(_dictionary.Keys).AsReadOnly(); } }
    public ICollection<T> Values { get { lock (_syncRoot) return new List<T>(_dictionary.Values).AsReadOnly(); } }


    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    public IEnumerator<KeyValuePair<TKey, T>> GetEnumerator()
    {
        lock (_syncRoot)
        {
            // Copies the entries inside the lock and returns the copy's enumerator, so iteration
            // runs outside the lock.
            return new List<KeyValuePair<TKey, T>>(_dictionary).GetEnumerator();
        }
    }
}
