using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Linq;

namespace Cydevex.Extensions.Collections.ObjectModel;

public static class ObservableCollectionExtension
{
    /// <summary>
    /// When disposeElement is true, removed elements that implement IDisposable are disposed. The
    /// scheduler decides where changes are applied.
    /// </summary>
    public static ReadOnlyReactiveCollection<T> ToReadOnlyReactiveCollection<T>(this IObservableList<T> collection, IScheduler? scheduler = null, bool disposeElement = true)
    {
        return collection.ToReadOnlyReactiveCollection(collection.ToCollectionChanged<T>(), scheduler, disposeElement);
    }
    /// <summary>
    /// Emits a fresh list on every collection change. With RaiseLatestValueOnSubscribe, a new
    /// subscriber first receives the current contents.
    /// </summary>
    public static ReadOnlyReactivePropertySlim<IReadOnlyList<T>> ToReadOnlyReactivePropertySlim<T>(this IObservableList<T> collection)
    {
        return collection.CollectionChangedAsObservable()
            .Select(x => collection.ToReadOnlyList())
            .ToReadOnlyReactivePropertySlim(collection.ToReadOnlyList(), ReactivePropertyMode.RaiseLatestValueOnSubscribe);
    }
    public static ReadOnlyReactiveCollection<T> ToReadOnlyReactiveCollection<T>(this IReadonlyObservableList<T> collection, IScheduler? scheduler = null, bool disposeElement = true)
    {
        return collection.ToReadOnlyReactiveCollection(collection.ToCollectionChanged<T>(), scheduler, disposeElement);
    }
    public static ReadOnlyReactivePropertySlim<IReadOnlyList<T>> ToReadOnlyReactivePropertySlim<T>(this IReadonlyObservableList<T> collection)
    {
        return collection.CollectionChangedAsObservable()
            .Select(x => collection.ToReadOnlyList())
            .ToReadOnlyReactivePropertySlim(collection.ToReadOnlyList(), ReactivePropertyMode.RaiseLatestValueOnSubscribe);
    }
}
