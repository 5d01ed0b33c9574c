/*
 * String helpers for null and whitespace checks and for line breaks. They convert CR, LF and CRLF
 * to one chosen style, make sure a string ends with the system newline, strip breaks, or split
 * text into lines. Every conversion first turns all breaks into LF and then rewrites them, so
 * mixed input comes out with one style.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cydevex.Extensions.Text;

namespace Cydevex.Shared
{
    internal static class StringExtensions
    {
        public static TextReader ToTextReader(this string str) => new StringReader(str);

        /// <summary>
        /// False for null, "" and whitespace-only text; HasContentOrWhiteSpace, by contrast, is
        /// true for "  " and false only for null or "".
        /// </summary>
        public static bool HasContent(this string str) => !str.IsNullOrWhiteSpace();
        public static bool HasContentOrWhiteSpace(this string str) => !str.IsNullOrEmpty();
        public static bool IsNullOrEmpty(this string str) => string.IsNullOrEmpty(str);
        public static bool IsNullOrWhiteSpace(this string str) => string.IsNullOrWhiteSpace(str);

        #region NewLine
        /// <summary>
        /// The split point is the zero-width spot just after a \n that is not followed by another
        /// \n, so each piece keeps its break and blank lines stay attached: "a\nb" gives "a\n" and
        /// "b", while "a\n\nb" gives "a\n\n" and "b".
        /// </summary>
        static readonly System.Text.RegularExpressions.Regex _splitLineBreakRegex =
            new System.Text.RegularExpressions.Regex(
        @"(?<=\n)(?!\n)",
        System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace | System.Text.RegularExpressions.RegexOptions.Compiled
);

        /// <summary>
        /// Null or empty input comes back unchanged, and any enum value without its own case falls
        /// through to the system newline.
        /// </summary>
        public static string NormalizeNewLine(this string str, NewLine el = NewLine.System)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            switch (el)
            {
                case NewLine.Cr:
                    return NormalizeNewLineToCr(str);

                case NewLine.Lf:
                    return NormalizeNewLineToLf(str);

                case NewLine.Crlf:
                    return NormalizeNewLineToCrlf(str);

                case NewLine.System:
                default:
                    return NormalizeNewLineToSystem(str);
            }
        }
        /// <summary>
        /// CRLF is replaced first so that it becomes one CR rather than two; for example
        /// "a\r\nb\nc" becomes "a\rb\rc".
        /// </summary>
        static string NormalizeNewLineToCr(string str)
            => str.Replace("\r\n", "\r").Replace("\n", "\r");

        static string NormalizeNewLineToLf(string str)
            => str.Replace("\r\n", "\n").Replace("\r", "\n");

        /// <summary>
        /// Going through LF first keeps an existing CRLF from turning into CR CR LF.
        /// </summary>
        static string NormalizeNewLineToCrlf(string str)
            => NormalizeNewLineToLf(str).Replace("\n", "\r\n");

        static string NormalizeNewLineToSystem(string str)
            => NormalizeNewLineToLf(str).Replace("\n", Environment.NewLine);

        public static string EnsureLineBreak(this string str)
        {
            // Only Environment.NewLine counts, so on a CRLF system a string ending in a bare \n
            // still gets another break appended.
            if (str.EndsWith(Environment.NewLine))
                return str;

            return str + Environment.NewLine;
        }
        /// <summary>
        /// Every CR, LF and CRLF is dropped with nothing put in its place, so "a\r\nb" becomes
        /// "ab".
        /// </summary>
        public static string RemoveNewLine(this string self) => NormalizeNewLineToLf(self).Replace("\n", "");

        public static IEnumerable<string> SplitByLineBreak(this string self) => _splitLineBreakRegex.Split(self);

        #endregion
    }
}
