using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.JukeDoX4.Recording.Options.Splitting;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Recording.Dialog;

[Disposable("_d")]
public sealed partial class RecordingSplitterViewModel
{
#if DISPOSABLE_FIELD
    [IgnoreDataMember] private bool disposedValue;
    [IgnoreDataMember] private readonly CompositeDisposable _d = [];
#endif

    public RecordingSplitterViewModel(IRecordingSplitter recordingSplitter, RecordingSplitterOption splitterOption)
    {
        RecordingSplitter = recordingSplitter;
        SplitterOption = splitterOption;

        CanEnable = recordingSplitter.ObserveProperty(x => x.Selected).Select(x => !x)
            .ToReadOnlyReactivePropertySlim(!recordingSplitter.Selected).AddTo(_d);
        CanDisable = recordingSplitter.ObserveProperty(x => x.Selected).Select(x => x)
            .ToReadOnlyReactivePropertySlim(recordingSplitter.Selected).AddTo(_d);
        CanRemove = new ReactivePropertySlim<bool>(splitterOption.CanRemoveSlitter(RecordingSplitter)).AddTo(_d);

        Enable = CanEnable.ToReactiveCommand().WithSubscribe(() => RecordingSplitter.Selected = true).AddTo(_d);
        Disable = CanDisable.ToReactiveCommand().WithSubscribe(() => RecordingSplitter.Selected = false).AddTo(_d);
        Remove = CanRemove.ToReactiveCommand().WithSubscribe(() =>
        {
            splitterOption.RemoveSplitter(recordingSplitter);
        }).AddTo(_d);
    }


    public IRecordingSplitter RecordingSplitter { get; }
    public RecordingSplitterOption SplitterOption { get; }


    public IReadOnlyReactiveProperty<bool> CanEnable { get; }
    public IReadOnlyReactiveProperty<bool> CanDisable { get; }
    public IReadOnlyReactiveProperty<bool> CanRemove { get; }

    public ReactiveCommand Enable { get; }
    public ReactiveCommand Disable { get; }
    public ReactiveCommand Remove { get; }


    public override string ToString()
    {
        return RecordingSplitter.ToString();
    }
}
