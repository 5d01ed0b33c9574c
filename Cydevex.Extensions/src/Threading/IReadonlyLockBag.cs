namespace Cydevex.Extensions.Threading;

/// <summary>
/// 読み取り専用ロック機能を持つ入れ物
/// </summary>
/// <typeparam name="T">値</typeparam>
// AsyncLockの一部の機能を抽出した読み取り専用機能のみを実装したインターフェイス
public interface IReadonlyLockBag<T>
{
    /// <summary>
    /// Returns a Task, so reading the value may wait for the lock.
    /// </summary>
    Task<T> GetValue();
}
