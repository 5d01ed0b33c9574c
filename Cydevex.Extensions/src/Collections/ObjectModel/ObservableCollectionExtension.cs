/*
 * Adapts the list types here to ReactiveProperty: it builds a read-only reactive collection driven
 * by the list's change events, or a slim property holding a fresh read-only snapshot after every
 * change, and it gives element-property observation explicit type arguments.
 */
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Helpers;
using Cydevex.Extensions.Linq;

namespace Cydevex.Extensions.Collections.ObjectModel;

public static class ObservableCollectionExtension
{
    public static ReadOnlyReactiveCollection<T> ToReadOnlyReactiveCollection<T>(this IObservableList<T> collection, IScheduler? scheduler = null, bool disposeElement = true)
    {
        // ToCollectionChanged turns the list's CollectionChanged events into the typed change
        // stream that this ReactiveProperty overload replays onto its own copy.
        return collection.ToReadOnlyReactiveCollection(collection.ToCollectionChanged<T>(), scheduler, disposeElement);
    }
    public static ReadOnlyReactivePropertySlim<IReadOnlyList<T>> ToReadOnlyReactivePropertySlim<T>(this IObservableList<T> collection)
    {
        // Each change takes a new ToReadOnlyList snapshot. The initial value is the snapshot at
        // call time. The mode leaves out DistinctUntilChanged, so every event pushes a value, and
        // new subscribers get the latest value at once.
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
    /// <summary>
    /// ReactiveProperty's collection form cannot infer the element type of an IObservableList.
    /// </summary>
    public static IObservable<PropertyPack<T, TProperty>> ObserveElementObservableProperty<T, TProperty>(this IObservableList<T> collection, Expression<Func<T, IObservable<TProperty>>> propertySelector)
        where T : class
    {
        // The explicit type arguments route the call to ReactiveProperty's helper, which emits a
        // PropertyPack pairing each element with the values from its selected observable.
        return CollectionUtilities.ObserveElementObservableProperty<IObservableList<T>, T, TProperty>(collection, propertySelector);
    }
}
