/*
 * Picks the CSV or XML dictionary reader from the file's extension and streams that reader's
 * validated entries.
 */
using System.Runtime.Serialization;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Translators.Azure.Dictionary;

[Logging("StaticLogger", "_logger")]
public static partial class AzureDictionaryFile
{
    [IgnoreDataMember]
    private static readonly Microsoft.Extensions.Logging.ILogger StaticLogger = LogManager.CreateLogger(nameof(AzureDictionaryFile));

    /// <summary>
    /// Because this is an iterator, the reader is chosen and the mode is logged only when
    /// enumeration begins, not when ReadAuto is called.
    /// </summary>
    public static IEnumerable<AzureTranslationEntry> ReadAuto(string file)
    {
        var reader = GetReader(file);
        foreach (var entry in reader(file))
        {
            yield return entry;
        }
    }

    private static Func<string, IEnumerable<AzureTranslationEntry>> GetReader(string file)
    {
        // The check ignores case, so ".CSV" is read as CSV; files with no extension go to the XML reader.
        if (Path.GetExtension(file).EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
        {
            StaticLogger.OnInformation()?.ZLogInformation($"CSVモード");
            return AzureDictionaryCsvFile.ReadCsv;
        }

        StaticLogger.OnInformation()?.ZLogInformation($"XMLモード");
        return AzureDictionaryXmlFile.ReadXml;
    }
}
