/*
 * Extends IAvailability with a read-only reactive boolean flag named Enabled.
 */
using Reactive.Bindings;
using Cydevex.Extensions.Modularity;

namespace Cydevex.Voices.WinRT;

public interface IWinRtFunctionLock : IAvailability
{
    ReadOnlyReactivePropertySlim<bool> Enabled { get; }
}
