/*
 * Converts Japanese text into readings by splitting it into morphological tokens with a Lucene.Net
 * Japanese tokenizer and rewriting each token. Tokenize keeps one tokenizer and one reusable
 * reader per thread, and the ToReading overloads map its tokens through a per-token converter and
 * then pass them to Join to build one string. The JLPT and kyoiku-kanji overloads keep a token's
 * original text when every kanji in it belongs to the accepted level sets, and use its reading
 * otherwise. Join builds the output in a pooled char buffer and puts the separator between tokens,
 * except inside a line break split across two tokens.
 */
using System.Buffers;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
    using Lucene.Net.Analysis.Ja;
    using Microsoft.Extensions.Primitives;
    using Option;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Text;
    using Tokenize;

    public sealed class Kuromoji
    {
        /// <summary>
        /// Each thread gets its own reader, tokenizer and mode, so calls on different threads never
        /// share tokenizer state.
        /// </summary>
        [ThreadStatic]
        private static ReusableStringSegmentReader _threadStaticReader = default!;

        [ThreadStatic]
        private static JapaneseTokenizer _threadStaticTokenizer = default!;

        /// <summary>
        /// Mode the cached tokenizer was built with; Tokenize compares it to the requested mode to
        /// decide whether the tokenizer can be reused.
        /// </summary>
        [ThreadStatic]
        private static JapaneseTokenizerMode _threadStaticMode;

        public static IEnumerable<KuromojiToken> Tokenize(
            StringSegment stringSegment,
            JapaneseTokenizerMode mode = JapaneseTokenizerMode.NORMAL)
        {
            // The tokenizer is reused by later calls on the same thread while they pass the same
            // mode; a different mode creates a new tokenizer for that mode.
            if (_threadStaticTokenizer is null || _threadStaticMode != mode)
            {
                // The tokenizer starts on TextReader.Null, so the input text reaches it only
                // through the reusable reader passed on below.
                _threadStaticTokenizer = new JapaneseTokenizer(TextReader.Null, default, false, mode);
                _threadStaticMode = mode;
            }
            _threadStaticReader ??= new ReusableStringSegmentReader();

            return KuromojiTokenizer.Tokenize(stringSegment, _threadStaticReader, _threadStaticTokenizer);
        }

        /// <summary>
        /// Every token is converted with the option's target, mode and format, and Tokenize runs in
        /// its default NORMAL mode.
        /// </summary>
        public static string ToReading(StringSegment text, ToReadingOption option)
        {
            var tokens = Tokenize(text)
                .Select(x =>
                    x.ToReading(option.Target, option.Mode, option.Format)
                );

            return Join(text, tokens, option.JoinSeparator);
        }

        /// <summary>
        /// Same flow as the plain overload, but tokens whose kanji all fall within the given JLPT
        /// level keep their surface text.
        /// </summary>
        public static string ToReading(StringSegment text, Jlpt jlpt, ToReadingOption option)
        {
            var tokens = Tokenize(text)
                .Select(x =>
                    ToJlptReading(x, jlpt, option)
                );

            return Join(text, tokens, option.JoinSeparator);
        }

        public static string ToReading(StringSegment text, KyoikuKanji kyoikuKanji, ToReadingOption option)
        {
            var tokens = Tokenize(text)
                .Select(x =>
                    ToKyoikuKanjiReading(x, kyoikuKanji, option)
                );

            return Join(text, tokens, option.JoinSeparator);
        }

        /// <summary>
        /// A token with no surface text gives an empty string.
        /// </summary>
        private static string ToJlptReading(KuromojiToken kuromojiToken, Jlpt jlpt, ToReadingOption option)
        {
            if (kuromojiToken.StringSegment.Value is not { } surface)
            {
                return string.Empty;
            }

            // Levels are cumulative: for N4, kanji from the N4 and N5 sets count as known, and
            // each step toward N1 adds one more set. None and unknown values always use the
            // reading.
            var isSurface = jlpt switch
            {
                Jlpt.None => false,
                Jlpt.N5 => IsExcept(kuromojiToken, Text.Kanjis.Kanji.JlptN5),
                Jlpt.N4 => IsExcept(kuromojiToken, Text.Kanjis.Kanji.JlptN4, Text.Kanjis.Kanji.JlptN5),
                Jlpt.N3 => IsExcept(kuromojiToken, Text.Kanjis.Kanji.JlptN3, Text.Kanjis.Kanji.JlptN4, Text.Kanjis.Kanji.JlptN5),
                Jlpt.N2 => IsExcept(kuromojiToken, Text.Kanjis.Kanji.JlptN2, Text.Kanjis.Kanji.JlptN3, Text.Kanjis.Kanji.JlptN4, Text.Kanjis.Kanji.JlptN5),
                Jlpt.N1 => IsExcept(kuromojiToken,
                    Text.Kanjis.Kanji.JlptN1, Text.Kanjis.Kanji.JlptN2, Text.Kanjis.Kanji.JlptN3,
                    Text.Kanjis.Kanji.JlptN4, Text.Kanjis.Kanji.JlptN5),
                _ => false
            };

            return isSurface
                ? surface
                : kuromojiToken.ToReading(option.Target, option.Mode, option.Format);
        }

        /// <summary>
        /// Mirrors ToJlptReading for school grades: FirstGrade accepts only the first-grade set,
        /// and SixthGrade accepts all six sets.
        /// </summary>
        private static string ToKyoikuKanjiReading(KuromojiToken kuromojiToken, KyoikuKanji kyoikuKanji, ToReadingOption option)
        {
            if (kuromojiToken.StringSegment.Value is not { } surface)
            {
                return string.Empty;
            }

            var isSurface = kyoikuKanji switch
            {
                KyoikuKanji.None => false,
                KyoikuKanji.FirstGrade => IsExcept(kuromojiToken, Text.Kanjis.Kanji.FirstGrade),
                KyoikuKanji.SecondGrade => IsExcept(kuromojiToken, Text.Kanjis.Kanji.FirstGrade, Text.Kanjis.Kanji.SecondGrade),
                KyoikuKanji.ThirdGrade => IsExcept(kuromojiToken, Text.Kanjis.Kanji.FirstGrade, Text.Kanjis.Kanji.SecondGrade, Text.Kanjis.Kanji.ThirdGrade),
                KyoikuKanji.FourthGrade => IsExcept(kuromojiToken, Text.Kanjis.Kanji.FirstGrade, Text.Kanjis.Kanji.SecondGrade, Text.Kanjis.Kanji.ThirdGrade, Text.Kanjis.Kanji.FourthGrade),
                KyoikuKanji.FifthGrade => IsExcept(kuromojiToken, Text.Kanjis.Kanji.FirstGrade, Text.Kanjis.Kanji.SecondGrade, Text.Kanjis.Kanji.ThirdGrade, Text.Kanjis.Kanji.FourthGrade, Text.Kanjis.Kanji.FifthGrade),
                KyoikuKanji.SixthGrade => IsExcept(kuromojiToken, Text.Kanjis.Kanji.FirstGrade, Text.Kanjis.Kanji.SecondGrade, Text.Kanjis.Kanji.ThirdGrade, Text.Kanjis.Kanji.FourthGrade, Text.Kanjis.Kanji.FifthGrade, Text.Kanjis.Kanji.SixthGrade),
                _ => false
            };

            return isSurface
                ? surface
                : kuromojiToken.ToReading(option.Target, option.Mode, option.Format);
        }


        /// <summary>
        /// Returns true when the token can stay as written. This happens when it has no surface
        /// text, when its reading is blank, or when it has no kanji outside the given sets. For
        /// example, a token containing one kanji that appears in none of the arrays returns false.
        /// </summary>
        private static bool IsExcept(KuromojiToken kuromojiToken, params char[][] except)
        {
            if (kuromojiToken.StringSegment.Value is not { } value)
            {
                return true;
            }

            // Without a usable reading there is nothing to substitute, so the surface is kept.
            if (kuromojiToken.Reading.IsNullOrWhiteSpace())
            {
                return true;
            }

            foreach (var c in value.AsSpan())
            {
                var ch = c;
                // IsKanji takes the char by ref, so a copy is passed instead of the foreach
                // variable, which cannot be passed by reference.
                if (Text.Kanjis.Kanji.IsKanji(ref ch) && !except.Any(a => a.Contains(ch)))
                {
                    return false;
                }
            }

            return true;
        }

        private static string Join(
            StringSegment original,
            IEnumerable<string> strings,
            string separator)
        {
            // The buffer starts at twice the input length, so for a 3-char input 6 chars are
            // rented. Readings and separators can still exceed this, which the loop below handles.
            var actualLength = original.Length * 2;
            var buffer = ArrayPool<char>.Shared.Rent(actualLength);
            var resultSpan = buffer.AsSpan();
            var joinSeparators = separator.AsSpan();
            var current = 0;
            var hasSeparator = false;
            var prevLineLiteral = false;

            // 
            // [joinSeparator] is necessary for all separators except at the beginning or end
            // [\r\n] prepare full and additional spoon for [\n] end of line.
            //
            foreach (var value in strings)
            {
                // When one token ends with '\r' and the next starts with '\n', no separator goes
                // between them. For example, with separator " ", the tokens "a", "\r", "\n", "b"
                // join to "a \r\n b".
                if (prevLineLiteral && value.StartsWith('\n'))
                {
                    hasSeparator = false;
                }

                //
                // Space should already be secured, but exceeding it may occur due to separation symbols, etc.
                // About twice as much as possible with attention
                //
                while (current + (hasSeparator ? joinSeparators.Length : 0) + value.Length > resultSpan.Length)
                {
                    // The requested size doubles until the pending separator and value fit. The
                    // used contents are copied over before the old array goes back to the pool.
                    actualLength *= 2;

                    var temp = ArrayPool<char>.Shared.Rent(actualLength);
                    var newResultSpan = temp.AsSpan();
                    resultSpan.CopyTo(newResultSpan);

                    ArrayPool<char>.Shared.Return(buffer);
                    buffer = temp;
                    resultSpan = newResultSpan;
                }

                if (hasSeparator)
                {
                    joinSeparators.CopyTo(resultSpan[current..]);
                    current += joinSeparators.Length;
                }

                value.AsSpan().CopyTo(resultSpan[current..]);
                current += value.Length;

                // The separator is written before every token except the first, so no separator
                // ever leads or trails.
                prevLineLiteral = value.EndsWith('\r');
                hasSeparator = true;
            }

            // The result string is copied out before the buffer is returned, because the pool may
            // hand the same array to another caller.
            var result = resultSpan[..current].ToString();
            ArrayPool<char>.Shared.Return(buffer);
            return result;
        }
    }
}
