using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.DataStore;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Dictionary;
using System.Reactive.Disposables;
using System.Runtime.Serialization;

namespace Cydevex.Voices.FS.Dictionary;

[Disposable("_d")]
public sealed class FineSpeechDataStoreProvider : IVoiceDataStoreEventHandler, IObservable<IReadOnlyList<VoiceDictionaryEntry>>, IDisposable
{
    [IgnoreDataMember] private bool disposedValue;
    [IgnoreDataMember] private readonly CompositeDisposable _d = [];

    public FineSpeechDataStoreProvider()
    {
        // The cache starts empty, so GetEntries returns an empty list until OnChanged has run once.
        EntryCache = new ReactivePropertySlim<IReadOnlyList<VoiceDictionaryEntry>>([]).AddTo(_d);
    }

    private ReactivePropertySlim<IReadOnlyList<VoiceDictionaryEntry>> EntryCache { get; }

    public void OnChanged(IDataStore context)
    {
        // Assigning a new list pushes it to every subscriber of Subscribe.
        EntryCache.Value = [.. context.Set<VoiceDictionaryEntry>().GetLatest()];
    }

    public IReadOnlyList<VoiceDictionaryEntry> GetEntries() => EntryCache.Value;

    /// <summary>
    /// ReactivePropertySlim also sends its current list to each new subscriber straight away.
    /// </summary>
    public IDisposable Subscribe(IObserver<IReadOnlyList<VoiceDictionaryEntry>> observer) => EntryCache.Subscribe(observer);

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (disposedValue) return;

        if (disposing) _d.Dispose();

        disposedValue = true;
    }

    ~FineSpeechDataStoreProvider()
    {
        Dispose(false);
    }
}
