/*
 * Offers two formatters with the same (surface, reading) signature: one returns only the reading,
 * the other puts the reading in 《》 after the surface.
 */
using System;

namespace Cydevex.Extensions.MorphologicalAnalysis.Option
{
    public static class ToReadingFormatter
    {
        private static string ReadingFormatImpl(string orig, string yomi)
        {
            return yomi;
        }

        private static string AozoraFormatImpl(string orig, string yomi)
        {
            // For example, ("漢字", "かんじ") gives "漢字《かんじ》".
            return $"{orig}《{yomi}》";
        }

        public static Func<string, string, string> ReadingFormat { get; } = ReadingFormatImpl;

        public static Func<string, string, string> AozoraFormat { get; } = AozoraFormatImpl;
    }
}
