/*
 * Reads and writes the same four-field dictionary as the comma format, with fields separated by a
 * single space instead. A line that contains a comma is rejected, so comma-format text gives no
 * entries here. Parsed lines become JukeDoXDictionaryFileEntry records, and writing emits word,
 * reading, kind and option in order, skipping entries with no word. Output is UTF-8 and replaces
 * any existing file.
 */
using System.Text;

using Cydevex.Extensions.Text;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.Voices.Dictionary.IO;

public sealed class OldJukeDoXDictionaryFile : IDictionaryFileReader, IDictionaryFileWriter
{
    /// <summary>
    /// Splitting on one space does not merge runs of spaces, so "cat  noun" gives an empty Reading
    /// and Kind "noun".
    /// </summary>
    private static readonly char cSeparater = ' ';

    public async ValueTask<IReadOnlyList<IImportableDictionaryEntry>> ReadAsync(string file, CancellationToken cancellationToken)
    {
        await using var inStream = File.OpenRead(file);

        var content = await EncodingDetector.ReadStringAsync(inStream, cancellationToken);

        return [.. GetEntries(content)];
    }

    public async ValueTask WriteAsync(IReadOnlyList<IImportableDictionaryEntry> entries, string file, CancellationToken cancellationToken)
    {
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

    private static IEnumerable<IImportableDictionaryEntry> GetEntries(string text)
        => text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries)
            .Select(FromLine)
            .Where(e => e != null)!;

    private static IImportableDictionaryEntry? FromLine(string line)
    {
        try
        {
            // This check is the reverse of the comma format's. A line with no space is still
            // accepted as a word alone, so "cat" gives Word "cat" with the other fields null.
            if (line.Contains(','))
                return null; //読めたらラッキー

            var p = line.Split(cSeparater);
            // Using the comma format's record means entries from either reader convert to the same
            // intermediate keys.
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
    /// As in the comma format, each field carries a trailing separator, so "cat" with reading
    /// "neko" and no kind gives "cat neko ", which reads back with Kind "".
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
