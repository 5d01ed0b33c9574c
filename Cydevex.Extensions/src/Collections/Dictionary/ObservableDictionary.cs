/*
 * Provides two dictionary wrappers that announce every change. ObservableDictionary raises
 * DictionaryChanged with the key and new value, or default on removal, while
 * ObservableStringKeyDictionary raises PropertyChanged with a name such as "Item[key]", or
 * "Item[]" after Clear. Reads go straight to an inner Dictionary, and each mutating member changes
 * it before notifying, so handlers already see the new state. ObserveKey on either type turns
 * these notifications into a Reactive Extensions stream of one key's current value. Neither type
 * takes a lock.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;

using Reactive.Bindings.Extensions;

namespace Cydevex.Extensions.Collections.Dictionary;

public class ObservableDictionary<TKey, TValue>
    : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>
{
    /// <summary>
    /// Holds all the data. Reads delegate to it, and its Comparer decides which notifications
    /// ObserveKey treats as matching its key.
    /// </summary>
    private readonly Dictionary<TKey, TValue> _inner;

    public ObservableDictionary()
        : this(0, null) { }
    public ObservableDictionary(int capacity)
        : this(capacity, null) { }
    public ObservableDictionary(IEqualityComparer<TKey>? comparer)
        : this(0, comparer) { }
    /// <summary>
    /// A null comparer makes Dictionary fall back to the default equality comparer for TKey.
    /// </summary>
    public ObservableDictionary(int capacity, IEqualityComparer<TKey>? comparer)
    {
        this._inner = new(capacity, comparer);
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        => _inner.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        => _inner.GetEnumerator();

    public void Add(KeyValuePair<TKey, TValue> item)
    {
        _inner.Add(item.Key, item.Value);
        OnDictionaryChanged(item.Key, item.Value);
    }

    public void Clear()
    {
        // Keys are copied first because they are gone after Clear. One notification per former
        // key, each with a default value, lets per-key observers see the removal, and clearing an
        // empty dictionary raises nothing.
        var keys = Keys.ToArray();
        _inner.Clear();
        foreach (var key in keys)
        {
            OnDictionaryChanged(key, default);
        }
    }

    public bool Contains(KeyValuePair<TKey, TValue> item)
        => _inner.Contains(item);

    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        => ((ICollection<KeyValuePair<TKey, TValue>>)_inner).CopyTo(array, arrayIndex);

    /// <summary>
    /// The pair form removes only when key and value both match, and it notifies only on an actual
    /// removal.
    /// </summary>
    public bool Remove(KeyValuePair<TKey, TValue> item)
    {
        var r = ((ICollection<KeyValuePair<TKey, TValue>>)_inner).Remove(item);
        if (r)
        {
            OnDictionaryChanged(item.Key, default);
        }
        return r;
    }

    public int Count => _inner.Count;

    /// <summary>
    /// Has no setter or initializer, so it is always false.
    /// </summary>
    public bool IsReadOnly { get; }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key before the notification line, so a failed add
    /// raises no event.
    /// </summary>
    public void Add(TKey key, TValue value)
    {
        _inner.Add(key, value);
        OnDictionaryChanged(key, value);
    }

    public bool ContainsKey(TKey key)
        => _inner.ContainsKey(key);

    public bool Remove(TKey key)
    {
        var r = _inner.Remove(key);
        if (r)
        {
            OnDictionaryChanged(key, default);
        }
        return r;
    }

    public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value)
        => _inner.TryGetValue(key, out value);

    public TValue this[TKey key]
    {
        get => _inner[key];
        set
        {
            // Notifies on every assignment, including a new key or a value equal to the old one.
            _inner[key] = value;
            OnDictionaryChanged(key, value);
        }
    }

    public ICollection<TKey> Keys => _inner.Keys;

    public ICollection<TValue> Values => _inner.Values;

    IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => _inner.Keys;

    IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => _inner.Values;


    public event EventHandler<DictionaryChangedEventArgs<TKey, TValue>>? DictionaryChanged;

    /// <summary>
    /// Defer builds a fresh event subscription for each subscriber, but isFirst is shared by all
    /// subscriptions to the returned observable, so only the first one is seeded with the current
    /// value and later ones receive changes only. A removal is emitted as default. Example: with
    /// key "a" holding 1, the first subscriber gets 1, then 2 after this["a"] = 2, while a second
    /// subscriber made afterwards gets nothing until the next change.
    /// </summary>
    public IObservable<TValue> ObserveKey(TKey key, bool isPushCurrentValueAtFirst = true)
    {
        var isFirst = true;

        TValue? func(ObservableDictionary<TKey, TValue> d) => d.TryGetValue(key, out var v) ? v : default;

        return Observable.Defer<TValue>(() =>
        {
            var isFirstCall = isFirst;
            isFirst = false;

            // Compares with the dictionary's comparer and reads the dictionary at delivery time
            // instead of using the event's value.
            var observable
                = this.DictionaryChangedAsObservable()
                    .Where(e => _inner.Comparer.Equals(e.Key, key))
                    .Select(_ => func(this));

            if (isPushCurrentValueAtFirst && isFirstCall)
            {
                return observable.StartWith(func(this))!;
            }

            return observable!;
        });
    }

    /// <summary>
    /// Raises the DictionaryChanged event for the given key and value.
    /// </summary>
    /// <param name="key">Key whose entry changed.</param>
    /// <param name="value">New value of the entry, or default when it was removed.</param>
    protected void OnDictionaryChanged(TKey key, TValue? value) => OnDictionaryChanged(new DictionaryChangedEventArgs<TKey, TValue>(key, value));

    /// <summary>
    /// Raises the DictionaryChanged event with the provided arguments.
    /// </summary>
    /// <param name="e">Arguments of the event being raised.</param>
    protected virtual void OnDictionaryChanged(DictionaryChangedEventArgs<TKey, TValue> e)
        => DictionaryChanged?.Invoke(this, e);

    /// <summary>
    /// Each subscription attaches a handler to DictionaryChanged and detaches it when disposed,
    /// emitting only the event arguments.
    /// </summary>
    public IObservable<DictionaryChangedEventArgs<TKey, TValue>> DictionaryChangedAsObservable()
        => Observable.FromEventPattern<DictionaryChangedEventArgs<TKey, TValue>>(
                h => DictionaryChanged += h,
                h => DictionaryChanged -= h)
            .Select(x => x.EventArgs);

}

/// <summary>
/// The string-keyed variant notifies through INotifyPropertyChanged and puts the key into the
/// property name, so key "a" produces "Item[a]". It has no DictionaryChanged event.
/// </summary>
public class ObservableStringKeyDictionary<TValue>
    : IDictionary<string, TValue>, IReadOnlyDictionary<string, TValue>, INotifyPropertyChanged
{
    private readonly Dictionary<string, TValue> _inner;

    public ObservableStringKeyDictionary()
        : this(0, null) { }
    public ObservableStringKeyDictionary(int capacity)
        : this(capacity, null) { }
    public ObservableStringKeyDictionary(IEqualityComparer<string>? comparer)
        : this(0, comparer) { }
    public ObservableStringKeyDictionary(int capacity, IEqualityComparer<string>? comparer)
    {
        this._inner = new(capacity, comparer);
    }

    public IEnumerator<KeyValuePair<string, TValue>> GetEnumerator()
        => _inner.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        => _inner.GetEnumerator();

    public void Add(KeyValuePair<string, TValue> item)
    {
        _inner.Add(item.Key, item.Value);
        OnPropertyChanged($"Item[{item.Key}]");
    }

    public void Clear()
    {
        _inner.Clear();
        // Raises one "Item[]" notification rather than one per key, and ObserveKey treats that
        // name as a change for every key.
        OnPropertyChanged("Item[]");
    }

    public bool Contains(KeyValuePair<string, TValue> item)
        => _inner.Contains(item);

    public void CopyTo(KeyValuePair<string, TValue>[] array, int arrayIndex)
        => ((ICollection<KeyValuePair<string, TValue>>)_inner).CopyTo(array, arrayIndex);

    public bool Remove(KeyValuePair<string, TValue> item)
    {
        var r = ((ICollection<KeyValuePair<string, TValue>>)_inner).Remove(item);
        if (r)
        {
            OnPropertyChanged($"Item[{item.Key}]");
        }
        return r;
    }

    public int Count => _inner.Count;

    public bool IsReadOnly { get; }

    public void Add(string key, TValue value)
    {
        _inner.Add(key, value);
        OnPropertyChanged($"Item[{key}]");
    }

    public bool ContainsKey(string key)
        => _inner.ContainsKey(key);

    public bool Remove(string key)
    {
        var r = _inner.Remove(key);
        if (r)
        {
            OnPropertyChanged($"Item[{key}]");
        }
        return r;
    }

    public bool TryGetValue(string key, [MaybeNullWhen(false)] out TValue value)
        => _inner.TryGetValue(key, out value);

    public TValue this[string key]
    {
        get => _inner[key];
        set
        {
            _inner[key] = value;
            OnPropertyChanged($"Item[{key}]");
        }
    }

    public ICollection<string> Keys => _inner.Keys;

    public ICollection<TValue> Values => _inner.Values;

    public event PropertyChangedEventHandler? PropertyChanged;

    IEnumerable<string> IReadOnlyDictionary<string, TValue>.Keys => _inner.Keys;

    IEnumerable<TValue> IReadOnlyDictionary<string, TValue>.Values => _inner.Values;


    /// <summary>
    /// Raises the PropertyChanged event with the provided arguments.
    /// </summary>
    /// <param name="propertyName">Name of the property used to notify listeners.
    /// This value is optional and can be provided automatically when invoked from compilers supporting CallerMemberName.</param>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new(propertyName));

    public IObservable<TValue> ObserveKey(string key, bool isPushCurrentValueAtFirst = true)
    {
        var isFirst = true;

        TValue? func(ObservableStringKeyDictionary<TValue> d) => d.TryGetValue(key, out var v) ? v : default;

        // Seeding follows the same first-subscription rule as the generic ObserveKey. For key "x",
        // the name "Item[x]" passes because slicing off the five-character "Item[" prefix and the
        // closing bracket leaves "x", which the comparer then matches. With a case-insensitive
        // comparer, "Item[X]" passes too.
        return Observable.Defer<TValue>(() =>
        {
            var isFirstCall = isFirst;
            isFirst = false;

            // Matches the bare key or its "Item[key]" path under the dictionary's comparer, the
            // "Item[]" name raised by Clear, or a null or empty name, which by convention means
            // every property changed.
            var observable
                = this.PropertyChangedAsObservable()
                    .Where(e => string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Item[]" || _inner.Comparer.Equals(e.PropertyName, key)
                                || e.PropertyName.StartsWith("Item[") && e.PropertyName.EndsWith(']') && _inner.Comparer.Equals(e.PropertyName[5..^1], key))
                    .Select(_ => func(this));

            if (isPushCurrentValueAtFirst && isFirstCall)
            {
                return observable.StartWith(func(this))!;
            }

            return observable!;
        });
    }
}
