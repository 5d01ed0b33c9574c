/*
 * Extension that wraps an observable stream of sequences in an ObservableReadOnlyListWrapper,
 * passing current through to its constructor.
 */
using Cydevex.Extensions.Collections;

namespace Cydevex.Extensions.Reactive;

public static class ObservableReadOnlyListWrapperHelper
{
    public static ObservableReadOnlyListWrapper<TElement> ToReadOnlyObservableCollection<TElement>(
        this IObservable<IEnumerable<TElement>> observableCollection, IEnumerable<TElement>? current = null)
    {
        return new ObservableReadOnlyListWrapper<TElement>(observableCollection, current);
    }
}
