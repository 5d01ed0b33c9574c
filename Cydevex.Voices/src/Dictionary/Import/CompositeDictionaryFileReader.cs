/*
 * Tries each reader on the same file in list order and returns the first result that holds any
 * entries. A reader that throws or returns nothing is logged at debug level and the next one is
 * tried. If no reader succeeds, an empty list is returned. Because order decides the winner, a
 * reader that accepts loosely and sits earlier in the list can take a file meant for a later one.
 */
using System.Runtime.Serialization;

using Microsoft.Extensions.Logging;

using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Voices.Dictionary.Import;

[Logging("StaticLogger", "_logger")]
public sealed class CompositeDictionaryFileReader
{
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger("CompositeDictionaryFileReader");

    private readonly IReadOnlyList<IDictionaryFileReader> _readers;
    [IgnoreDataMember]
    private readonly ILogger<CompositeDictionaryFileReader> _logger = LogManager.CreateLogger<CompositeDictionaryFileReader>();

    public CompositeDictionaryFileReader(IReadOnlyList<IDictionaryFileReader> readers)
    {
        _readers = readers;
    }

    public async ValueTask<IReadOnlyList<IImportableDictionaryEntry>> ReadFile(string file, CancellationToken token)
    {
        foreach (var reader in _readers)
        {
            try
            {
                var result = await reader.ReadAsync(file, token);

                _logger.OnDebug()?.ZLogDebugWithPayload((file, reader.GetType().Name, result), "辞書ファイル読み込み {0}, {1}", file, result.Count > 0);
                if (result.Count > 0)
                    return result;
            }
            catch (Exception ex)
            {
                _logger.OnDebug()?.ZLogDebug(ex, ex.Message);
                continue;
            }
        }

        _logger.OnDebug()?.ZLogDebugWithPayload(file, "辞書ファイル{0}を読み込むことができませんでした。", file);
        return [];
    }
}
