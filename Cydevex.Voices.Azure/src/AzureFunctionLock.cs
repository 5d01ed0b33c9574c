using Reactive.Bindings;
using Cydevex.Extensions.Reactive;

namespace Cydevex.Voices.Azure;

/// <summary>
/// 製品グレードを参照しない既定の機能ブロック。
/// </summary>
/// <remarks>
/// Azure is a paid function, so without a grade this default keeps it locked. AddAzureVoice adds it
/// only when the host has not registered its own IAzureFunctionLock first.
/// </remarks>
public sealed class AzureFunctionLock : IAzureFunctionLock
{
    /// <inheritdoc />
    public IReadOnlyReactiveProperty<bool> Available { get; } = AlwaysFalseReactiveProperty.Instance;

    /// <inheritdoc />
    public IReadOnlyReactiveProperty<bool> Enabled { get; } = AlwaysFalseReactiveProperty.Instance;
}
