/*
 * Extension that wraps an observable stream of sequences in an
 * ObservableObservableCollectionWrapper, with current as the list exposed until the stream
 * produces one.
 */
using Cydevex.Extensions.Collections;

namespace Cydevex.Extensions.Reactive;

public static class ObservableObservableCollectionWrapperHelper
{
    public static ObservableObservableCollectionWrapper<TElement> ToObservableCollection<TElement>(
        this IObservable<IEnumerable<TElement>> observableCollection,
        IEnumerable<TElement>? current = null)
    {
        return new ObservableObservableCollectionWrapper<TElement>(observableCollection, current);
    }
}
