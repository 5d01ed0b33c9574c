using Cydevex.Extensions.Text;

namespace Cydevex.Voices.FS.Dictionary;

/// <summary>
/// ユーザー辞書に登録する表記・読みの正規化
/// </summary>
public static class FsUserDicConverter
{
    /// <summary>
    /// 前後の空白を除き、全角にそろえる。
    /// </summary>
    public static string ConvertWord(string value) => value.Trim().ToZenkaku();

    /// <summary>
    /// 全角カタカナにそろえ、読みに使えない文字を除く。
    /// </summary>
    public static string ConvertReading(string value) => FineSpeechReading.FixReading(value);
}
