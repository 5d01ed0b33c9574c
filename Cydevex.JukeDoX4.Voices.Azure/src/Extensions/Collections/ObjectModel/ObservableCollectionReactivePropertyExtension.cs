/*
 * Exposes an ObservableCollection as a read-only reactive property that holds a read-only snapshot
 * of its items, taken again after every collection change.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Linq;

namespace Cydevex.Extensions.Collections.ObjectModel;

/// <summary>
/// The ObservableCollection form of ObservableCollectionExtension.ToReadOnlyReactivePropertySlim,
/// for the profile list of AzureVoiceCloudProfiles.
/// </summary>
internal static class ObservableCollectionReactivePropertyExtension
{
    public static ReadOnlyReactivePropertySlim<IReadOnlyList<T>> ToReadOnlyReactivePropertySlim<T>(this ObservableCollection<T> collection)
    {
        // The first value is a snapshot taken now. RaiseLatestValueOnSubscribe gives each new
        // subscriber the current snapshot at once, so it does not have to wait for a change.
        return collection.CollectionChangedAsObservable()
            .Select(x => collection.ToReadOnlyList())
            .ToReadOnlyReactivePropertySlim(collection.ToReadOnlyList(), ReactivePropertyMode.RaiseLatestValueOnSubscribe);
    }
}
