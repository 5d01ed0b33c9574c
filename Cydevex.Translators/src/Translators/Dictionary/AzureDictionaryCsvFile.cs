/*
 * Reads a multilingual CSV whose header cells are language tags and whose rows hold one term in
 * several languages. Each row is expanded into one entry for every ordered pair of filled columns.
 * Writing reverses this by merging entries that share a term into one row. Reading is lazy, so the
 * file stays open while the caller enumerates, and each entry must pass ValidateImportingEntry
 * before it is yielded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CsvHelper;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Translators.Dictionary;

/// <summary>
/// Azure 辞書CSV ファイル
/// </summary>
[Logging("_logger")]
public static partial class AzureDictionaryCsvFile
{
    /// <summary>
    /// CSVファイルを読み取ります
    /// </summary>
    public static IEnumerable<AzureTranslationEntry> ReadCsv(string file)
    {
        using var reader = new StreamReader(file);
        using var csv = new CsvReader(reader, new CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture) { MissingFieldFound = null });
        // The first Read loads the header row as a record, and ReadHeader then takes its cells as
        // column names; an empty file or a missing header ends the sequence after logging.
        if (!csv.Read())
        {
            _logger.OnError()?.ZLogError($"CSVファイルが読み込めません。{file}");
            yield break;
        }

        if (!csv.ReadHeader())
        {
            _logger.OnError()?.ZLogError($"CSVヘッダーが読み込めません。{file}");
            yield break;
        }

        while (csv.Read())
        {
            // One row can produce several entries; each one is checked on its own, so a rejected
            // pair does not drop the rest of the row.
            foreach (var entry in ReadCsvEntry(csv))
            {
                if (entry.ValidateImportingEntry(out var entry2))
                {
                    yield return entry2;
                }
            }
        }
    }

    private static IEnumerable<AzureTranslationEntry> ReadCsvEntry(CsvReader csv)
    {
        _logger.OnTrace()?.ZLogTrace($"CSV: {csv.Context.Parser?.RawRecord}");

        if (csv.Context.Reader is null)
        {
            yield break;
        }

        // HeaderRecord is set here because ReadHeader succeeded. With n columns a row gives up to
        // n*(n-1) entries. For example, header "en,ja" and row "cat,猫" give ("cat","猫",en,ja) from
        // pair (0,1) and ("猫","cat",ja,en) from pair (1,0).
        for (var fromIndex = 0; fromIndex < csv.Context.Reader.HeaderRecord!.Length; fromIndex++)
        {
            for (var toIndex = 0; toIndex < csv.Context.Reader.HeaderRecord.Length; toIndex++)
            {
                if (fromIndex == toIndex)
                {
                    continue;
                }

                var readValue = csv.GetField(fromIndex);
                // The source cell must have visible text, but the target cell is only required to
                // be non-empty, so a whitespace-only target still reaches ValidateImportingEntry.
                if (readValue.IsNullOrWhiteSpace())
                {
                    continue;
                }

                var translateFrom = csv.GetField(toIndex);
                if (translateFrom.IsNullOrEmpty())
                {
                    continue;
                }

                var readLanguage = csv.Context.Reader.HeaderRecord[fromIndex];
                if (readLanguage.IsNullOrWhiteSpace())
                {
                    continue;
                }

                var translateFromLanguage = LanguageTag.Parse(readLanguage);

                var translateToLanguage = csv.Context.Reader.HeaderRecord[toIndex];
                if (translateToLanguage.IsNullOrWhiteSpace())
                {
                    continue;
                }

                var translateTo = LanguageTag.Parse(translateToLanguage);

                var entry = new AzureTranslationEntry(readValue, translateFrom, translateFromLanguage, translateTo);

                yield return entry;
            }
        }
    }

    /// <summary>
    /// CSVファイルを書き込みます
    /// </summary>
    public static void WriteCsv(IReadOnlyList<AzureTranslationEntry> entries, string file, IReadOnlyList<LanguageTag> languages)
    {
        var termRows = new TermRows();

        foreach (var entry in entries)
        {
            termRows.Add(entry);
        }

        // Overwrites any existing file and writes UTF-8 with a byte order mark.
        using var writer = new StreamWriter(file, false, new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: true));
        using var csv = new CsvWriter(writer, CultureInfo.InvariantCulture, false);

        // Only the requested languages become columns, in the given order; entry values in any
        // other language are not written.
        foreach (var languageTag in languages)
        {
            csv.WriteField(languageTag.DisplayString);
        }
        csv.NextRecord();

        foreach (var row in termRows.Table)
        {
            foreach (var language in languages)
            {
                if (row.TryGetValue(language, out var value))
                {
                    csv.WriteField(value);
                }
                else
                {
                    // A row without a value for a column gets an empty cell so every row stays
                    // aligned with the header.
                    csv.WriteField("");
                }
            }
            csv.NextRecord();
        }
    }

    sealed class TermRows
    {
        public List<Dictionary<LanguageTag, String>> Table { get; } = [];

        public void Add(AzureTranslationEntry entry)
        {
            // Looks for a row that already holds the entry's source text under its source
            // language, then for one holding its target text under its target language, and
            // otherwise starts a new row. For example, adding (cat→猫, en→ja) and then (cat→chat,
            // en→fr) gives one row {en:cat, ja:猫, fr:chat}. A matched row has its values
            // overwritten, and each add scans every row.
            if (Table.FirstOrDefault(x => x.Any(pair => pair.Key.Equals(entry.TranslateFromLanguage) && pair.Value == entry.TranslateFrom)) is { } result)
            {
                result[entry.TranslateFromLanguage] = entry.TranslateFrom;
                result[entry.TranslateToLanguage] = entry.TranslateTo;
            }
            else if (Table.FirstOrDefault(x => x.Any(pair => pair.Key.Equals(entry.TranslateToLanguage) && pair.Value == entry.TranslateTo)) is { } result2)
            {
                result2[entry.TranslateFromLanguage] = entry.TranslateFrom;
                result2[entry.TranslateToLanguage] = entry.TranslateTo;
            }
            else
            {
                var newResult = new Dictionary<LanguageTag, String>
                {
                    [entry.TranslateFromLanguage] = entry.TranslateFrom,
                    [entry.TranslateToLanguage] = entry.TranslateTo,
                };
                Table.Add(newResult);
            }
        }
    }
}
