// Stands in for Lucene.Net.Analysis.Kuromoji: the IPADIC analysis itself, handed on to Debian's mecab
// (apt packages mecab and mecab-ipadic-utf8, the IPADIC dictionary that Kuromoji is built from).
using System.Diagnostics;
using System.Text;

namespace Lucene.Net.Analysis.Ja;

/// <summary>A token: char offsets into the analysed text, IPADIC part of speech, katakana reading and pronunciation.</summary>
internal readonly record struct Morpheme(int Start, int End, string PartOfSpeech, string? Reading, string? Pronunciation);

internal static class MeCab
{
    private const string IpadicDirectory = "/var/lib/mecab/dic/ipadic-utf8";
    private const int MaxLineChars = 1 << 20;
    private static readonly char[] LineBreaks = ['\r', '\n'];
    private static readonly object Gate = new();
    private static Process? _process;

    /// <summary>
    /// Analyses the text line by line in one long-lived mecab process. Runs of characters mecab skips
    /// (spaces, tabs, line breaks) become 記号-空白 tokens without reading, as Kuromoji gives them.
    /// </summary>
    public static List<Morpheme> Analyse(string text)
    {
        var result = new List<Morpheme>();
        var cursor = 0;
        lock (Gate)
        {
            var start = 0;
            while (start < text.Length)
            {
                var end = text.IndexOfAny(LineBreaks, start);
                if (end < 0 || end - start > MaxLineChars) end = Math.Min(text.Length, start + MaxLineChars);
                if (end < text.Length && end > start && char.IsHighSurrogate(text[end - 1])) end--;
                if (end == start)
                {
                    start++;
                    continue;
                }

                foreach (var morpheme in ParseLine(text, start, end))
                {
                    if (morpheme.Start > cursor) result.Add(Space(cursor, morpheme.Start));
                    result.Add(morpheme);
                    cursor = morpheme.End;
                }

                start = end;
            }
        }

        if (cursor < text.Length) result.Add(Space(cursor, text.Length));
        return result;
    }

    private static Morpheme Space(int start, int end) => new(start, end, "記号-空白", null, null);

    private static List<Morpheme> ParseLine(string text, int start, int end)
    {
        var process = GetProcess();
        process.StandardInput.Write(text.AsSpan(start, end - start));
        process.StandardInput.Write('\n');
        process.StandardInput.Flush();

        var morphemes = new List<Morpheme>();
        var charIndex = start;
        var byteIndex = 0;
        while (process.StandardOutput.ReadLine() is var line && line != "EOS")
        {
            if (line is null) throw new InvalidOperationException("mecab ended unexpectedly.");

            // "<start byte>\t<end byte>\t<IPADIC features>"
            var fields = line.Split('\t');
            var tokenStart = Advance(text, ref charIndex, ref byteIndex, int.Parse(fields[0]));
            var tokenEnd = Advance(text, ref charIndex, ref byteIndex, int.Parse(fields[1]));
            var features = fields[2].Split(',');
            var partOfSpeech = string.Join('-', features.Take(4).Where(x => x != "*"));
            var reading = features.Length > 7 && features[7] != "*" ? features[7] : null;
            var pronunciation = features.Length > 8 && features[8] != "*" ? features[8] : null;
            morphemes.Add(new Morpheme(tokenStart, tokenEnd, partOfSpeech, reading, pronunciation));
        }

        return morphemes;
    }

    /// <summary>Moves the char index on until the UTF-8 byte count of the line reaches the given byte offset.</summary>
    private static int Advance(string text, ref int charIndex, ref int byteIndex, int byteOffset)
    {
        while (byteIndex < byteOffset)
        {
            var c = text[charIndex];
            if (char.IsHighSurrogate(c) && charIndex + 1 < text.Length && char.IsLowSurrogate(text[charIndex + 1]))
            {
                byteIndex += 4;
                charIndex += 2;
                continue;
            }

            byteIndex += c < 0x80 ? 1 : c < 0x800 ? 2 : 3;
            charIndex++;
        }

        return charIndex;
    }

    private static Process GetProcess()
    {
        if (_process is { HasExited: false }) return _process;

        var startInfo = new ProcessStartInfo("mecab")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
            StandardInputEncoding = new UTF8Encoding(false),
            StandardOutputEncoding = new UTF8Encoding(false),
        };
        if (Directory.Exists(IpadicDirectory))
        {
            startInfo.ArgumentList.Add("-d");
            startInfo.ArgumentList.Add(IpadicDirectory);
        }

        startInfo.ArgumentList.Add("-b");
        startInfo.ArgumentList.Add("8388608");
        startInfo.ArgumentList.Add("-F%ps\\t%pe\\t%H\\n");
        startInfo.ArgumentList.Add("-U%ps\\t%pe\\t%H\\n");
        startInfo.ArgumentList.Add("-EEOS\\n");
        _process = Process.Start(startInfo)!;
        return _process;
    }
}
