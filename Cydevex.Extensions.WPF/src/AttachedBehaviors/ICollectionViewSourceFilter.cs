namespace Cydevex.Extensions.WPF.AttachedBehaviors;

/// <summary>
/// CollectionViewSource のフィルタ
/// </summary>
public interface ICollectionViewSourceFilter
{
    /// <summary>
    /// True keeps the item in the view.
    /// </summary>
    bool Filter(object item);

    /// <summary>
    /// Raised when the criteria change, so the view is filtered again.
    /// </summary>
    event EventHandler? Updated;
}
