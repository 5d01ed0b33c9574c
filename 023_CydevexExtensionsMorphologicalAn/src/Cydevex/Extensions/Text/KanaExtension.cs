namespace Cydevex.Extensions.Text;

public static class KanaExtension
{
    // ァ (U+30A1) to ヶ (U+30F6) and ぁ (U+3041) to ゖ (U+3096) are the same kana in the same order.
    private const char KatakanaFirst = 'ァ';
    private const char KatakanaLast = 'ヶ';
    private const char HiraganaFirst = 'ぁ';
    private const char HiraganaLast = 'ゖ';
    private const int Shift = KatakanaFirst - HiraganaFirst;

    /// <summary>
    /// Turns katakana into hiragana; ヷ to ヺ, ー and every other char stay as they are.
    /// </summary>
    public static string ToHiragana(this string self)
    {
        return string.Create(self.Length, self, static (span, source) =>
        {
            for (var i = 0; i < span.Length; i++)
            {
                var c = source[i];
                span[i] = c is >= KatakanaFirst and <= KatakanaLast ? (char)(c - Shift) : c;
            }
        });
    }

    /// <summary>
    /// Turns hiragana into katakana; every other char stays as it is.
    /// </summary>
    public static string ToKatakana(this string self)
    {
        return string.Create(self.Length, self, static (span, source) =>
        {
            for (var i = 0; i < span.Length; i++)
            {
                var c = source[i];
                span[i] = c is >= HiraganaFirst and <= HiraganaLast ? (char)(c + Shift) : c;
            }
        });
    }
}
