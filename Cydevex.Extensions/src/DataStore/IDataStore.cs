namespace Cydevex.Extensions.DataStore;

/// <summary>
/// データストアのインターフェイス
/// </summary>
public interface IDataStore : IDisposable
{
    /// <summary>
    /// 初期化を行う
    /// </summary>
    void Initialize();

    /// <summary>
    /// テーブルを指定して取得する
    /// </summary>
    /// <typeparam name="T">クラス</typeparam>
    IDataStoreSet<T> Set<T>() where T : class, IDataStoreItem;

    /// <summary>
    /// データベアース内の変更をリセットする
    /// </summary>
    void Reset();
    
    /// <summary>
    /// 変更を保存する
    /// </summary>
    int SaveChanges(bool force = false);

    /// <summary>
    /// 変更の有無を判定する
    /// </summary>
    /// <returns>true => 有り false => 無し</returns>
    bool HasChanges();

    /// <summary>
    /// Signals a change with Functional.None, which carries no data. Look at HasChanges or the sets
    /// for what changed.
    /// </summary>
    IObservable<Functional.None> ObserveChange();
}
