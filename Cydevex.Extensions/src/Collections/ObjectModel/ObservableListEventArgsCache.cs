/*
 * Holds single event-args instances that every observable list reuses, since none carries
 * per-change data; "Item[]" is the property name that signals a change in indexer values.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace Cydevex.Extensions.Collections.ObjectModel;

/// <summary>
/// Shared event args of the observable lists.
/// </summary>
public static class ObservableListEventArgsCache
{
    public static readonly PropertyChangedEventArgs CountPropertyChanged = new("Count");

    public static readonly PropertyChangedEventArgs IndexerPropertyChanged = new("Item[]");

    public static readonly NotifyCollectionChangedEventArgs ResetCollectionChanged = new(NotifyCollectionChangedAction.Reset);
}
