/*
 * Presents whichever sequence an observable last produced as one mutable, change-notifying list.
 * Each new sequence is turned into a list and held in _list. Its arrival raises a Reset collection
 * change and a property change with an empty name. If the list itself raises PropertyChanged or
 * CollectionChanged, those events are forwarded until the next list replaces it. Edits go straight
 * to the current list, so the wrapper reports them only when that list notifies on its own. While
 * no list is held, reads see an empty collection, edits do nothing and the indexer throws.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Extensions.Reactive;

[Disposable("_d")]
public sealed partial class ObservableObservableCollectionWrapper<TElement> :
    IObservableList<TElement>
{
    private readonly ReadOnlyReactivePropertySlim<IList<TElement>> _list;

    private static readonly NotifyCollectionChangedEventArgs _reset = ObservableListEventArgsCache.ResetCollectionChanged;
    /// <summary>
    /// An empty property name tells bindings that every property may have changed.
    /// </summary>
    private static readonly PropertyChangedEventArgs _all = new("");

    public ObservableObservableCollectionWrapper(IObservable<IEnumerable<TElement>> observable, IEnumerable<TElement>? initial = null)
    {
        // A null sequence from the source is kept as null instead of being converted, which is
        // what puts the wrapper in its empty state.
        _list = observable
            .Select(x => x is null ? null : x.EnsureList())
            .ToReadOnlyReactivePropertySlim(initial?.EnsureList())
            .AddTo(_d);

        _list.Subscribe(list =>
        {
            OnCollectionChanged(_reset);
            OnPropertyChanged(_all);
        }).AddTo(_d);

        // Switch drops the subscription to the previous list's events whenever a new list arrives,
        // so a replaced list can no longer raise events through the wrapper.
        _list.Select(x => x is INotifyPropertyChanged p ? p.PropertyChangedAsObservable() : Observable.Empty<PropertyChangedEventArgs>())
            .Switch()
            .Subscribe(OnPropertyChanged)
            .AddTo(_d);

        _list.Select(x => x is INotifyCollectionChanged n ? n.CollectionChangedAsObservable() : Observable.Empty<NotifyCollectionChangedEventArgs>())
            .Switch()
            .Subscribe(OnCollectionChanged)
            .AddTo(_d);
    }

    private IList<TElement>? NullableList => _list.Value;

    public int Count => NullableList?.Count ?? 0;

    // ICollection<T>

    public event PropertyChangedEventHandler? PropertyChanged;
    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    /// <summary>
    /// Inserting at Count appends; with no list Count is 0 and the null check skips the insert.
    /// </summary>
    public void Add(TElement item) => NullableList?.Insert(Count, item);

    public bool Remove(TElement item)
    {
        var index = IndexOf(item);
        if (index != -1)
        {
            NullableList?.RemoveAt(index);
            return true;
        }

        return false;
    }

    public void Clear() => NullableList?.Clear();

    public bool Contains(TElement item) => NullableList?.Contains(item) ?? false;

    public void CopyTo(TElement[] array, int arrayIndex) => NullableList?.CopyTo(array, arrayIndex);

    int ICollection<TElement>.Count => Count;

    public bool IsReadOnly => false;

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public IEnumerator<TElement> GetEnumerator()
    {
        if (NullableList is not null)
        {
            foreach (var item in NullableList)
            {
                yield return item;
            }
        }
    }

    // IList<T>

    public TElement this[int index]
    {
        get
        {
            if (NullableList is null)
            {
                throw new InvalidOperationException();
            }
            return NullableList[index];
        }
        set
        {
            if (NullableList is null)
            {
                throw new InvalidOperationException();
            }
            NullableList[index] = value;
        }
    }

    public void Insert(int index, TElement item)
    {
        NullableList?.Insert(index, item);
    }

    public void RemoveAt(int index)
    {
        NullableList?.RemoveAt(index);
    }

    public int IndexOf(TElement item)
    {
        return NullableList?.IndexOf(item)
               ?? -1;
    }

    // IRichList<T>

    public void AddRange(params TElement[] item)
    {
        foreach (var t in item)
        {
            NullableList?.Add(t);
        }
    }

    public void InsertRange(int index, params TElement[] item)
    {
        // Each item goes one slot after the previous one, so inserting [x, y] at 2 leaves x at 2
        // and y at 3.
        foreach (var t in item)
        {
            NullableList?.Insert(index, t);
            index++;
        }
    }

    public void RemoveRange(int index, int count)
    {
        // Removing at the same index each time works because later items shift down;
        // RemoveRange(1, 2) on [a, b, c, d] removes b, then c.
        for (var i = 0; i < count; i++)
        {
            NullableList?.RemoveAt(index);

        }
    }

    public void RemoveRange(params TElement[] items)
    {
        // Each item removes one occurrence, so passing the same value twice removes two matches if
        // present.
        foreach (var item in items)
        {
            var index = IndexOf(item);
            if (index != -1)
            {
                NullableList?.RemoveAt(index);
            }
        }
    }

    public void Move(int oldIndex, int newIndex)
    {
        NullableList?.Move(oldIndex, newIndex);
    }

    public void Move(TElement item, int newIndex)
    {
        var index = IndexOf(item);
        if (index != -1)
        {
            NullableList?.Move(index, newIndex);
        }
    }

    private void OnPropertyChanged(PropertyChangedEventArgs e) => PropertyChanged?.Invoke(this, e);
    private void OnCollectionChanged(NotifyCollectionChangedEventArgs e) => CollectionChanged?.Invoke(this, e);
}
