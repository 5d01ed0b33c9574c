/*
 * Splits a katakana reading into units, each one large kana followed by any small kana and an
 * optional ’, with ｜ and ／ as units of their own. It also checks that a whole reading is made only
 * of such units.
 */
using System.Text.RegularExpressions;

namespace Cydevex.Voices.HitVoice.Dictionary;

public static class HitVoiceDicPattern
{
    // 大文字カナがヘッダ部となる (拗音・促音・清濁など)
    private static readonly string largeKanaSet = "[アイウエオカガキギクグケゲコゴサザシジスズセゼソゾタダチヂツヅテデトドナニヌネノハバパヒビピフブプヘベペホボポマミムメモヤユヨラリルレロワヰヱヲンヴー]";
    // 小文字カナ後置
    private static readonly string smallKanaSet = "[ァィゥェォッャュョヮヵヶ]";

    /// <summary>
    /// 読みの区切り用
    /// </summary>
    private static readonly string splitPtn = $"((?:{largeKanaSet}{smallKanaSet}*’?)|(?:[｜／]))";
    private static readonly Regex splitRegex = new Regex(splitPtn, RegexOptions.Compiled);

    /// <summary>
    /// The capturing group keeps matched units in the Split output; the filter drops empty and
    /// leftover pieces, so "キャット" gives "キャッ", "ト".
    /// </summary>
    public static IList<string> Split(string value) => splitRegex.Split(value).Where(s => splitRegex.IsMatch(s)).ToList();

    /// <summary>
    /// 読みのチェック用
    /// </summary>
    private static readonly string checkPtn = $"\\A((?:{largeKanaSet}{smallKanaSet}*’?)|(?:[｜／]))+\\z";
    /// <summary>
    /// The anchors cover the whole string, so a leading small kana or any other character fails the
    /// check.
    /// </summary>
    private static readonly Regex checkRegex = new Regex(checkPtn, RegexOptions.Compiled);
    /// <summary>
    /// 区切りができているかどうか調査
    /// </summary>
    /// <param name="value">読み</param>
    /// <returns>是非</returns>
    public static bool IsMatch(string value) => checkRegex.IsMatch(value);
}
