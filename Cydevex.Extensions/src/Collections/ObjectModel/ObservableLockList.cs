/*
 * Wraps each mutating hook of ObservableList in a lock on one private object, so a change and the
 * notifications it raises run while the lock is held, and handlers run inside it. Reads are not
 * overridden and go straight to the base class.
 */
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;

namespace Cydevex.Extensions.Collections.ObjectModel;

public class ObservableLockList<T> : ObservableList<T>
{
    /// <summary>
    /// One private lock object shared by every mutation on this instance.
    /// </summary>
    private readonly object _syncRoot = new();
    protected override void InsertItem(int index, T item)
    {
        lock (_syncRoot)
        {
            base.InsertItem(index, item);
        }
    }

    protected override void RemoveItem(int index)
    {
        lock (_syncRoot)
        {
            base.RemoveItem(index);
        }
    }

    protected override void SetItem(int index, T item)
    {
        lock (_syncRoot)
        {
            base.SetItem(index, item);
        }
    }

    protected override void ClearItems()
    {
        lock (_syncRoot)
        {
            base.ClearItems();
        }
    }

    /// <summary>
    ///  項目の移動
    /// </summary>
    /// <param name="oldIndex">現在位置</param>
    /// <param name="newIndex">新しい位置</param>
    protected override void MoveItem(int oldIndex, int newIndex)
    {
        lock (_syncRoot)
        {
            // The base move calls Collection<T> directly, so the lock is taken once, not once per
            // step.
            base.MoveItem(oldIndex, newIndex);
        }
    }

    protected override void InsertItemRange(int index, T[] items)
    {
        lock (_syncRoot)
        {
            // The whole batch is inserted and announced under a single lock hold.
            base.InsertItemRange(index, items);
        }
    }

    protected override void RemoveItemRange(int index, int count)
    {
        lock (_syncRoot)
        {
            base.RemoveItemRange(index, count);
        }
    }
}
