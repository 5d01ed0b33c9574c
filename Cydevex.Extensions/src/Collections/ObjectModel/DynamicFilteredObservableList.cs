/*
 * Keeps _items as the subset of the source that _allow accepts, in source order, next to _entries,
 * which holds one Entry per source element with its filter result and its update subscription.
 * Rebuild takes a snapshot of the source, filters everything again and resubscribes. It runs at
 * construction and on every source CollectionChanged, after which a Reset is raised. Each entry's
 * observer calls OnUpdated, which filters that one element again and inserts or removes it at a
 * position counted from the entries before it, raising Add or Remove. State is guarded by
 * _syncRoot, and events are raised outside the lock blocks.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive.Disposables;
using Reactive.Bindings.Extensions;

namespace Cydevex.Extensions.Collections.ObjectModel;

/// <summary>
/// The elements of a source that pass a filter, in source order. An element is filtered again
/// each time its update observable reports it, and the whole list is rebuilt (one Reset) when the
/// source raises CollectionChanged.
/// </summary>
public sealed class DynamicFilteredObservableList<T> : IReadonlyObservableList<T>, IDisposable
{
    private readonly IEnumerable<T> _source;
    private readonly Func<T, bool> _allow;
    private readonly Func<T, IObserver<T>, IDisposable> _update;
    private readonly object _syncRoot = new();
    /// <summary>
    /// _entries lists every element from the last Rebuild, included or not, in source order; _items
    /// holds just those with Included true, in the same order. OnUpdated relies on this to compute
    /// positions.
    /// </summary>
    private readonly List<Entry> _entries = [];
    private readonly List<T> _items = [];
    /// <summary>
    /// Holds the subscription to the source's CollectionChanged, released in Dispose.
    /// </summary>
    private readonly CompositeDisposable _d = new();
    private bool _disposed;

    public DynamicFilteredObservableList(IEnumerable<T> source, Func<T, bool> allow, Func<T, IObserver<T>, IDisposable> update)
    {
        _source = source;
        _allow = allow;
        _update = update;

        // The first fill raises no events, since no handler can be attached yet.
        Rebuild();

        // A source without INotifyCollectionChanged is read only once: later additions and
        // removals are never seen, though its elements are still filtered again through their
        // update subscriptions.
        if (source is INotifyCollectionChanged notifyCollectionChanged)
        {
            notifyCollectionChanged.CollectionChangedAsObservable()
                .Subscribe(_ =>
                {
                    // Every source change, whatever its action, leads to a full rebuild rather
                    // than an incremental edit.
                    Rebuild();
                    PropertyChanged?.Invoke(this, ObservableListEventArgsCache.CountPropertyChanged);
                    PropertyChanged?.Invoke(this, ObservableListEventArgsCache.IndexerPropertyChanged);
                    CollectionChanged?.Invoke(this, ObservableListEventArgsCache.ResetCollectionChanged);
                })
                .AddTo(_d);
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    public int Count
    {
        get
        {
            lock (_syncRoot) return _items.Count;
        }
    }

    public T this[int index]
    {
        get
        {
            lock (_syncRoot) return _items[index];
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        T[] items;
        // Copied under the lock, so the enumerator walks a snapshot that later changes can neither
        // alter nor invalidate.
        lock (_syncRoot) items = _items.ToArray();
        return ((IEnumerable<T>)items).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Dispose()
    {
        lock (_syncRoot)
        {
            // Repeated calls return here; disposal raises no events.
            if (_disposed) return;
            _disposed = true;
            _d.Dispose();
            foreach (var entry in _entries) entry.Subscription?.Dispose();
            _entries.Clear();
        }
    }

    private void Rebuild()
    {
        lock (_syncRoot)
        {
            if (_disposed) return;
            // Old subscriptions are disposed before the entries are replaced; an observer that
            // still reports holds an old Entry, which OnUpdated no longer finds.
            foreach (var entry in _entries) entry.Subscription?.Dispose();
            _entries.Clear();
            _items.Clear();

            // ToArray finishes enumerating the source before any _allow or _update callback runs.
            foreach (var item in _source.ToArray())
            {
                var entry = new Entry(item) { Included = _allow(item) };
                _entries.Add(entry);
                if (entry.Included) _items.Add(item);
            }

            // Subscribed after the list is complete, since an update may report at once.
            foreach (var entry in _entries)
            {
                entry.Subscription = _update(entry.Item, new EntryObserver(this, entry));
            }
        }
    }

    private void OnUpdated(Entry entry)
    {
        NotifyCollectionChangedEventArgs args;
        lock (_syncRoot)
        {
            if (_disposed) return;
            // Entry does not override Equals, so this matches by reference in a linear scan.
            var entryIndex = _entries.IndexOf(entry);
            // Entries of an earlier source state are no longer listed.
            if (entryIndex < 0) return;

            var allowed = _allow(entry.Item);
            // An update that leaves the filter result unchanged raises nothing.
            if (allowed == entry.Included) return;

            // The position is the count of included entries before this one; for example, with
            // entries [a in, b out, c in], b becoming allowed gives index 1, and _items goes from
            // [a, c] to [a, b, c].
            var index = 0;
            for (var i = 0; i < entryIndex; i++)
            {
                if (_entries[i].Included) index++;
            }

            entry.Included = allowed;
            if (allowed)
            {
                _items.Insert(index, entry.Item);
                args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, entry.Item, index);
            }
            else
            {
                _items.RemoveAt(index);
                args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, entry.Item, index);
            }
        }

        PropertyChanged?.Invoke(this, ObservableListEventArgsCache.CountPropertyChanged);
        PropertyChanged?.Invoke(this, ObservableListEventArgsCache.IndexerPropertyChanged);
        CollectionChanged?.Invoke(this, args);
    }

    private sealed class Entry(T item)
    {
        public T Item { get; } = item;
        public bool Included { get; set; }
        public IDisposable? Subscription { get; set; }
    }

    private sealed class EntryObserver(DynamicFilteredObservableList<T> owner, Entry entry) : IObserver<T>
    {
        /// <summary>
        /// The reported value is ignored; the entry's own Item is filtered again.
        /// </summary>
        public void OnNext(T value) => owner.OnUpdated(entry);

        /// <summary>
        /// Errors and completion of an update stream are ignored, so the element keeps its last
        /// filter result.
        /// </summary>
        public void OnError(Exception error) { }

        public void OnCompleted() { }
    }
}

public static class DynamicFilteredObservableListHelper
{
    /// <summary>
    /// update subscribes to the changes of one element and reports the element to the observer
    /// whenever it must be filtered again.
    /// </summary>
    public static DynamicFilteredObservableList<T> ToDynamicFilteredObservableCollection<T>(this IEnumerable<T> self,
        Func<T, bool> allow, Func<T, IObserver<T>, IDisposable> update)
    {
        return new DynamicFilteredObservableList<T>(self, allow, update);
    }

    /// <summary>
    /// The element is filtered again each time its trigger emits.
    /// </summary>
    public static DynamicFilteredObservableList<T> ToDynamicFilteredObservableCollection<T, TTrigger>(this IEnumerable<T> self,
        Func<T, bool> allow, Func<T, IObservable<TTrigger>> trigger)
    {
        // Each trigger emission becomes OnNext(item) and its value is discarded; the returned
        // subscription is the one that Rebuild and Dispose release.
        return new DynamicFilteredObservableList<T>(self, allow, (item, observer) => trigger(item).Subscribe(_ => observer.OnNext(item)));
    }
}
