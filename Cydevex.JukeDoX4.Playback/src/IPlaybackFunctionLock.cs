/*
 * Publishes an observable flag telling subscribers whether playback may start.
 */
using Reactive.Bindings;
using Cydevex.Extensions.Modularity;
namespace Cydevex.JukeDoX4.Playback;
public interface IPlaybackFunctionLock : IAvailability
{
    IReadOnlyReactiveProperty<bool> CanPlay { get; }
}
