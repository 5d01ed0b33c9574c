/*
 * Extends availability with a reactive flag saying whether recording is allowed.
 */
using Reactive.Bindings;
using Cydevex.Extensions.Modularity;

namespace Cydevex.JukeDoX4.Recording;

public interface IRecordingFunctionLock : IAvailability
{
    /// <summary>
    /// 録音が許可されているか。
    /// </summary>
    IReadOnlyReactiveProperty<bool> CanRecord { get; }
}
