namespace Cydevex.Extensions.DataStore;

/// <summary>
/// DataStoreを開くためのインターフェイス
/// </summary>
public interface IDataStoreProvider
{
    /// <summary>
    /// Open below takes saveOnClose, which defaults to true.
    /// </summary>
    bool Opening { get; }
    
    /// <summary>
    /// データストアを開く
    /// </summary>
    /// <returns>データストア</returns>
    IDataStoreContext Open(bool saveOnClose = true);
}
