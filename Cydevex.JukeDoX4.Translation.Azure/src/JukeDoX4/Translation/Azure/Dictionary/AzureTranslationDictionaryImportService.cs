/*
 * Turns importable dictionary entries into Azure translation entries, each paired with a support
 * flag and any matching stored entry, then writes the chosen ones to the data store. Convert runs
 * once per entry and queries the store so the import entry can pick its default action. Import
 * then walks the list and acts on each entry's ImportAction: Upsert overwrites, Safe keeps the
 * stored entry and writes a copy under a numbered key, and None writes nothing. Both methods
 * finish synchronously. The injected data store is the only shared state, and Safe queries it
 * again at import time instead of reusing the match found during Convert.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cydevex.Extensions;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Text;
using Cydevex.Translators.Dictionary;
using Cydevex.Voices.Dictionary.Import;

#pragma warning disable CS1591

namespace Cydevex.JukeDoX4.Translation.Azure.Dictionary
{
  /// <summary>
  ///   Azure翻訳辞書インポートサービス
  /// </summary>
  public sealed class AzureTranslationDictionaryImportService
    : IDictionaryImportService
  {
    private readonly IDataStore _dbContext;

    public AzureTranslationDictionaryImportService(
      IDataStore dbContext)
    {
      _dbContext
        = dbContext;
    }

    #region IDictionaryImportServiceImplements

    public ValueTask<IImportEntry>
      Convert(
        IImportableDictionaryEntry entry,
        CancellationToken cancellationToken)
    {
      var (azureEntry, supportFlag)
        = ToAzureTranslationEntry(entry);
      // The stored match is kept in the import entry, where null becomes NotExists.
      var exists
        = _dbContext.Find(azureEntry);
      return ValueTask.FromResult<IImportEntry>(
        new AzureTranslationImportEntry(
          azureEntry,
          supportFlag,
          exists));
    }

    public ValueTask
      Import(
        IReadOnlyList<IImportEntry> importEntry,
        CancellationToken cancellationToken)
    {
      // OfType skips entries of other import entry types and nulls, so only entries built by
      // Convert are written.
      foreach (var m
        in importEntry.OfType<AzureTranslationImportEntry>())
      {
        switch (m.ImportAction)
        {
          case ImportAction.Upsert:
            Upsert(m);
            break;
          case ImportAction.Safe:
            SafeUpsert(m);
            break;
          case ImportAction.None:
            break;
          // Values outside the three known actions write nothing.
          default:
            break;
        }
      }

      return ValueTask.CompletedTask;
    }

    #endregion

    #region private

    private static (AzureTranslationEntry Entry, ImportSupportFlag SupportFlag)
      ToAzureTranslationEntry(
        IImportableDictionaryEntry entry)
    {
      var intermediate
        = entry.ToIntermediate();
      var word
        = IntermediateDictionary.GetWord(intermediate);
      var reading
        = IntermediateDictionary.GetReading(intermediate);

      // The flag comes from the raw word, so a null word marks the entry Unsupported even though
      // it is stored as "".
      var convertableResult
        = Convert(word, reading);

      // Every entry is stored with All as the source language and English as the target, whatever
      // the input was.
      return (new AzureTranslationEntry(
          word ?? "",
          reading ?? "",
          KnownLanguageTags.All,
          KnownLanguageTags.English),
        convertableResult);
    }

    private void Upsert(
      AzureTranslationImportEntry m)
    {
      _dbContext.Upsert(m.Entry);
    }

    private void SafeUpsert(
      AzureTranslationImportEntry m)
    {
      var exists = _dbContext
        .Find(m.Entry);
      // Nothing stored under this entry, so a plain write is enough.
      if (exists is null)
      {
        Upsert(m);
        return;
      }

      // Stored content already matches, so there is nothing to write.
      if (exists.Equals(m.Entry))
      {
        return;
      }

      var safeKey = GetSafeKey(m.Entry);

      // Null only when every suffix from 1 to int.MaxValue - 1 is taken, and then the entry is
      // dropped.
      if (safeKey is null)
      {
        return;
      }

      // The numbered copy keeps the translation and both languages, and only the key changes.
      var newEntry
        = new AzureTranslationEntry(
          safeKey,
          m.Entry.TranslateTo,
          m.Entry.TranslateFromLanguage,
          m.Entry.TranslateToLanguage);
      _dbContext.Upsert(newEntry);
    }


    private string? GetSafeKey(AzureTranslationEntry e)
    {
      // Builds a candidate key from the source word, the separator "＿", and the counter's decimal
      // text passed through ToZenkaku.
      static string ConvertWord(string s, int m)
      {
        return s + "＿" + m.ToString().Pipe(static c => c.ToZenkaku());
      }


      // Counting up from 1 returns the lowest free suffix: if the keys for 1 and 2 exist and the
      // one for 3 does not, the key for 3 is used. Each probe uses an empty translation with
      // source language All and the entry's target language, so only the fields that Find compares
      // decide whether a key is free.
      for (var i = 1; i < int.MaxValue; i++)
      {
        var key = ConvertWord(e.TranslateFrom, i);
        if (_dbContext.Find(
              new AzureTranslationEntry(key,
                                        "",
                                        KnownLanguageTags.All,
                                        e.TranslateToLanguage)
            )
            is null)
        {
          return key;
        }
      }


      return null;
    }

    #endregion


    /// <summary>
    /// Only the word decides the flag, so a missing reading is still Converted. AsIs is
    /// never returned here.
    /// </summary>
    internal static ImportSupportFlag Convert(string? word,
                                              string? reading)
    {
      if (word is null)
      {
        return ImportSupportFlag.Unsupported;
      }

      return ImportSupportFlag.Converted;
    }
  }
}
