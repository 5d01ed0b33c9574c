/*
 * Normalises word and reading text for HitVoice by chaining KanaEx conversions through Pipe.
 * Readings are widened, turned into katakana and then filtered down to katakana ranges plus four
 * signs. GetHitVoiceSymHalf narrows text back and swaps those signs for their half-width forms.
 */
using Cydevex.Extensions;
using Cydevex.Extensions.Text;

namespace Cydevex.Voices.HitVoice.Dictionary;

public static class HitVoiceDicStrConv
{
    /// <summary>
    /// Signs a reading may keep besides katakana; ConvertSignsToHalf maps each of them to a
    /// half-width form.
    /// </summary>
    private static readonly char[] HitVoiceSignsWide = new[]{
        '’',
        'ー',
        '｜',
        '／'
    };


    public static string GetHitVoiceWordWide(string wordHalf) => wordHalf
        .Pipe(KanaEx.ToZenkaku)
        .Pipe(KanaEx.ToZenkakuKana)
        .Pipe(KanaEx.ToPadding);

    /// <summary>
    /// ファイルから読んだ文字列を、ユーザー辞書仕様に整える
    /// （カタカナ化し、使えない文字を排除）
    /// </summary>
    /// <param name="reading">ファイル読み込み済み文字列</param>
    /// <returns>ユーザー辞書読み情報として使える文字列</returns>
    public static string GetHitVoiceReading(string reading) => reading
        .Pipe(KanaEx.ToZenkaku)
        .Pipe(KanaEx.ToZenkakuKana)
        .Pipe(KanaEx.ToPadding)
        .Pipe(KanaEx.ToKatakana)
        .ToCharArray()
        .Where(a => IsHitVoiceReadingChar(a))
        .ToArray()
        .Pipe(val => new string(val));

    // HITVoiceに直接渡す際は半角にする
    public static string GetHitVoiceSymHalf(string wideRead) => wideRead
        .Pipe(KanaEx.ToHankaku)
        .Pipe(KanaEx.ToHankakuKana)
        .Pipe(ConvertSignsToHalf);

    /// <summary>
    /// カタカナと読み用記号のみ
    /// </summary>
    /// <returns></returns>
    private static bool IsHitVoiceReadingChar(char ch)
    {
        // The ー sign already lies inside this block.
        var is_kanas1 = (0x30A0 <= ch && ch <= 0x30FF); //カタカナ（全角）
        var is_ext1 = (0x31F0 <= ch && ch <= 0x31FF); //カタカナ音声拡張（全角）
        var is_sign = (0x3099 <= ch && ch <= 0x309C); // 濁点・半濁点
        var is_subset = HitVoiceSignsWide.Contains(ch);

        // A character passing any test is kept: ア passes the first one, while a kanji or an ASCII
        // letter fails all four and is removed.
        return is_kanas1 | is_ext1 | is_sign | is_subset;
    }

    /// <summary>
    /// Each sign is replaced in its own pass; all other characters pass through unchanged.
    /// </summary>
    private static string ConvertSignsToHalf(string str) => str
        .Replace("’", "'")
        .Replace("ー", "ｰ")
        .Replace("｜", "|")
        .Replace("／", "/");

    private static string ConvertSignsToWide(string str) => str
        .Replace("'", "’")
        .Replace("ｰ", "ー")
        .Replace("|", "｜")
        .Replace("/", "／");
}
