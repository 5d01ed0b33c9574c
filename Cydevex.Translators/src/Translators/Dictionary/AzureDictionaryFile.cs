/*
 * Reads dictionary entries from a file, choosing the CSV reader for a ".csv" extension and the XML
 * reader for any other extension, including none. Because ReadAuto is an iterator, the reader is
 * chosen and the mode is logged only when enumeration starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Translators.Dictionary;

/// <summary>
/// ファイル
/// </summary>
[Logging("_logger")]
public static partial class AzureDictionaryFile
{
    /// <summary>
    /// すべてのエントリを読み取る（自動検出）
    /// </summary>
    public static IEnumerable<AzureTranslationEntry> ReadAuto(string file)
    {
        var reader = GetReader(file);

        foreach (var item in reader(file))
        {
            yield return item;
        }
    }

    private static Func<string, IEnumerable<AzureTranslationEntry>> GetReader(string file)
    {
        // GetExtension includes the leading dot, for example ".csv".
        var ext = Path.GetExtension(file);
        // The extension check ignores case, so a file ending in ".CSV" is read as CSV.
        if (ext.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
        {
            _logger.OnInformation()?.ZLogInformation($"CSVモード");

            return AzureDictionaryCsvFile.ReadCsv;
        }
        else
        {
            _logger.OnInformation()?.ZLogInformation($"XMLモード");

            return AzureDictionaryXmlFile.ReadXml;
        }
    }
}
