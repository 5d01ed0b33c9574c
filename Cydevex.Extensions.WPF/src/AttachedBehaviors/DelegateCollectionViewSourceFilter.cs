/*
 * Filters items with a settable predicate; while Func is null every item of TItem is accepted.
 */
namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public sealed class DelegateCollectionViewSourceFilter<TItem> : CollectionViewSourceFilter<TItem>
{
    public Predicate<TItem>? Func { get; set; }

    protected override bool Filter(TItem item)
    {
        if (Func is null)
        {
            return true;
        }

        return Func(item);
    }
}
