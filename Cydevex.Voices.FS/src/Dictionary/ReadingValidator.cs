/*
 * Checks a reading: it must be non-empty and come back unchanged from
 * FineSpeechReading.FixReading, giving one message or none.
 */
namespace Cydevex.Voices.FS.Dictionary;

/// <summary>
/// ユーザー辞書に登録する読みの検証
/// </summary>
public static class ReadingValidator
{
    /// <summary>
    /// 誤りの一覧を返す。誤りがなければ空。読みに使えるのは全角カタカナ、長音、アクセント（’）、区切り（＿）。
    /// </summary>
    public static IReadOnlyList<string> Validate(string? value)
    {
        if (string.IsNullOrEmpty(value)) return ["読みが入力されていません。"];
        // Any character that FixReading would change or drop fails the reading.
        if (FineSpeechReading.FixReading(value) != value) return ["読みには全角カタカナ、ー、’、＿のみ使用できます。"];
        return [];
    }
}
