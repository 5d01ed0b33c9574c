using Cydevex.Extensions.Collections.ObjectModel;
using Reactive.Bindings;

namespace Cydevex.Extensions.DataStore;

/// <summary>
/// Non-generic base, so sets of different entry types can be loaded without knowing T.
/// </summary>
public interface IDataStoreSet
{
    void Load();
}

/// <summary>
/// データベースのテーブルの操作を行うためのインターフェイス
/// </summary>
/// <typeparam name="T">データベーステーブル</typeparam>
public interface IDataStoreSet<T> : IDataStoreSet
    where T : class
{
    /// <summary>
    /// ローカルの現在の状態のエントリーを取得する
    /// </summary>
    IReadonlyObservableList<T> Local { get; }
    
    /// <summary>
    /// 直近の変更内容
    /// </summary>
    IReadOnlyReactiveProperty<IDataSetStoreChange?> LastChange { get; }
    
    /// <summary>
    /// リストとして変更が発生した回数
    /// </summary>
    IReadOnlyReactiveProperty<int> Changes { get; }

    /// <summary>
    /// 最新の変更内容を格納したエントリーを返す
    /// </summary>
    IEnumerable<T> GetLatest();

    /// <summary>
    /// 同一エントリーを取得する
    /// </summary>
    T Find(T entry);

    /// <summary>
    /// 新規エントリーを追加する
    /// </summary>
    /// <param name="entry">エントリー</param>
    void Add(T entry);
    
    /// <summary>
    /// 既存エントリーを削除する
    /// </summary>
    /// <param name="entry">エントリー</param>
    void Remove(T entry);
    
    /// <summary>
    /// 既存エントリーの変更を格納する
    /// </summary>
    /// <param name="entry">エントリー</param>
    void Change(T entry);
    
    /// <summary>
    /// Upsert adds the entry when no matching entry exists and otherwise changes it. UpsertMode
    /// names these two outcomes, Insert and Update.
    /// </summary>
    void Upsert(T entry);
    void Replace(T entry);

    /// <summary>
    /// 直近の変更を取り消しする
    /// </summary>
    void Undo();
    
    /// <summary>
    /// すべての変更を取り消しする
    /// </summary>
    void Reset();
}
