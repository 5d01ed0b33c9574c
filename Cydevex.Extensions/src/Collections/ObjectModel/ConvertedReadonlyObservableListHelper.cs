/*
 * Extension method that wraps any sequence in a converted read-only observable list, passing the
 * converter and the element-disposal flag straight to the public constructor.
 */
namespace Cydevex.Extensions.Collections.ObjectModel;

public static class ConvertedReadonlyObservableListHelper
{
    public static ConvertedReadonlyObservableList<TSourceElement, TElement> ToConverted<TSourceElement, TElement>(
        this IEnumerable<TSourceElement> self, Func<TSourceElement, TElement> converter, bool disposeElement = true)
    {
        return new ConvertedReadonlyObservableList<TSourceElement, TElement>(self, converter, disposeElement);
    }
}
