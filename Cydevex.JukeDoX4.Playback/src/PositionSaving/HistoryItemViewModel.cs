/*
 * Wraps one saved playback procedure for a history list. Description is fixed from the last play
 * position when the item is built. Play is enabled by the procedure's CanExecute stream and runs
 * its Execute. Both subscriptions are released with the view model through _d.
 */
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Playback.PositionSaving;

[Logging("StaticLogger", "_logger")]
[Disposable("_d")]
public sealed partial class HistoryItemViewModel : IDisposable
{
    internal HistoryItemViewModel(TempProcedure tempProcedure)
    {
        this.TempProcedure = tempProcedure;
        this.Description = tempProcedure.LastPlayPosition.ToDescription();

        this.Play = this.TempProcedure.ModelProcedure
            .CanExecute
            .ToReactiveCommand()
            .WithSubscribe(this.TempProcedure.ModelProcedure.Execute, x => x.AddTo(this._d))
            .AddTo(this._d);
    }

    private TempProcedure TempProcedure { get; }
    
    public string Description { get; }

    public ReactiveCommand Play { get; }
}
