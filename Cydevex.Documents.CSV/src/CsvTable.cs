/*
 * Reads, writes and creates comma-separated files through CsvHelper, with the invariant culture in
 * every configuration so the delimiter is fixed. ReadAsync detects the file's encoding and takes
 * column names from the first record via GetName when a header is expected. It then fills an
 * ObservableTable that widens as longer records appear. WriteAsync does the reverse: it writes
 * column names as a header record when the document asks for one, then each row's cell text.
 * Create reparses a raw CSV string and writes its records to a new UTF-8 file with a byte order
 * mark.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Cydevex.Documents.DataModel;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.IO;
using System.Globalization;
using System.Text;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.CSV;

public static class CsvTable
{
    public static async ValueTask WriteAsync(SingleTableDocumentData data, string destination, CancellationToken cancellationToken)
    {
        // File.Open with FileMode.Create cannot create missing folders, so the parent directory is
        // made first; an existing file is truncated.
        destination.AsFilePath().EnsureParentDirectoryExists();
        await using var stream = File.Open(destination, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
        await using var textWriter = new StreamWriter(stream, Encoding.UTF8);
        await using var csvWriter = new CsvWriter(textWriter, new CsvConfiguration(CultureInfo.InvariantCulture), false);

        var table = data.Table;

        // Column names are saved only when the first line is treated as a header; otherwise they
        // are lost on write.
        if (data.FirstLineAsHeader)
        {
            foreach (var col in table.Columns)
            {
                csvWriter.WriteField(col.Name);
            }
            await csvWriter.NextRecordAsync();
        }
        foreach (var row in table.Rows)
        {
            foreach (var cell in row)
            {
                // Each cell goes out as its TextValue string, and CsvHelper quotes a field when it
                // contains the delimiter, a quote or a line break.
                csvWriter.WriteField(cell.TextValue);
            }
            await csvWriter.NextRecordAsync();
        }
    }

    public static async ValueTask<SingleTableDocumentData> ReadAsync(DocumentOrigin documentOrigin, bool firstLineAsHeader, CancellationToken cancellationToken)
    {
        await using var s = File.OpenRead(documentOrigin.FilePath);
        var encoding = await EncodingDetector.GetEncodingAsync(s, cancellationToken);
        // When the detector returns null, the text is decoded as UTF-8.
        using var reader = new StreamReader(s, encoding ?? new UTF8Encoding());
        using var csvReader = new CsvReader(reader, new CsvConfiguration(CultureInfo.InvariantCulture) { HasHeaderRecord = firstLineAsHeader }, false);

        // This must run before the loop. With a header expected, it consumes the first record, so
        // that line never becomes a data row.
        var getName = await GetName(csvReader);

        var table = new ObservableTable(documentOrigin.FileNameWithoutExtension, getName);
        while (await csvReader.ReadAsync())
        {
            // A row is added for every record, even one whose Record is null, and before any
            // widening, so Rows.Count already counts it. Example: records of 2 and then 4 fields
            // give 2 columns after the first, then EnsureSize(2, 4) pads both rows to 4.
            var row = table.Rows.AddNew();
            if (csvReader.Parser.Record != null)
            {
                // Records can differ in length. The columns grow to the widest record so far, and
                // the rows read before it are padded to that width.
                if (table.Columns.Count < csvReader.Parser.Record.Length)
                {
                    table.EnsureSize(table.Rows.Count, csvReader.Parser.Record.Length);
                }
                for (var i = 0; i < csvReader.Parser.Record.Length; i++)
                {
                    row[i].TextValue = csvReader.Parser.Record[i];
                }
            }
        }
        return new SingleTableDocumentData(documentOrigin, table, firstLineAsHeader);
    }

    private static async Task<Func<int, string>> GetName(CsvReader csvReader)
    {
        if (csvReader.Configuration.HasHeaderRecord)
        {
            // On an empty file or an unreadable header this falls through to generated names.
            if (await csvReader.ReadAsync() && csvReader.ReadHeader() && csvReader.HeaderRecord != null)
            {
                return ObservableColumnCollection.FromArray(csvReader.HeaderRecord);
            }
        }

        return ObservableColumnCollection.ColumnPlusIndex;
    }

    public static async Task Create(string filePath, string? content, CancellationToken cancellationToken)
    {
        // Null content parses as an empty string and yields no records.
        using var reader = new StringReader(content ?? "");
        using var csvReader = new CsvReader(reader, new CsvConfiguration(CultureInfo.InvariantCulture) { HasHeaderRecord = false });

        await using var file = File.Create(filePath);
        await using var writer = new StreamWriter(file, new UTF8Encoding(true));
        // CsvHelper takes the default delimiter from the culture's list separator, so the invariant
        // culture is used to keep the output delimiter the same comma used to parse the content.
        await using var csvWriter = new CsvWriter(writer, new CsvConfiguration(CultureInfo.InvariantCulture), false);
        while (await csvReader.ReadAsync())
        {
            if (csvReader.Parser.Record == null)
                continue;

            // Fields are rewritten one by one, so the output follows CsvHelper's quoting rather
            // than the input text verbatim.
            foreach (var s in csvReader.Parser.Record)
            {
                csvWriter.WriteField(s);
            }
            await csvWriter.NextRecordAsync();
        }
    }
}
