namespace Cydevex.Extensions.DataStore;

/// <summary>
/// データストア内でキーを指定して値を取得できるようにするインターフェイス
/// </summary>
public interface IDataStoreItem
{
    /// <summary>
    /// キーを取得する
    /// </summary>
    object[] GetKey();
}
