/*
 * Splits a StringSegment into morphological tokens with one Lucene JapaneseTokenizer that the
 * instance keeps and re-targets on every call. TokenizeCore points a reusable reader at the
 * segment, resets the tokenizer onto it, and packs each token's subsegment, reading, part of
 * speech and stop-tag flag into a KuromojiToken. The generic and non-generic Tokenize share that
 * sequence, and ToReading maps it to yomigana. The reader and tokenizer are shared fields and the
 * sequence is lazy, so each result should be enumerated fully before the next call starts.
 */
using Lucene.Net.Analysis.Ja;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tokenizers;
using Cydevex.Extensions.Text.Tokens;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
    /// <summary>
    /// Kuromojiを使用して文章(<see cref="StringSegment"/>)のトークン化を行います。
    /// </summary>
    public sealed class KuromojiTokenizer : ITokenizer<IMorphologicalAnalysisToken>, ITokenizer, IMorphologicalAnalyser, IYomiganaConverter
    {
        private readonly ReusableStringSegmentReader _reusableStringSegmentReader;
        private readonly JapaneseTokenizer _japaneseTokenizer;

        /// <summary>
        /// 新しいインスタンスを作成します。
        /// </summary>
        public KuromojiTokenizer()
        {
            _reusableStringSegmentReader ??= new ReusableStringSegmentReader();
            // No user dictionary, punctuation kept as tokens, and NORMAL mode, which does not
            // split compounds as search mode does; the empty reader is replaced in TokenizeCore
            // before any token is read.
            _japaneseTokenizer ??= new JapaneseTokenizer(System.IO.TextReader.Null, null, false, JapaneseTokenizerMode.NORMAL);
        }

        /// <summary>
        /// 渡された文章(<paramref name="stringSegment"/>)をトークン化します。
        /// </summary>
        /// <param name="stringSegment">トークン化する文章。</param>
        public IEnumerable<IMorphologicalAnalysisToken> Tokenize(in StringSegment stringSegment)
        {
            return TokenizeCore(stringSegment);
        }

        IEnumerable<IToken> ITokenizer.Tokenize(in StringSegment stringSegment)
        {
            return Tokenize(stringSegment);
        }

        /// <summary>
        /// 渡された文章(<paramref name="stringSegment"/>)をひらがなに変換します。
        /// </summary>
        /// <param name="stringSegment">変換する文章。</param>
        /// <param name="options">ひらがなに変換するオプション。</param>
        public string ToReading(in StringSegment stringSegment, YomiganaConversionOptions options)
        {
            // Select is lazy, so tokenization only happens when the resulting list is enumerated.
            var list = Tokenize(stringSegment).Select(t => t.ToYomigana(options));
            return Utility.JoinYomigana(stringSegment, list, options.JoinSeparator);
        }

        private IEnumerable<IMorphologicalAnalysisToken> TokenizeCore(StringSegment stringSegment)
        {
            _reusableStringSegmentReader.SetStringSegment(stringSegment);
            // Reset before SetReader releases the previous input, which Lucene requires before it
            // accepts a new reader; the Reset after SetReader makes the new reader current for
            // IncrementToken.
            _japaneseTokenizer.Reset();
            _japaneseTokenizer.Reset();
            _japaneseTokenizer.SetReader(_reusableStringSegmentReader);
            _japaneseTokenizer.Reset();

            // Each IncrementToken moves the attributes to the next token, so all four values are
            // read before the next iteration overwrites them.
            while (_japaneseTokenizer.IncrementToken())
            {
                var s = _japaneseTokenizer.GetStringSegment(stringSegment);
                var reading = _japaneseTokenizer.GetReading();
                var pos = _japaneseTokenizer.GetPartOfSpeech();
                var isStopTag = _japaneseTokenizer.IsStopTag();
                yield return new KuromojiToken(s, reading, pos, isStopTag);
            }
        }
    }
}
