/*
 * Moves translation entries between the data store and files. Import reads a CSV or XML file and
 * upserts every entry, export writes the latest stored entries as XML, and the template writes
 * them as CSV with the given language columns. The synchronous methods start the async versions
 * without awaiting them. Every helper finishes its file work before returning a completed
 * ValueTask, so each async method runs to completion on the calling thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Reactive;

using static Cydevex.Extensions.Logging.LogManager;

namespace Cydevex.Translators.Dictionary;

/// <summary>
/// 翻訳エントリ辞書I/O
/// </summary>
public sealed class AzureTranslationDictionaryIo
{
    /// <summary>
    /// データストア
    /// </summary>
    public IDataStore DataStore { get; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AzureTranslationDictionaryIo(IDataStore dataStore)
    {
        DataStore = dataStore;
    }

    /// <summary>
    /// 置換エントリをインポートします。
    /// </summary>
    public void Import(FilePath import)
    {
        // Any exception is captured in the returned task instead of being thrown here, so failures
        // only surface through FireAndForget's handling of that task.
        ImportAsync(import).FireAndForget();
    }

    /// <summary>
    /// 置換エントリをインポートします。
    /// </summary>
    public async Task ImportAsync(FilePath import)
    {
        var items = await GetImportItems(import);
        // A file with no valid entries leaves the store unchanged.
        if (items is null || items.IsEmpty())
        {
            return;
        }

        foreach (var item in items)
        {
            // Entries are upserted one at a time, so an entry that matches an existing one
            // replaces it instead of being added twice.
            DataStore.Upsert(item);
        }
    }

    /// <summary>
    /// 置換エントリをエクスポートします。
    /// </summary>
    public void Export(FilePath dest)
    {
        ExportAsync(dest).FireAndForget();
    }

    /// <summary>
    /// 置換エントリをエクスポートします。
    /// </summary>
    public async Task ExportAsync(FilePath dest)
    {
        var items = DataStore.Set<AzureTranslationEntry>().GetLatest().ToArray();
        await SaveFile(items, dest);
    }

    /// <summary>
    /// CSVファイルのテンプレートを出力します
    /// </summary>
    public void WriteTemplate(FilePath filePath, IReadOnlyList<LanguageTag> languages)
    {
        WriteTemplateAsync(filePath, languages).FireAndForget();
    }

    /// <summary>
    /// CSVファイルのテンプレートを出力します
    /// </summary>
    public async Task WriteTemplateAsync(FilePath filePath, IReadOnlyList<LanguageTag> languages)
    {
        // The template is filled with the current store entries, arranged into the requested
        // language columns.
        var items = DataStore.Set<AzureTranslationEntry>().GetLatest().ToArray();
        await SaveTemplateFile(items, filePath, languages);
    }

    private ValueTask<IReadOnlyList<AzureTranslationEntry>?> GetImportItems(FilePath import)
    {
        // ToArray runs the lazy reader to the end here, so the file is fully read and closed
        // before the entries are returned.
        var tokens = AzureDictionaryFile.ReadAuto(import.GetReadPathOrThrow()).ToArray();
        return new ValueTask<IReadOnlyList<AzureTranslationEntry>?>(tokens);
    }

    private ValueTask SaveFile(IReadOnlyList<AzureTranslationEntry> entries, FilePath dest)
    {
        AzureDictionaryXmlFile.WriteXml(entries, dest.GetWritePathOrThrow());
        return ValueTask.CompletedTask;
    }

    private ValueTask SaveTemplateFile(IReadOnlyList<AzureTranslationEntry> entries, FilePath filePath, IReadOnlyList<LanguageTag> languages)
    {
        AzureDictionaryCsvFile.WriteCsv(entries, filePath.GetWritePathOrThrow(), languages);
        return ValueTask.CompletedTask;
    }
}
