/*
 * String helpers for null checks, repeated substring search, newline normalization, line
 * splitting, clipping and making whitespace visible. The newline conversions to CRLF and to the
 * system form first convert to LF, so mixed CR, LF and CRLF input comes out uniform.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.RegularExpressions;

namespace Cydevex.Extensions.Text;

public static class StringExtension
{
    public static string DefaultWhenNullOrEmpty(this string? self, string alt) => IsNullOrEmpty(self) ? alt : self;

    /// <summary>
    /// Yields every match start inside [initialOffset, initialOffset + initialLength), including
    /// overlapping matches. Each new search starts one past the last hit, and the end of the window
    /// stays fixed. Example: "aaaa", "aa", 0, 4 yields 0, 1, 2, then stops because only 1 char
    /// remains.
    /// </summary>
    public static IEnumerable<int> AllIndexOf(this string self, string content, int initialOffset, int initialLength,
        StringComparison comparison)
    {
        var end = initialOffset + initialLength;

        var offset = initialOffset;
        var length = initialLength;

        while (true)
        {
            if (offset >= self.Length)
                yield break;

            var found = self.IndexOf(content, offset, length, comparison);

            if (found == -1)
                yield break;

            yield return found;

            offset = found + 1;
            length = end - offset;

            if (length < content.Length)
                yield break;
        }
    }

    /// <summary>
    /// Yields match starts backwards from the end of [initialOffset, initialOffset +
    /// initialLength), including overlapping matches. After each hit, the window is cut so it ends
    /// one char before that match ends. Example: "aaaa", "aa", 0, 4 yields 2, 1, 0; the window then
    /// shrinks to length 1 and the loop stops.
    /// </summary>
    public static IEnumerable<int> AllIndexOfReverse(this string self, string content, int initialOffset, int initialLength,
        StringComparison comparison)
    {
        var length = initialLength;

        while (true)
        {
            var found = self.LastIndexOf(content, initialOffset + length - 1, length, comparison);

            if (found == -1)
                yield break;

            yield return found;

            length = found + content.Length - initialOffset - 1;

            if (length < content.Length)
                yield break;
        }
    }

    public static bool IsNullOrEmpty([NotNullWhen(false)] this string? str) => string.IsNullOrEmpty(str);

    public static bool IsNullOrWhiteSpace([NotNullWhen(false)] this string? str) => string.IsNullOrWhiteSpace(str);

    public static bool IsNotNullOrWhiteSpace([NotNullWhen(true)] this string? str) => !IsNullOrWhiteSpace(str);

    public static bool IsNotNullOrEmpty([NotNullWhen(true)] this string? str) => !IsNullOrEmpty(str);

    public static byte[] ToBytes(this string str, Encoding? encoding = null)
    {
        encoding ??= Encoding.UTF8;
        return encoding.GetBytes(str);
    }

    public static string NormalizeNewLine(this string? str, NewLine el = NewLine.System)
    {
        // Null or empty input is returned as it came, without conversion.
        if (string.IsNullOrEmpty(str))
            return str;

        return el switch
        {
            NewLine.Cr => NormalizeNewLineToCr(str),
            NewLine.Lf => NormalizeNewLineToLf(str),
            NewLine.Crlf => NormalizeNewLineToCrlf(str),
            _ => NormalizeNewLineToSystem(str)
        };
    }

    public static string EnsureLineBreak(this string str)
    {
        if (str.EndsWith(Environment.NewLine))
            return str;

        return str + Environment.NewLine;
    }

    public static string RemoveNewLine(this string self) => NormalizeNewLineToLf(self).Replace("\n", "");

    /// <summary>
    /// Matches the empty position after a \n that is not followed by another \n. Splitting
    /// therefore keeps each break at the end of its piece and keeps runs of breaks together:
    /// "a\nb\n\nc" gives "a\n", "b\n\n", "c".
    /// </summary>
    private static readonly Regex SplitLineBreakRegex = new("(?<=\\n)(?!\\n)", RegexOptions.IgnorePatternWhitespace | RegexOptions.Compiled);

    public static IEnumerable<string> SplitByLineBreak(this string self) => SplitLineBreakRegex.Split(self);

    public static IEnumerable<string> SplitIncludeSplitter(this string self, string splitter)
    {
        // The capture group makes Regex.Split return the splitters as well: "a,b" with "," gives
        // "a", ",", "b".
        var pattern = "(" + Regex.Escape(splitter) + ")";
        return Regex.Split(self, pattern);
    }

    /// <summary>
    /// CRLF is replaced before lone CR or LF, so one CRLF becomes a single break rather than two.
    /// </summary>
    private static string NormalizeNewLineToCr(string str) => str.Replace("\r\n", "\r").Replace("\n", "\r");

    private static string NormalizeNewLineToLf(string str) => str.Replace("\r\n", "\n").Replace("\r", "\n");

    private static string NormalizeNewLineToCrlf(string str) => NormalizeNewLineToLf(str).Replace("\n", "\r\n");

    private static string NormalizeNewLineToSystem(string str) => NormalizeNewLineToLf(str).Replace("\n", Environment.NewLine);

    /// <summary>
    /// When clipped, the result is length chars plus overFlow, so it can be longer than length:
    /// "abcdef", 3 gives "abc...".
    /// </summary>
    public static string Clip(this string text, int length, string overFlow = "...")
    {
        return text.Length <= length
            ? text
            : text[..length] + overFlow;
    }

    /// <summary>
    /// Keeps the first leading and last trailing chars: "abcdefghij", 2, 3 gives "ab ... hij".
    /// </summary>
    public static string Clip(this string text, int first, int last, string overFlow = " ... ")
    {
        var overall = first + last;

        return text.Length <= overall
            ? text
            : text[..first] + overFlow + text[^last..];
    }

    public static string DisplaySpace(this string text)
    {
        text = text.Replace(" ", "[半角スペース]");
        text = text.Replace("\u3000", "[全角スペース]");
        text = text.Replace("\r\n", "[改行]");
        text = text.Replace("\r", "[キャリッジリターン]");
        text = text.Replace("\n", "[ラインフィード]");
        text = text.Replace("\t", "[タブ]");

        return text;
    }
}
