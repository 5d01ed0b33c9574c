/*
 * Adapts Lucene.Net's JapaneseTokenizer to ITokenizer, turning a string segment into KuromojiToken
 * values and, if requested, into groups. Each instance reuses one segment reader and one Lucene
 * tokenizer across calls. Each enumeration therefore re-points the reader and resets the
 * tokenizer, and because Tokenize is an iterator, that setup runs on the first MoveNext.
 */
using Lucene.Net.Analysis.Ja;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.MorphologicalAnalysis.Helper;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tokenizers;
using Cydevex.Extensions.Text.Tokens;
using System.Collections.Generic;
using System.IO;

namespace Cydevex.Extensions.MorphologicalAnalysis.Tokenize
{
    public sealed class KuromojiTokenizer : ITokenizer
    {
        private readonly ReusableStringSegmentReader _reusableStringSegmentReader;
        private readonly JapaneseTokenizer _japaneseTokenizer;
        private readonly TokenGroupingMethod _groupingMethod;

        public KuromojiTokenizer(TokenGroupingMethod groupingMethod = TokenGroupingMethod.None)
        {
            _reusableStringSegmentReader ??= new ReusableStringSegmentReader();
            // The tokenizer starts with an empty reader and gets its real input per call. It has
            // no user dictionary, punctuation is kept, and normal mode applies.
            _japaneseTokenizer ??= new JapaneseTokenizer(TextReader.Null, null, false, JapaneseTokenizerMode.NORMAL);
            _groupingMethod = groupingMethod;
        }

        public IEnumerable<IToken> Tokenize(in StringSegment stringSegment)
        {
            var token = Tokenize(stringSegment, _reusableStringSegmentReader, _japaneseTokenizer);
            // With None, the raw tokens pass through unchanged; with any other method, they are
            // grouped lazily.
            return _groupingMethod == TokenGroupingMethod.None ? token : token.Grouping(_groupingMethod);
        }

        public static IEnumerable<KuromojiToken> Tokenize(StringSegment text, ReusableStringSegmentReader reusableStringSegmentReader, JapaneseTokenizer tokenizer)
        {
            reusableStringSegmentReader.SetStringSegment(text);
            tokenizer.Reset(); // 複数CreateTokenStreamの時これが必要
            ((Lucene.Net.Analysis.TokenStream)tokenizer).Reset(); // 恐らく正しいTokenizerの再利用コード
            tokenizer.SetReader(reusableStringSegmentReader);
            ((Lucene.Net.Analysis.TokenStream)tokenizer).Reset(); 
            while (((Lucene.Net.Analysis.TokenStream)tokenizer).IncrementToken())
            {
                // These values describe the current token only, so they are captured before the
                // next IncrementToken overwrites them.
                var token = tokenizer.GetStringSegment(text);
                var reading = tokenizer.GetReading();
                var pos = tokenizer.GetPartOfSpeech();
                var isStop = tokenizer.IsStopTag();
                yield return new KuromojiToken(token, reading, pos, isStop);
            }
        }
    }
}
