/*
 * Keeps a sorted snapshot of SAPI dictionary entries and filters it for a voice. OnChanged
 * rebuilds the snapshot from the store's latest entries, and GetEntries reads only that snapshot.
 * Until OnChanged first runs, GetEntries yields nothing. The reactive property is disposed with
 * the instance through _d.
 */
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using Cydevex.Extensions.DataStore;
using Cydevex.SourceGenerators.Disposable;
using Reactive.Bindings.Extensions;

namespace Cydevex.Voices.Dictionary.Sapi;

[Disposable("_d")]
public sealed partial class SapiDataStoreProvider
    : IVoiceDataStoreEventHandler
{
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public SapiDataStoreProvider()
    {
        Cache = new Reactive.Bindings.ReactivePropertySlim<IReadOnlyList<SapiEntry>>(Array.Empty<SapiEntry>(), Reactive.Bindings.ReactivePropertyMode.Default)
            .AddTo(_d);
    }

    private Reactive.Bindings.ReactivePropertySlim<IReadOnlyList<SapiEntry>> Cache { get; }
    
    public void OnChanged(IDataStore context)
    {
        // Longer words come first, so "ABC" sorts before "AB". Ties go by narrator descending,
        // which puts entries with a narrator ahead of null ones, then by language descending, then
        // by word ascending.
        Cache.Value = [..context.Set<SapiEntry>().GetLatest()
            .OrderByDescending(x => x.Word.Length)
            .ThenByDescending(x=>x.Narrator)
            .ThenByDescending(x => x.Language)
            .ThenBy(x => x.Word)
            ];
    }

    public IEnumerable<SapiEntry> GetEntries(IVoice currentVoice)
        => Cache.Value.Where(e => e.IsTarget(currentVoice));
    
}
