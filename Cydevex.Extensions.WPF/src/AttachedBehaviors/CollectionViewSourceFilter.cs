/*
 * Adapts an untyped item filter to a typed one: items of TItem go to the abstract Filter, others
 * to DefaultFilter, which accepts them; RaiseUpdated signals listeners to re-filter.
 */
namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public abstract class CollectionViewSourceFilter<TItem> : ICollectionViewSourceFilter
{
    public event EventHandler? Updated;

    public bool Filter(object item)
    {
        if (item is TItem tItem)
        {
            return Filter(tItem);
        }

        return DefaultFilter(item);
    }

    protected virtual bool DefaultFilter(object item) => true;

    protected abstract bool Filter(TItem item);

    public void RaiseUpdated()
    {
        Updated?.Invoke(this, EventArgs.Empty);
    }
}
