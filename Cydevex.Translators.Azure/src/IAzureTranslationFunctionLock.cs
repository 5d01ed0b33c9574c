using Reactive.Bindings;
using Cydevex.Extensions.Modularity;

namespace Cydevex.Translators.Azure;

/// <summary>
/// Azure翻訳機能の有効・無効状態を提供します。
/// </summary>
public interface IAzureTranslationFunctionLock : IAvailability
{
    /// <summary>
    /// Azure翻訳機能の状態を、<see langword="true"/> で有効、それ以外は <see langword="false"/> 。
    /// </summary>
    IReadOnlyReactiveProperty<bool> Enabled { get; }
}
