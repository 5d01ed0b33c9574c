using Reactive.Bindings;

namespace Cydevex.Extensions.Processing;

/// <summary>
/// ゲートキーパーのインターフェイス
/// </summary>
public interface ILockProcessService : IDisposable
{
    /// <summary>
    /// 実行中
    /// </summary>
    IReadOnlyReactiveProperty<bool> IsRunning { get; }

    /// <summary>
    /// 処理ロック開始 
    /// </summary>
    ILockProcess Start();
}
