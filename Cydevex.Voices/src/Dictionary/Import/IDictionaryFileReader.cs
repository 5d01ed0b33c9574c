using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.Voices.Dictionary.Import;

/// <summary>
/// 辞書ファイルを読む
/// </summary>
public interface IDictionaryFileReader
{
    /// <summary>
    /// ファイルパスを読み込みIImportableDictionaryEntryのリストを返す
    /// </summary>
    ValueTask<IReadOnlyList<IImportableDictionaryEntry>> ReadAsync(string file, CancellationToken cancellationToken);
}
