/*
 * Writes a list of importable dictionary entries to the given file path, asynchronously and with
 * cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.Voices.Dictionary.Import;

/// <summary>
/// 辞書ファイルを書く
/// </summary>
public interface IDictionaryFileWriter
{
    ValueTask WriteAsync(IReadOnlyList<IImportableDictionaryEntry> entries, string file, CancellationToken cancellationToken);
}
