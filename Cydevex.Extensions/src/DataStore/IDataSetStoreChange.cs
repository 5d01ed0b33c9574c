namespace Cydevex.Extensions.DataStore;

/// <summary>
/// 取り消し可能な変更内容
/// </summary>
public interface IDataSetStoreChange
{
}
