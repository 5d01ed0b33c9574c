/*
 * Builds on Collection<T>, whose edits raise no notifications, so callers can make any number of
 * changes and then call Refresh to tell listeners that Count, the indexer and the whole content
 * may have changed.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace Cydevex.Extensions.Collections.ObjectModel;

/// <summary>
/// A list whose changes raise no events until Refresh, which reports them all as one Reset.
/// </summary>
public class ManualOnlyObservableList<T> : System.Collections.ObjectModel.Collection<T>, IReadonlyObservableList<T>
{
    public ManualOnlyObservableList() { }

    /// <summary>
    /// ToList copies the input, so the collection wraps its own list rather than the caller's
    /// sequence.
    /// </summary>
    public ManualOnlyObservableList(IEnumerable<T> copy)
        : base(copy.ToList())
    {
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    /// <summary>
    /// Each item goes through Add, which raises no event.
    /// </summary>
    public void AddRange(params T[] items)
    {
        foreach (var item in items)
        {
            Add(item);
        }
    }

    public void Refresh()
    {
        PropertyChanged?.Invoke(this, ObservableListEventArgsCache.CountPropertyChanged);
        PropertyChanged?.Invoke(this, ObservableListEventArgsCache.IndexerPropertyChanged);
        CollectionChanged?.Invoke(this, ObservableListEventArgsCache.ResetCollectionChanged);
    }
}
