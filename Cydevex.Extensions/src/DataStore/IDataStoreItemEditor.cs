using System.ComponentModel;

namespace Cydevex.Extensions.DataStore;

/// <summary>
/// 対象データストアアイテムの編集を行うエディター
/// </summary>
/// <typeparam name="TEntity">対象データストアアイテム</typeparam>
public interface IDataStoreItemEditor<TEntity> : INotifyPropertyChanged
    where TEntity : class, IDataStoreItem
{
    /// <summary>
    /// Whether the current edited values are valid, checked separately from building the entity
    /// with GetResult.
    /// </summary>
    bool IsValidate();

    /// <summary>
    /// 結果を返す
    /// </summary>
    TEntity GetResult();

    /// <summary>
    /// キーを取得する
    /// </summary>
    object[] GetKey();
    
    /// <summary>
    /// 更新を行う
    /// </summary>
    void UpdateAll(TEntity entity);
}
