using Cydevex.Extensions.DataStore;

namespace Cydevex.Voices.Dictionary;

/// <summary>
/// データベースの変更を検出
/// </summary>
public interface IVoiceDataStoreEventHandler
{
    /// <summary>
    /// 変更された
    /// </summary>
    void OnChanged(IDataStore translationDbContextDataStore);
}
