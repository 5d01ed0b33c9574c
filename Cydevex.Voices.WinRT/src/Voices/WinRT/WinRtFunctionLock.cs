#region using

using Reactive.Bindings;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Reactive;

#endregion

namespace Cydevex.Voices.WinRT;

/// <inheritdoc />
public sealed class WinRtFunctionLock : IWinRtFunctionLock
{
    /// <inheritdoc />
    public IReadOnlyReactiveProperty<bool> Available { get; } = AlwaysTrueReactiveProperty.Instance;

    /// <inheritdoc />
    public ReadOnlyReactivePropertySlim<bool> Enabled { get; } = AlwaysTrueReactiveProperty.Instance.ToReadOnlyReactivePropertySlim();
}
