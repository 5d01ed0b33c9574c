using Reactive.Bindings;

namespace Cydevex.Extensions.Modularity;

/// <summary>
/// 可用性を示すインターフェイス
/// </summary>
public interface IAvailability
{
    /// <summary>
    /// サーバとの接続状態
    /// </summary>
    IReadOnlyReactiveProperty<bool> Available { get; }
}
