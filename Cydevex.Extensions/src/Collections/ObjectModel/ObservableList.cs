/*
 * A Collection<T> that raises count, indexer and CollectionChanged notifications on every
 * mutation, adds range, move and reset operations, and can batch notifications. Every change
 * passes through RaiseEvents, which either raises the events at once or appends them to EventQueue
 * while a Start or Suppress scope is open. Disposing a Start scope replays the queued events;
 * disposing a Suppress scope drops them. ObservableListEventQueue holds the two pending lists.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace Cydevex.Extensions.Collections.ObjectModel;

public class ObservableList<T>
    : System.Collections.ObjectModel.Collection<T>, IObservableList<T>, IRichList<T>
{
    public ObservableList() { }

    /// <summary>
    /// ToList copies the input, so later changes to it do not reach this list.
    /// </summary>
    public ObservableList(IEnumerable<T> copy)
        : base(copy.ToList())
    {

    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    /// <summary>
    /// Non-null only while a Start or Suppress scope is open; the two kinds of scope cannot
    /// overlap.
    /// </summary>
    private ObservableListEventQueue? EventQueue { get; set; }

    /// <summary>
    /// An empty array still raises the count, indexer and an Add event with no items.
    /// </summary>
    public void AddRange(params T[] item)
    {
        var index = Items.Count;

        InsertItemRange(index, item);
    }

    public void InsertRange(int index, params T[] item)
    {
        InsertItemRange(index, item);
    }

    public void RemoveRange(int index, int count)
    {
        // Rejects a range past the end; for example, with Count 5, RemoveRange(3, 3) throws
        // because 3 + 3 > 5.
        if (index + count > Items.Count)
            throw new ArgumentException("", nameof(count));

        RemoveItemRange(index, count);
    }

    public void RemoveRange(params T[] items)
    {
        // Each match removes its first occurrence through Remove and raises its own events; items
        // not found are skipped.
        foreach (var item in items)
        {
            if (IndexOf(item) >= 0)
            {
                Remove(item);
            }
        }
    }

    public void Move(int oldIndex, int newIndex)
    {
        MoveItem(oldIndex, newIndex);
    }

    public void Move(T item, int newIndex)
    {
        var oldIndex = IndexOf(item);
        if (oldIndex < 0)
            throw new ArgumentException("", nameof(item));

        MoveItem(oldIndex, newIndex);
    }

    public void Reset()
    {
        // Raises a Reset without changing the contents, so listeners re-read the whole list.
        RaiseEvents(true, true, ObservableListEventArgsCache.ResetCollectionChanged);
    }

    /// <summary>
    /// Opens a batch: events are queued until the returned disposable runs, then property events
    /// are replayed before collection events. Opening a second scope first throws
    /// InvalidOperationException.
    /// </summary>
    public IDisposable Start()
    {
        if (EventQueue is not null)
            throw new InvalidOperationException();

        var eventCache = new ObservableListEventQueue();
        EventQueue = eventCache;

        return new DelegateDisposable(() =>
        {
            ReplayEvents(eventCache.PropertyChangedEvents);
            ReplayEvents(eventCache.CollectionChangedEvents);

            EventQueue = null;
        });
    }

    /// <summary>
    /// Like Start, but the queue is simply dropped on dispose, so changes made inside the scope
    /// raise nothing.
    /// </summary>
    public IDisposable Suppress()
    {
        if (EventQueue is not null)
            throw new InvalidOperationException();

        var eventCache = new ObservableListEventQueue();
        EventQueue = eventCache;

        return new DelegateDisposable(() =>
        {
            EventQueue = null;
        });
    }

    protected override void InsertItem(int index, T item)
    {
        // The args are built before the base call, while index and item still describe the change.
        var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index);

        base.InsertItem(index, item);
        RaiseEvents(true, true, args);
    }

    protected override void RemoveItem(int index)
    {
        var item = Items[index];
        var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index);

        base.RemoveItem(index);
        RaiseEvents(true, true, args);
    }

    protected override void SetItem(int index, T item)
    {
        var oldItem = Items[index];
        var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index);

        base.SetItem(index, item);
        // Replacing keeps Count unchanged, so only the indexer notification is raised.
        RaiseEvents(false, true, args);
    }

    protected override void ClearItems()
    {
        base.ClearItems();
        RaiseEvents(true, true, ObservableListEventArgsCache.ResetCollectionChanged);
    }

    /// <summary>
    ///  項目の移動
    /// </summary>
    /// <param name="oldIndex">現在位置</param>
    /// <param name="newIndex">新しい位置</param>
    protected virtual void MoveItem(int oldIndex, int newIndex)
    {
        var item = Items[oldIndex];
        var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex);

        // Calls Collection<T>'s own methods, not the overrides, so a move raises one Move event
        // instead of a Remove plus an Add.
        base.RemoveItem(oldIndex);
        base.InsertItem(newIndex, item);
        RaiseEvents(false, true, args);
    }

    protected virtual void InsertItemRange(int index, T[] items)
    {
        var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, index);
        for (var i = 0; i < items.Length; i++)
        {
            // Inserting at index + i keeps the given order. For example, [a,b] with InsertRange(1,
            // x, y) becomes [a,x,y,b], announced as one Add at index 1.
            var targetIndex = index + i;
            var item = items[i];

            base.InsertItem(targetIndex, item);
        }
        RaiseEvents(true, true, args);
    }

    protected virtual void RemoveItemRange(int index, int count)
    {
        var items = new T[count];
        for (var i = 0; i < count; i++)
        {
            // Each removal shifts later items down, so the same index is read every time. For
            // example, [a,b,c,d] with RemoveRange(1,2) removes b then c, giving one Remove of
            // [b,c] at index 1.
            var item = Items[index];

            base.RemoveItem(index);

            items[i] = item;
        }
        var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items, index);
        RaiseEvents(true, true, args);
    }

    private void ReplayEvents(List<NotifyCollectionChangedEventArgs> collectionChangedEventArgsList)
    {
        if (collectionChangedEventArgsList.Count <= 0)
            return;

        // 直接飛ばしただけ
        if (collectionChangedEventArgsList.Count == 1)
        {
            CollectionChanged?.Invoke(this, collectionChangedEventArgsList[0]);
            return;
        }

        // リセットを投げている場合
        if (collectionChangedEventArgsList.Any(x => x.Action == NotifyCollectionChangedAction.Reset))
        {
            CollectionChanged?.Invoke(this, ObservableListEventArgsCache.ResetCollectionChanged);
            return;
        }

        // 多い場合は未対応
        if (collectionChangedEventArgsList.Count >= 20)
        {
            CollectionChanged?.Invoke(this, ObservableListEventArgsCache.ResetCollectionChanged);
            return;
        }

        foreach (var args in collectionChangedEventArgsList)
        {
            CollectionChanged?.Invoke(this, args);
        }
    }

    private void ReplayEvents(List<PropertyChangedEventArgs> propertyChangedEventArgsList)
    {
        if (propertyChangedEventArgsList.Count <= 0)
            return;

        // 直接飛ばしただけ
        if (propertyChangedEventArgsList.Count == 1)
        {
            PropertyChanged?.Invoke(this, propertyChangedEventArgsList[0]);
            return;
        }

        // Keeps only the last occurrence of each property name, in last-occurrence order. For
        // example, A,B,A,B reversed is B,A,B,A, deduplicated is B,A, and reversed again is A,B.
        var result = Enumerable.Reverse(propertyChangedEventArgsList)
            .DistinctBy(x => x.PropertyName)
            .Reverse();

        foreach (var args in result)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    /// <summary>
    /// count and indexer choose which property notifications are raised, and collection may be null
    /// to raise only those.
    /// </summary>
    private void RaiseEvents(bool count, bool indexer, NotifyCollectionChangedEventArgs? collection)
    {
        if (EventQueue is not null)
        {
            if (count)
            {
                EventQueue.PropertyChangedEvents.Add(ObservableListEventArgsCache.CountPropertyChanged);
            }

            if (indexer)
            {
                EventQueue.PropertyChangedEvents.Add(ObservableListEventArgsCache.IndexerPropertyChanged);
            }

            if (collection is not null)
            {
                EventQueue.CollectionChangedEvents.Add(collection);
            }
        }
        else
        {
            if (count)
            {
                PropertyChanged?.Invoke(this, ObservableListEventArgsCache.CountPropertyChanged);
            }

            if (indexer)
            {
                PropertyChanged?.Invoke(this, ObservableListEventArgsCache.IndexerPropertyChanged);
            }

            if (collection is not null)
            {
                CollectionChanged?.Invoke(this, collection);
            }
        }

    }
}

internal sealed class ObservableListEventQueue
{
    public List<NotifyCollectionChangedEventArgs> CollectionChangedEvents { get; } = [];
    public List<PropertyChangedEventArgs> PropertyChangedEvents { get; } = [];
}
