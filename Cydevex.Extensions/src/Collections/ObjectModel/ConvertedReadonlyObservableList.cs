/*
 * Keeps a read-only list of converted elements in step with a source sequence. The constructor
 * converts every source element once. When the source raises collection-change notifications, each
 * change is routed by its action to a handler. The handler edits the inner list under a lock,
 * raises Count and indexer property changes and a collection-change event, then optionally
 * disposes converted items that left the list. Subscriptions are held in a composite disposable,
 * so disposing the list stops updates and, when element disposal is on, disposes the remaining
 * converted items.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.SourceGenerators.Disposable;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Runtime.Serialization;

namespace Cydevex.Extensions.Collections.ObjectModel;

[Disposable(nameof(_d))]
public sealed class ConvertedReadonlyObservableList<TSourceElement, TElement>
    : ReadOnlyCollection<TElement>, IReadonlyObservableList<TElement>, IDisposable
{
    private readonly Func<TSourceElement, TElement> _converter;
    /// <summary>
    /// When true, converted items that leave the list through removal, replacement, reset or
    /// disposal of this list are disposed if they implement IDisposable.
    /// </summary>
    private readonly bool _disposeElement;
    private readonly INotifyCollectionChanged? _notifyCollectionChanged;
    private readonly INotifyPropertyChanged? _notifyPropertyChanged;
    private readonly IReadOnlyList<TSourceElement> _source;
    private readonly object _syncRoot = new();
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();
    /// <summary>
    /// The same instance handed to the base ReadOnlyCollection, so edits made here show through the
    /// public read-only view.
    /// </summary>
    private readonly List<TElement> _innerList;

    public ConvertedReadonlyObservableList(IEnumerable<TSourceElement> source, Func<TSourceElement, TElement> converter,
        bool disposeElement = true)
        : this(source, converter, disposeElement, new List<TElement>())
    {
    }

    /// <summary>
    /// The public constructor creates a fresh list and passes it in here, so one instance can serve
    /// both as the base collection and as this field.
    /// </summary>
    private ConvertedReadonlyObservableList(IEnumerable<TSourceElement> source,
        Func<TSourceElement, TElement> converter, bool disposeElement,
        List<TElement> innerList)
        : base(innerList)
    {
        _notifyCollectionChanged = source as INotifyCollectionChanged;
        _notifyPropertyChanged = source as INotifyPropertyChanged;
        _source = source.EnsureReadOnlyList();
        _innerList = innerList;
        _converter = converter;
        _disposeElement = disposeElement;

        // Initial snapshot: for a source [a, b] the view starts as [converter(a), converter(b)].
        foreach (var element in _source) _innerList.Add(converter(element));

        // A source without change notification is converted once and never updated afterwards.
        if (_notifyCollectionChanged is not null)
            _notifyCollectionChanged.ToCollectionChanged<TSourceElement>()
                .Subscribe(OnSourceCollectionChanged)
                .AddTo(_d);
    }

    #region dispose

    [IgnoreDataMember]
    private bool disposedValue;

    public event PropertyChangedEventHandler? PropertyChanged;

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    #endregion

    #region event helper

    private void OnSourceCollectionChanged(CollectionChanged<TSourceElement> x)
    {
        switch (x.Action)
        {
            case NotifyCollectionChangedAction.Add:
                OnSourceAdded(x);
                break;
            case NotifyCollectionChangedAction.Remove:
                OnSourceRemoved(x);
                break;
            case NotifyCollectionChangedAction.Replace:
                OnSourceReplaced(x);
                break;
            case NotifyCollectionChangedAction.Move:
                OnSourceMoved(x);
                break;
            case NotifyCollectionChangedAction.Reset:
                OnSourceReset(x);
                break;
            default:
                // Any action outside the five handled values is rejected.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void OnSourceAdded(CollectionChanged<TSourceElement> collectionChanged)
    {
        lock (_syncRoot)
        {
            var index = collectionChanged.Index;
            var converted = collectionChanged.Values.Select(_converter).ToList();
            // A batch of one is reported with the single-item constructor, and larger batches with
            // the list constructor.
            var args = converted.Count == 1
                ? new NotifyCollectionChangedEventArgs(collectionChanged.Action, converted[0], index)
                : new NotifyCollectionChangedEventArgs(collectionChanged.Action, converted, index);
            // Inserting at the source's index keeps positions aligned with the source; events are
            // raised only after the list is updated, still inside the lock.
            _innerList.InsertRange(index, converted);

            PropertyChanged?.Invoke(this, ObservableListEventArgsCache.CountPropertyChanged);
            PropertyChanged?.Invoke(this, ObservableListEventArgsCache.IndexerPropertyChanged);
            CollectionChanged?.Invoke(this, args);
        }
    }

    private void OnSourceRemoved(CollectionChanged<TSourceElement> collectionChanged)
    {
        lock (_syncRoot)
        {
            var index = collectionChanged.Index;
            // The items to remove are taken by position rather than by converting the removed
            // source values: removing 2 items at index 3 takes inner items 3 and 4.
            var count = collectionChanged.Values.Count();
            var removedItems = _innerList.Skip(index).Take(count).ToList();
            var args = removedItems.Count == 1
                ? new NotifyCollectionChangedEventArgs(collectionChanged.Action, removedItems[0], index)
                : new NotifyCollectionChangedEventArgs(collectionChanged.Action, removedItems, index);

            _innerList.RemoveRange(index, count);

            PropertyChanged?.Invoke(this, ObservableListEventArgsCache.CountPropertyChanged);
            PropertyChanged?.Invoke(this, ObservableListEventArgsCache.IndexerPropertyChanged);
            CollectionChanged?.Invoke(this, args);

            // Disposal comes after the handlers have run, so listeners still receive live objects
            // in the event arguments.
            if (_disposeElement)
                foreach (var item in removedItems)
                    (item as IDisposable)?.Dispose();
        }
    }

    private void OnSourceReplaced(CollectionChanged<TSourceElement> collectionChanged)
    {
        lock (_syncRoot)
        {
            var index = collectionChanged.Index;
            // Only the single Value is converted, and because Count does not change only the
            // indexer change is raised.
            var newItem = _converter(collectionChanged.Value);
            var oldItem = _innerList[index];
            _innerList[index] = newItem;
            var args = new NotifyCollectionChangedEventArgs(collectionChanged.Action, newItem, oldItem, index);

            PropertyChanged?.Invoke(this, ObservableListEventArgsCache.IndexerPropertyChanged);
            CollectionChanged?.Invoke(this, args);

            if (_disposeElement) (oldItem as IDisposable)?.Dispose();
        }
    }

    private void OnSourceMoved(CollectionChanged<TSourceElement> collectionChanged)
    {
        var oldIndex = collectionChanged.OldIndex;
        var index = collectionChanged.Index;

        lock (_syncRoot)
        {
            // Move is RemoveAt followed by Insert: moving index 1 to 3 in [A,B,C,D,E] gives
            // [A,C,D,B,E].
            var moveItem = _innerList[oldIndex];
            _innerList.RemoveAt(oldIndex);
            _innerList.Insert(index, moveItem);
            var args = new NotifyCollectionChangedEventArgs(collectionChanged.Action, moveItem, index, oldIndex);

            PropertyChanged?.Invoke(this, ObservableListEventArgsCache.IndexerPropertyChanged);
            CollectionChanged?.Invoke(this, args);
        }
    }

    private void OnSourceReset(CollectionChanged<TSourceElement> collectionChanged)
    {
        lock (_syncRoot)
        {
            // Reset converts the whole source again, and the old converted items that are not in
            // the new list are disposed after notification when element disposal is on.
            var oldItems = _innerList.ToList();
            _innerList.Clear();
            // Conversion reads _source rather than the event, so the result reflects the source
            // contents when this handler runs.
            var converted = _source.Select(_converter).ToList();
            _innerList.AddRange(converted);

            PropertyChanged?.Invoke(this, ObservableListEventArgsCache.CountPropertyChanged);
            PropertyChanged?.Invoke(this, ObservableListEventArgsCache.IndexerPropertyChanged);
            CollectionChanged?.Invoke(this, ObservableListEventArgsCache.ResetCollectionChanged);

            if (_disposeElement)
                foreach (var item in oldItems.Where(x => !converted.Contains(x)))
                    (item as IDisposable)?.Dispose();
        }
    }

    #endregion

    #region IDisposble

    public void Dispose()
    {
        // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // After the first call, repeated Dispose calls do nothing.
        if (disposedValue) return;

        // The finalizer passes false, so that path only marks the list disposed and touches no
        // managed objects.
        if (disposing)
        {
            // Unsubscribing first stops source changes from editing the list while its items are
            // being disposed.
            _d.Dispose();
            DisposeManagedResource();
        }

        disposedValue = true;
    }

    private void DisposeManagedResource()
    {
        lock (_syncRoot)
        {
            // ToArray snapshots the items. When element disposal is off, the loop exits at the
            // first disposable item, so nothing is disposed.
            foreach (var item in _innerList.OfType<IDisposable>().ToArray())
            {
                if (!_disposeElement) return;
                item?.Dispose();
            }
        }
    }


    ~ConvertedReadonlyObservableList()
    {
        // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
        Dispose(false);
    }

    #endregion
}
