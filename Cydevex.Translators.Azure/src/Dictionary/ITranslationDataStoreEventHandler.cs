using Cydevex.Extensions.DataStore;

namespace Cydevex.Translators.Azure.Dictionary;

/// <summary>
/// 翻訳辞書データベースの変更を検出
/// </summary>
public interface ITranslationDataStoreEventHandler
{
    /// <summary>
    /// 変更された
    /// </summary>
    void OnChanged(IDataStore context);
}
