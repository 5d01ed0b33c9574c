/*
 * An IPlay that plays nothing. Every command method returns at once with no effect, and CanGoTo is
 * false. Each state property is a ReactivePropertySlim that is never written after construction,
 * so it keeps its default value. Each property is added to _d, the field named in the Disposable
 * attribute.
 */
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ZLogger;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.JukeDoX;
using Cydevex.Voices.Playback;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Playback.LowLevel;

[Disposable("_d")]
public sealed partial class EmptyPlay : IPlay
{
    /// <summary>
    /// Each property is created with no initial value. Current, CurrentText and TotalText therefore
    /// start as null, and the numeric and bool properties start as zero or false. They are exposed
    /// only as read-only, so these values never change.
    /// </summary>
    public EmptyPlay()
    {
        Current = new ReactivePropertySlim<IReadingUnit>().AddTo(_d);
        ReadingCount = new ReactivePropertySlim<int>().AddTo(_d);
        ReadingPosition = new ReactivePropertySlim<int>().AddTo(_d);
        ReadingPositionUpdating = new ReactivePropertySlim<bool>().AddTo(_d);
        AudioLength = new ReactivePropertySlim<long>().AddTo(_d);
        AudioPosition = new ReactivePropertySlim<long>().AddTo(_d);
        AudioPositionUpdating = new ReactivePropertySlim<bool>().AddTo(_d);
        CurrentText = new ReactivePropertySlim<string>().AddTo(_d);
        TotalText = new ReactivePropertySlim<string>().AddTo(_d);
    }

    public IReadOnlyReactiveProperty<bool> ReadingPositionUpdating { get; }
    public IReadOnlyReactiveProperty<bool> AudioPositionUpdating { get; }
    public IReadOnlyReactiveProperty<IReadingUnit> Current { get; }
    public IReadOnlyReactiveProperty<int> ReadingCount { get; }
    public IReadOnlyReactiveProperty<int> ReadingPosition { get; }
    public IReadOnlyReactiveProperty<long> AudioLength { get; }
    public IReadOnlyReactiveProperty<long> AudioPosition { get; }
    public IReadOnlyReactiveProperty<string> CurrentText { get; }
    public IReadOnlyReactiveProperty<string> TotalText { get; }
    
    /// <summary>
    /// False tells callers that jumping is unsupported, and both GoTo overloads below are no-ops
    /// anyway.
    /// </summary>
    public bool CanGoTo => false;
    public void Play() {}
    public void Pause() {}
    public void Stop() {}
    public void Next() {}
    public void Previous() {}
    public void GoTo(IReadingUnit target) {}
    public void GoTo(int index) {}
    public void Left() {}
    public void Down() {}
    public void Up() {}
    public void Right() {}
    public void NextChapter() {}
    public void PreviousChapter() {}
    public void NextDocument() {}
    public void PreviousDocument() {}
    public void SeekAudio(long position) {}
}
