/*
 * Reports whether playback is allowed by turning the FunctionPlayback flag of each product grade
 * from the provider into a read-only reactive property. The subscription is added to _d, so it
 * ends when the lock is disposed.
 */
using System.Reactive;
using System.Reactive.Linq;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Playback
{
    [Disposable("_d")]
    public sealed partial class PlaybackFunctionLock : IPlaybackFunctionLock
    {
        public PlaybackFunctionLock(IProductGradeProvider<Grade> authentication)
        {
            // DistinctUntilChanged stops repeated equal flags from being raised again, and
            // RaiseLatestValueOnSubscribe gives each new subscriber the current value at once.
            this.CanPlay = authentication.ProductGrade
                .Select(x => x.FunctionPlayback)
                .ToReadOnlyReactivePropertySlim(mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                .AddTo(this._d);
        }
        public IReadOnlyReactiveProperty<bool> CanPlay { get; }
        /// <summary>
        /// Returns the same property instance as CanPlay, so both always report the same value.
        /// </summary>
        public IReadOnlyReactiveProperty<bool> Available => this.CanPlay;
    }
}
