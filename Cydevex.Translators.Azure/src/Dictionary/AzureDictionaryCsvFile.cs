/*
 * Reads and writes multi-language dictionary CSV files in which the first row names one language
 * per column and each later row holds one term in each of those languages. Reading is lazy:
 * ReadCsv opens the file only when enumerated, and ReadCsvEntry turns each row into one entry for
 * every ordered pair of filled columns before ValidateImportingEntry filters them. Writing goes
 * the other way: Temp folds pairwise entries back into shared rows, and WriteCsv prints one column
 * per requested language.
 */
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Translators.Azure.Dictionary;

[Logging("StaticLogger", "_logger")]
public static partial class AzureDictionaryCsvFile
{
    [IgnoreDataMember]
    private static readonly Microsoft.Extensions.Logging.ILogger StaticLogger = LogManager.CreateLogger(nameof(AzureDictionaryCsvFile));

    public static IEnumerable<AzureTranslationEntry> ReadCsv(string file)
    {
        using var reader = new StreamReader(file);
        // With the missing-field callback set to null, a row shorter than the header is not
        // rejected by that callback.
        using var csv = new CsvReader(reader, new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            MissingFieldFound = null
        });

        // The first record is read and then taken as the header, so a file with no rows at all
        // yields nothing.
        if (!csv.Read())
        {
            StaticLogger.OnError()?.ZLogError($"CSVファイルが読み込めません。{file}");
            yield break;
        }

        if (!csv.ReadHeader())
        {
            StaticLogger.OnError()?.ZLogError($"CSVヘッダーが読み込めません。{file}");
            yield break;
        }

        while (csv.Read())
        {
            // One row can produce several entries, and each is validated on its own, so one bad
            // pair does not drop the rest of the row.
            foreach (var entry in ReadCsvEntry(csv))
            {
                if (!entry.ValidateImportingEntry(out var item))
                {
                    continue;
                }

                yield return item;
            }
        }
    }

    public static void WriteCsv(IReadOnlyList<AzureTranslationEntry> entries,
                                string                               file,
                                IReadOnlyList<LanguageTag>           languages)
    {
        // Entries are merged first, because the CSV needs one row per term across languages, not
        // one row per translated pair.
        var temp = new Temp();
        foreach (var entry in entries)
        {
            temp.Add(entry);
        }

        // The file is overwritten and written as UTF-8 with a byte-order mark.
        using var writer = new StreamWriter(file, false, new UTF8Encoding(true));
        using var csv    = new CsvWriter(writer, CultureInfo.InvariantCulture, false);
        // Only the languages passed in become columns, in that order; entry values in any other
        // language are not written.
        foreach (var language in languages)
        {
            csv.WriteField(language.DisplayString);
        }

        csv.NextRecord();
        foreach (var entry in temp.Table)
        {
            foreach (var language in languages)
            {
                if (entry.TryGetValue(language, out var v))
                {
                    csv.WriteField(v);
                }
                else
                {
                    // An empty field keeps the columns aligned when a row has no term for this
                    // language.
                    csv.WriteField("");
                }
            }

            csv.NextRecord();
        }
    }

    private static IEnumerable<AzureTranslationEntry> ReadCsvEntry(CsvReader csv)
    {
        StaticLogger.OnTrace()?.ZLogTrace($"CSV: {csv.Context.Parser.RawRecord}");

        // Every ordered pair of distinct columns is tried. For a header of three languages and a
        // row with two filled cells, both directions between those two cells are yielded, and any
        // pair that touches the empty cell is skipped.
        for (var from = 0; from < csv.Context.Reader.HeaderRecord!.Length; from++)
        {
            for (var to = 0; to < csv.Context.Reader.HeaderRecord.Length; to++)
            {
                if (from == to)
                {
                    continue;
                }

                var translateFrom = csv.GetField(from);
                if (translateFrom.IsNullOrWhiteSpace())
                {
                    continue;
                }

                var translateTo = csv.GetField(to);
                // The source must not be blank, but the target is only checked for being empty, so
                // a whitespace-only target still yields an entry.
                if (translateTo.IsNullOrEmpty())
                {
                    continue;
                }

                var fromLanguage = csv.Context.Reader.HeaderRecord[from];
                if (fromLanguage.IsNullOrWhiteSpace())
                {
                    continue;
                }

                var from1 = LanguageTag.Parse(fromLanguage);

                var toLanguage = csv.Context.Reader.HeaderRecord[to];
                if (toLanguage.IsNullOrWhiteSpace())
                {
                    continue;
                }

                var to1 = LanguageTag.Parse(toLanguage);

                var item = new AzureTranslationEntry(translateFrom,
                                                     translateTo,
                                                     from1,
                                                     to1);
                yield return item;
            }
        }
    }

    private sealed class Temp
    {
        public List<Dictionary<LanguageTag, string>> Table { get; } = [];

        public void Add(AzureTranslationEntry entry)
        {
            // An entry joins the first row that already has its source text under its source
            // language. Failing that, it joins the first row with its target text under its target
            // language, and otherwise it starts a new row. For example, en "cat"→fr "chat" and
            // then fr "chat"→de "Katze" end up in one row with three languages.
            var exists = Table.FirstOrDefault(x => x.Any(pair => pair.Key.Equals(entry.TranslateFromLanguage) && pair.Value == entry.TranslateFrom));
            if (exists is not null)
            {
                // Matched rows are updated in place, so an existing value for either language in
                // that row is replaced.
                exists[entry.TranslateFromLanguage] = entry.TranslateFrom;
                exists[entry.TranslateToLanguage]   = entry.TranslateTo;
                return;
            }

            var exists2 = Table.FirstOrDefault(x => x.Any(pair => pair.Key.Equals(entry.TranslateToLanguage) && pair.Value == entry.TranslateTo));
            if (exists2 is not null)
            {
                exists2[entry.TranslateFromLanguage] = entry.TranslateFrom;
                exists2[entry.TranslateToLanguage]   = entry.TranslateTo;
                return;
            }

            var newEntry = new Dictionary<LanguageTag, string>
            {
                [entry.TranslateFromLanguage] = entry.TranslateFrom,
                [entry.TranslateToLanguage]   = entry.TranslateTo
            };

            Table.Add(newEntry);
        }
    }
}
