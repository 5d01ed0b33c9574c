/*
 * Reads and writes a comma-separated word dictionary with one entry per line and up to four fields
 * in the order word, reading, kind and option. Reading detects the text encoding, splits the text
 * on any line break, parses each line into a JukeDoXDictionaryFileEntry and drops lines that give
 * null. Writing turns each entry into its intermediate key/value form and emits the fields in the
 * same order, skipping entries with no word. The output is UTF-8 and replaces any existing file.
 */
using System.Text;

using Cydevex.Extensions.Text;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.Voices.Dictionary.IO;

public sealed class JukeDoXDictionaryFile : IDictionaryFileReader, IDictionaryFileWriter
{
    /// <summary>
    /// The same separator splits fields when reading and joins them when writing, so the two
    /// directions stay in step.
    /// </summary>
    private static readonly char cSeparater = ',';

    public async ValueTask<IReadOnlyList<IImportableDictionaryEntry>> ReadAsync(string file, CancellationToken cancellationToken)
    {
        await using var inStream = File.OpenRead(file);

        var content = await EncodingDetector.ReadStringAsync(inStream, cancellationToken);

        // Each line's parse errors are already caught inside FromLine, so this only collects the
        // surviving entries into a list.
        return [.. GetEntries(content)];
    }

    public async ValueTask WriteAsync(IReadOnlyList<IImportableDictionaryEntry> entries, string file, CancellationToken cancellationToken)
    {
        // FileMode.Create truncates an existing file, and FileShare.None keeps other handles out
        // while the lines are written.
        await using var stream = File.Open(file, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
        await using var writer = new StreamWriter(stream, Encoding.UTF8);

        foreach (var item in entries)
        {
            var lineString = CreateLine(item);
            if (lineString is null)
                continue;

            await writer.WriteLineAsync(lineString);
        }
    }

    /// <summary>
    /// Blank lines are removed, and "\r\n" comes first so that a CRLF pair counts as one break.
    /// </summary>
    private static IEnumerable<IImportableDictionaryEntry> GetEntries(string text)
        => text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries)
            .Select(FromLine)
            .Where(e => e != null)!;

    private static IImportableDictionaryEntry? FromLine(string line)
    {
        // Any exception while parsing turns into null, so one bad line is dropped instead of
        // failing the whole file.
        try
        {
            // A line with no comma is rejected: "cat" gives null, while "cat," gives Word "cat"
            // and Reading "".
            if (!line.Contains(','))
                return null; //読めたらラッキー

            // Empty fields are kept, so "cat,,noun" gives an empty Reading and Kind "noun";
            // anything past the fourth field is ignored.
            var p = line.Split(cSeparater);
            var result = new JukeDoXDictionaryFileEntry();
            //---単語
            if (0 < p.Length)
            {
                var word = p[0];
                if (string.IsNullOrWhiteSpace(word))
                    return null; //単語は必須で嫌なので終了
                result = result with { Word = word };
            }

            //--読み
            if (1 < p.Length)
            {
                var reading = p[1];
                result = result with { Reading = reading };
            }

            //---品詞
            if (2 < p.Length)
            {
                var pos = p[2];

                result = result with { Kind = pos };
            }

            //---アクセント
            if (3 < p.Length)
            {
                var acc = p[3];

                result = result with { Option = acc };
            }

            return result;
        }
        catch (Exception)
        {
            //---失敗は成功のもと
            return null;
        }
    }

    /// <summary>
    /// Every field is followed by a separator, the last one included, so word "cat" with reading
    /// "neko" and no kind gives "cat,neko,", which reads back with Kind "".
    /// </summary>
    private static string? CreateLine(IImportableDictionaryEntry entry)
    {
        var intermedite = entry.ToIntermediate();

        //---単語
        if (IntermediateDictionary.GetWord(intermedite) is not { } word)
            return null; //単語がないなら書けない

        var sb = new StringBuilder();
        sb.Append(word);
        sb.Append(cSeparater);

        //---読み
        if (IntermediateDictionary.GetReading(intermedite) is not { } reading)
            return sb.ToString(); //読みがないならここまで
        sb.Append(reading);
        sb.Append(cSeparater);

        //---品詞
        if (IntermediateDictionary.GetKind(intermedite) is not { } kind)
            return sb.ToString();
        sb.Append(kind);
        sb.Append(cSeparater);

        //3 アクセント型
        var acc = IntermediateDictionary.GetOption(intermedite);
        sb.Append(acc);
        sb.Append(cSeparater);

        return sb.ToString();
    }
}

/// <summary>
/// FromLine builds this record by successive with-expressions, each one copying the record and
/// setting a single property.
/// </summary>
public sealed record JukeDoXDictionaryFileEntry : IImportableDictionaryEntry
{
    public string? Word { get; init; } = "";
    public string? Reading { get; init; }
    public string? Kind { get; init; }
    public string? Option { get; init; }

    public IReadOnlyDictionary<string, string> ToIntermediate()
    {
        // Word is always present, and the other keys appear only when their value is non-null, so
        // an absent field becomes an absent key rather than a null value.
        var dic = new Dictionary<string, string>() { { "Word", Word! }, };

        if (Reading is not null)
            dic.Add("Reading", Reading);

        if (Kind is not null)
            dic.Add("Kind", Kind);

        if (Option is not null)
            dic.Add("Option", Option);

        return dic;
    }
}
