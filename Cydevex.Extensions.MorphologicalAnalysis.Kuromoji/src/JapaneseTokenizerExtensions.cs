/*
 * Reads the attributes of the token a JapaneseTokenizer currently stands on, so it is meant to be
 * called after each successful IncrementToken. The offset helper maps the token back onto the
 * caller's StringSegment instead of copying text. The other helpers read the reading,
 * pronunciation and part-of-speech attributes, and IsStopTag compares the part of speech with the
 * analyzer's default stop tags.
 */
using Lucene.Net.Analysis.Ja;
using Lucene.Net.Analysis.Ja.TokenAttributes;
using Lucene.Net.Analysis.TokenAttributes;
using Microsoft.Extensions.Primitives;
using System;
using System.Linq;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
    /// <summary>
    /// <see cref="JapaneseTokenizer"/>の拡張メソッドです。
    /// </summary>
    internal static class JapaneseTokenizerExtensions
    {
        /// <summary>
        /// <see cref="StringSegment"/>を取得します。
        /// </summary>
        /// <param name="tokenizer">現在のトークナイザー。</param>
        /// <param name="source">トークン化する<see cref="StringSegment"/>。</param>
        public static StringSegment GetStringSegment(this JapaneseTokenizer tokenizer, StringSegment source)
        {
            // Offsets count characters from the start of the text the tokenizer read, so they
            // index correctly into source only when source is that same text; for a token spanning
            // offsets 0 to 2, the result is Subsegment(0, 2).
            var attr = tokenizer.GetAttribute<IOffsetAttribute>();
            return source.Subsegment(attr.StartOffset, attr.EndOffset - attr.StartOffset); ;
        }

        /// <summary>
        /// 読み仮名を取得します。
        /// </summary>
        /// <param name="tokenizer">現在のトークナイザー。</param>
        public static string GetReading(this JapaneseTokenizer tokenizer)
        {
            // The reading is returned as is, without the empty-string fallback that the
            // part-of-speech helpers apply.
            var attr = tokenizer.GetAttribute<IReadingAttribute>();
            return attr.GetReading();
        }

        /// <summary>
        /// 発音を取得します。
        /// </summary>
        /// <param name="tokenizer">現在のトークナイザー。</param>
        public static string GetPronunciation(this JapaneseTokenizer tokenizer)
        {
            var attr = tokenizer.GetAttribute<IReadingAttribute>();
            return attr.GetPronunciation();
        }

        /// <summary>
        /// 品詞を取得します。
        /// </summary>
        /// <param name="tokenizer">現在のトークナイザー。</param>
        public static string GetPartOfSpeech(this JapaneseTokenizer tokenizer)
        {
            var attr = tokenizer.GetAttribute<IPartOfSpeechAttribute>();
            // A missing part of speech becomes an empty string, so callers never receive null
            // here.
            return attr.GetPartOfSpeech() ?? "";
        }

        /// <summary>
        /// <paramref name="tokenizer"/>のトークンの品詞が<see cref="JapaneseAnalyzer"/>の既定のストップタグに含まれるか。
        /// </summary>
        /// <param name="tokenizer">現在のトークナイザー。</param>
        public static bool IsStopTag(this JapaneseTokenizer tokenizer)
        {
            var attr = tokenizer.GetAttribute<IPartOfSpeechAttribute>();
            // The default stop-tag set is fetched on every call and matched against the whole
            // part-of-speech string, so only an exact full tag counts, not a prefix of it.
            var stopTags = JapaneseAnalyzer.GetDefaultStopTags();
            var pos = attr.GetPartOfSpeech() ?? "";
            return stopTags.Contains(pos);
        }
    }
}
