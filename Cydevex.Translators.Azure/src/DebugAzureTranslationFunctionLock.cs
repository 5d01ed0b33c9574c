using Reactive.Bindings;

using Cydevex.Extensions.Reactive;

namespace Cydevex.Translators.Azure;

/// <summary>
/// AzureTranslationFunctionLock内部実装（デバッグ用）
/// </summary>
/// <remarks>
/// * <c>Available</c>と<c>Enabled</c>は<c>false</c> • 常に使用不可
/// </remarks>
public sealed class DebugAzureTranslationFunctionLock : IAzureTranslationFunctionLock
{
    #region IAzureTranslationFunctionLock 実装
    /// <inheritdoc/>
    public IReadOnlyReactiveProperty<bool> Available { get; } = AlwaysFalseReactiveProperty.Instance;

    /// <inheritdoc/>
    public IReadOnlyReactiveProperty<bool> Enabled { get; } = AlwaysFalseReactiveProperty.Instance;
    #endregion
}
