/*
 * Wraps a private observable list of FileListItem so that callers can read it as a read-only list
 * but change it only through add, insert, remove and move methods. The add and insert methods
 * refuse items whose DocumentOrigin is already present. AnySelected and AllSelected recompute over
 * the whole list from two merged sources: a change to any element's Selected property, or any
 * change to the list itself. The collection and property change events are forwarded to the inner
 * list.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Linq;
using Cydevex.SourceGenerators.Disposable;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Helpers;

namespace Cydevex.JukeDoX.FileList;

[Disposable("_d")]
public partial class FileListItemCollection : IReadonlyObservableList<FileListItem>, INotifyCollectionChanged, INotifyPropertyChanged
{
    /// <summary>
    /// Backing store; every read member and both events below pass straight through to it.
    /// </summary>
    private readonly ObservableLockList<FileListItem> _list;

    public FileListItemCollection()
    {
        _list = new ObservableLockList<FileListItem>();

        // Recomputed over the whole list whenever any element's Selected emits or the list changes.
        // The list is still empty here, so the initial value is false.
        AnySelected = _list
            .ObserveElementObservableProperty(x => x.Selected)
            .Select(_ => _list.Any(i => i.Selected.Value))
            .Merge(_list.CollectionChangedAsObservable().Select(_ => _list.Any(i => i.Selected.Value)))
            .ToReadOnlyReactivePropertySlim(_list.Any(x => x.Selected.Value))
            .AddTo(_d);

        // Uses the same two sources as AnySelected. The list-change branch matters because adding
        // an unselected item changes no Selected value: two selected items give true, then adding
        // a third unselected one recomputes to false.
        AllSelected = _list
            .ObserveElementObservableProperty(x => x.Selected)
            .Select(_ => _list.All(i => i.Selected.Value))
            .Merge(_list.CollectionChangedAsObservable().Select(_ => _list.All(i => i.Selected.Value)))
            .ToReadOnlyReactivePropertySlim(_list.All(x => x.Selected.Value))
            .AddTo(_d);
    }

    #region Property

    /// <summary>
    /// 選択中のアイテムが存在するかどうかを取得します。
    /// </summary>
    /// <remarks>
    /// <list type="number">
    /// <item><description>選択中のアイテムが１つでも存在すれば、<see langword="true"/> となります。</description></item>
    /// <item><description>選択中の項目がない場合は、<see langword="false"/> となります。</description></item>
    /// </list>
    /// </remarks>
    public ReadOnlyReactivePropertySlim<bool> AnySelected { get; }

    /// <summary>
    /// すべての項目が選択中かどうかを取得します。
    /// </summary>
    /// <remarks>
    /// <list type="number">
    /// <item><description>コレクション内のすべての項目が選択中であるときは、<see langword="true"/> となります。</description></item>
    /// <item><description>項目が存在しないときは、<see langword="true"/> となります。</description></item>
    /// </list>
    /// </remarks>
    public ReadOnlyReactivePropertySlim<bool> AllSelected { get; }

    public event NotifyCollectionChangedEventHandler? CollectionChanged
    {
        add => _list.CollectionChanged += value;
        remove => _list.CollectionChanged -= value;
    }

    public event PropertyChangedEventHandler? PropertyChanged
    {
        add => _list.PropertyChanged += value;
        remove => _list.PropertyChanged -= value;
    }
    #endregion
    #region Method

    /// <summary>
    /// 選択されているものを返す
    /// </summary>
    public IEnumerable<FileListItem> SelectedItems() => this.Where(x => x.Selected.Value);

    /// <summary>
    /// Returns true when at least one item was appended, and false when every item was skipped,
    /// including for an empty argument.
    /// </summary>
    public bool TryAdd(params FileListItem[] items)
    {
        // Drops items whose DocumentOrigin already exists in the list, then keeps only the first
        // of several incoming items that share one origin, so this method never adds a duplicate
        // origin.
        var additems = items
            .Where(x => !_list.Any(item => x.DocumentOrigin.Equals(item.DocumentOrigin)))
            .DistinctBy(x => x.DocumentOrigin)
            .ToArray();

        if (additems.IsEmpty()) { return false; }

        foreach (var item in additems) { _list.Add(item); }

        return additems.Any();
    }

    public bool TryInsert(int position, params FileListItem[] items)
    {
        var additems = items
            .Where(x => !_list.Any(item => x.DocumentOrigin.Equals(item.DocumentOrigin)))
            .DistinctBy(x => x.DocumentOrigin)
            .ToArray();

        if (additems.IsEmpty()) { return false; }

        // Items go in one after another in argument order: position 2 with two new items puts them
        // at indices 2 and 3, and the old item at 2 shifts to 4.
        foreach (var (item, index) in additems.WithIndex()) { _list.Insert(position + index, item); }

        return additems.Any();
    }

    public bool TryRemove(params FileListItem[] items)
    {
        // Matching uses the list's Contains on the item objects, not a comparison of
        // DocumentOrigin.
        var removeitems = items.Where(_list.Contains).ToArray();

        if (removeitems.IsEmpty()) { return false; }

        foreach (var item in removeitems) { _list.Remove(item); }

        return removeitems.Any();
    }

    /// <summary>
    /// move is a relative offset, not a target index. An item at index 3 with move -1 goes to 2,
    /// while move 5 in a list of 5 gives 8, which is out of range, so nothing moves and false is
    /// returned.
    /// </summary>
    public bool Move(FileListItem item, int move)
    {
        var oldindex = _list.IndexOf(item);
        if (oldindex < 0)
        {
            return false;
        }

        var newIndex = oldindex + move;
        if (newIndex < 0 || newIndex >= _list.Count)
        {
            return false;
        }

        _list.Move(oldindex, newIndex);
        return true;
    }

    #endregion
    #region IReadOnlyList

    public IEnumerator<FileListItem> GetEnumerator() => _list.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    public int Count => _list.Count;

    public FileListItem this[int index] => _list[index];
    #endregion
}
