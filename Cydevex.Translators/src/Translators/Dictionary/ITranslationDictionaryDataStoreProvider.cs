using Cydevex.Extensions.DataStore;

namespace Cydevex.Translators.Dictionary;

/// <summary>
/// 翻訳辞書のデータストアを提供
/// </summary>
public interface ITranslationDictionaryDataStoreProvider : IDataStoreProvider
{
}
