/*
 * Moves Azure translation entries between the data store and files picked through a file dialog.
 * Import reads a chosen file and upserts each of its entries into the store. Export writes the
 * store's latest entries as XML, and WriteTemplate writes them as CSV together with the languages
 * returned by the template dialog. Each synchronous method starts its async counterpart through
 * FireAndForget. The helpers do their file work synchronously and then return an already-completed
 * ValueTask.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;
using System.Linq;
using Cydevex.Extensions.Collections;

namespace Cydevex.Translators.Azure.Dictionary;

public sealed class AzureTranslationDictionaryIo
{
    private readonly IAzureTranslationFileDialog _dialog;
    private readonly ITranslationLanguage _languages;

    public AzureTranslationDictionaryIo(IDataStore dataStore, ITranslationLanguage languages,
        IAzureTranslationFileDialog dialog)
    {
        DataStore = dataStore;
        _languages = languages;
        _dialog = dialog;
    }

    public IDataStore DataStore { get; }

    public void Import()
    {
        ImportAsync().FireAndForget();
    }

    public async Task ImportAsync()
    {
        var items = await GetImportItems();
        // A cancelled dialog, a missing file or a file with no entries leaves the store untouched.
        if (items is null || items.IsEmpty())
        {
            return;
        }

        foreach (var entry in items)
        {
            DataStore.Upsert(entry);
        }
    }

    public void Export()
    {
        ExportAsync().FireAndForget();
    }

    public async Task ExportAsync()
    {
        var items = DataStore.Set<AzureTranslationEntry>().GetLatest().ToArray();
        await SaveFile(items);
    }

    public void WriteTemplate()
    {
        WriteTemplateAsync().FireAndForget();
    }

    public async Task WriteTemplateAsync()
    {
        var items = DataStore.Set<AzureTranslationEntry>().GetLatest().ToArray();
        await SaveTemplateFile(items);
    }

    private ValueTask<IReadOnlyList<AzureTranslationEntry>?> GetImportItems()
    {
        // ReadAuto runs only when the dialog returned a path that exists; otherwise null tells the
        // caller there is nothing to import.
        if (_dialog.OpenImportFile() is { } filePath && filePath.Exists())
        {
            return ValueTask.FromResult<IReadOnlyList<AzureTranslationEntry>?>(AzureDictionaryFile
                .ReadAuto(filePath.GetReadPathOrThrow())
                .ToArray());
        }

        return ValueTask.FromResult<IReadOnlyList<AzureTranslationEntry>?>(null);
    }

    private ValueTask SaveFile(IReadOnlyList<AzureTranslationEntry> entries)
    {
        if (_dialog.SaveExportFile() is { } filePath)
        {
            // A cancelled dialog or an invalid path writes nothing and still completes normally.
            if (filePath.IsValid)
            {
                AzureDictionaryXmlFile.WriteXml(entries, filePath.GetWritePathOrThrow());
                return ValueTask.CompletedTask;
            }
        }

        return ValueTask.CompletedTask;
    }

    private ValueTask SaveTemplateFile(IReadOnlyList<AzureTranslationEntry> entries)
    {
        if (_dialog.SaveTemplateFile() is { } tableResult)
        {
            // As with export, a cancelled dialog or an invalid path skips writing without raising
            // an error.
            if (tableResult.FilePath.IsValid)
            {
                // The languages chosen in the template dialog are passed along with the entries.
                AzureDictionaryCsvFile.WriteCsv(entries, tableResult.FilePath.GetWritePathOrThrow(),
                    tableResult.Languages);
                return ValueTask.CompletedTask;
            }
        }

        return ValueTask.CompletedTask;
    }
}
