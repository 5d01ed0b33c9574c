/*
 * Creates one KuromojiTokenizer and passes that same instance to both
 * MorphologicalAnalysisTokenizer and YomiganaConverter, so the two global entry points share one
 * tokenizer and its state.
 */
namespace Cydevex.Extensions.MorphologicalAnalysis
{
    /// <summary>
    /// グローバル共有のKuromojiを提供します。
    /// </summary>
    public static class GlobalKuromoji
    {
        /// <summary>
        /// Kuromojiを使用します。
        /// </summary>
        public static void UseKuromoji()
        {
            var kuromojiTokenizer = new KuromojiTokenizer();
            MorphologicalAnalysisTokenizer.Initialize(kuromojiTokenizer);
            YomiganaConverter.Initialize(kuromojiTokenizer);
        }
    }
}
