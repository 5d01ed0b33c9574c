/*
 * Presents an ObservableLockList<T> as a read-only list. Reads go through ReadOnlyCollection to
 * that list, and the change events forward subscriptions straight to its events, so handlers are
 * stored on the wrapped list, not here.
 */
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Cydevex.Extensions.Collections.ObjectModel;

public class ObservableLockReadonlyList<T> : ReadOnlyCollection<T> , IReadonlyObservableList<T>
{
    private readonly ObservableLockList<T> _list;

    public ObservableLockReadonlyList(ObservableLockList<T> list) : base(list)
    {
        _list = list;
    }

    public event PropertyChangedEventHandler? PropertyChanged
    {
        add => _list.PropertyChanged += value;
        remove => _list.PropertyChanged -= value;
    }

    public event NotifyCollectionChangedEventHandler? CollectionChanged
    {
        add => _list.CollectionChanged += value;
        remove => _list.CollectionChanged -= value;
    }
}
