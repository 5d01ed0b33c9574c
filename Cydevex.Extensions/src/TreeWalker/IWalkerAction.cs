namespace Cydevex.Extensions.TreeWalker;

/// <summary>
/// ツリーウォークのアクションを定義するインターフェイス
/// </summary>
/// <typeparam name="TElement">ツリー要素</typeparam>
/// <typeparam name="TState">状態</typeparam>
public interface IWalkerAction<TElement, in TState>
{
    /// <summary>
    /// ツリーに入る直前に実行する
    /// </summary>
    /// <param name="target">対象ツリー要素</param>
    /// <param name="state">状態</param>
    /// <returns>下位ノードの列挙値</returns>
    IEnumerable<TElement> OnEnter(TElement target, TState state);
    
    /// <summary>
    /// ツリーを出た直後に実行する
    /// </summary>
    /// <param name="target">対象ツリー要素</param>
    /// <param name="state">状態</param>
    void OnLeave(TElement target, TState state);
}
