namespace Cydevex.Extensions.TreeWalker;

/// <summary>
/// ツリーウォークの状態を保持するインターフェイス
/// </summary>
/// <typeparam name="TElement"></typeparam>
public interface IWalkerState<TElement>
{
    /// <summary>
    /// パスの状態を格納するスタック
    /// </summary>
    Stack<TElement> Stack { get; }
    
    /// <summary>
    /// パスを抜けた後の待機列
    /// </summary>
    Stack<WalkerLeaveMemo<TElement>> LeaveStack { get; }
}
