using Cydevex.Extensions.DataStore;

namespace Cydevex.Voices.Dictionary;

/// <summary>
/// 音声辞書（ミュート辞書、SAPI辞書など）のデータストアを提供
/// </summary>
public interface IVoiceDictionaryDataStoreProvider : IDataStoreProvider
{
}
