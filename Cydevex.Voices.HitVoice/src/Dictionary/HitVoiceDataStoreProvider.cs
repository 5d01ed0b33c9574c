/*
 * Keeps the latest hit-voice entries and symbol entries read from a data store in two reactive
 * properties, both refreshed together whenever the store calls OnChanged. GetEntries and
 * GetSymbolEntries return whatever snapshot those properties currently hold, and both start empty
 * until the first change. Subscribe hands observers to the entry property alone, so symbol changes
 * are not pushed to them. Disposal releases both properties through one shared container.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.DataStore;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.HitVoice.Symbol;
using System.Reactive.Disposables;
using System.Runtime.Serialization;

namespace Cydevex.Voices.HitVoice.Dictionary;

[Disposable("_d")]
public sealed class HitVoiceDataStoreProvider : IHitVoiceDictionaryProvider, IVoiceDataStoreEventHandler, IObservable<IReadOnlyList<HitVoiceEntry>>, IDisposable
{
    [IgnoreDataMember] private bool disposedValue;
    /// <summary>
    /// Both cache properties are added here in the constructor, so disposing this container
    /// disposes them together.
    /// </summary>
    [IgnoreDataMember] private readonly CompositeDisposable _d = [];

    public HitVoiceDataStoreProvider()
    {
        EntryCache = new ReactivePropertySlim<IReadOnlyList<HitVoiceEntry>>([]).AddTo(_d);
        SymbolCache = new ReactivePropertySlim<IReadOnlyList<HitVoiceSymEntry>>([]).AddTo(_d);
    }

    public ReactivePropertySlim<IReadOnlyList<HitVoiceEntry>> EntryCache { get; }

    public ReactivePropertySlim<IReadOnlyList<HitVoiceSymEntry>> SymbolCache { get; }

    public void OnChanged(IDataStore context)
    {
        // Each change builds a new collection, so a list handed out earlier is never modified
        // afterwards.
        EntryCache.Value = [.. context.Set<HitVoiceEntry>().GetLatest()];

        // Longer words come first and ties are ordered by word, e.g. "ab", "abc", "b" become
        // "abc", "ab", "b".
        SymbolCache.Value = [.. context.Set<HitVoiceSymEntry>().GetLatest().OrderByDescending(x => x.Word.Length).ThenBy(x => x.Word)];
    }

    public IReadOnlyList<HitVoiceEntry> GetEntries() => EntryCache.Value;
    public IReadOnlyList<HitVoiceSymEntry> GetSymbolEntries() => SymbolCache.Value;

    public IDisposable Subscribe(IObserver<IReadOnlyList<HitVoiceEntry>> observer) => EntryCache.Subscribe(observer);


    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (disposedValue) return;

        // When called from the finalizer, disposing is false and the container is left alone.
        if (disposing) _d.Dispose();

        disposedValue = true;
    }
    ~HitVoiceDataStoreProvider()
    {
        Dispose(false);
    }
}
