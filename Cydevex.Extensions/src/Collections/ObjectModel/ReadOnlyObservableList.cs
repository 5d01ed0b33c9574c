/*
 * Wraps a sequence as a read-only list and forwards the source's property and collection change
 * notifications, raising them again with this wrapper as sender. The forwarding subscriptions are
 * gathered in _d so they can be released together.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;

using Reactive.Bindings.Extensions;

using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Extensions.Collections.ObjectModel;

[Disposable("_d")]
public sealed partial class ReadOnlyObservableList<T> : ReadOnlyCollection<T>, IReadonlyObservableList<T>, IDisposable
{
    [IgnoreDataMember]
    private bool disposedValue;

    [IgnoreDataMember]
    private readonly System.Reactive.Disposables.CompositeDisposable _d = new();

    public ReadOnlyObservableList(IEnumerable<T> enumerable) : base(EnumerableToListHelper.EnsureList(enumerable))
    {
        // Forwarding is wired only for the notification interfaces the source implements, so a
        // source with neither gives a list that never raises events.
        if (enumerable is INotifyPropertyChanged origin)
        {
            origin.PropertyChangedAsObservable().Subscribe(OnPropertyChanged).AddTo(_d);
        }

        if (enumerable is INotifyCollectionChanged origin2)
        {
            origin2.CollectionChangedAsObservable().Subscribe(OnCollectionChanged).AddTo(_d);
        }
    }


    public event PropertyChangedEventHandler? PropertyChanged;
    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    private void OnPropertyChanged(PropertyChangedEventArgs obj)
    {
        PropertyChanged?.Invoke(this, obj);
    }

    void OnCollectionChanged(NotifyCollectionChangedEventArgs obj)
    {
        CollectionChanged?.Invoke(this, obj);
    }
}

public static class ReadOnlyObservableListHelper
{
    /// <summary>
    /// Extension shorthand for the constructor, so a sequence can be wrapped at the end of a query.
    /// </summary>
    public static ReadOnlyObservableList<TElement> ToReadOnlyObservableList<TElement>(this IEnumerable<TElement> self)
    {
        return new ReadOnlyObservableList<TElement>(self);
    }
}
