namespace Cydevex.Extensions.Processing;

/// <summary>
/// 再リクエストを受け取るゲートキーパーインターフェース
/// </summary>
public interface ILockProcess : IEquatable<ILockProcess>, IDisposable
{
    /// <summary>
    /// Exposed so the locked work can read its CancellationToken.
    /// </summary>
    CancellationTokenSource CancellationTokenSource { get; }
    
    /// <summary>
    /// 再処理要求 
    /// </summary>
    void Cancel();
}
