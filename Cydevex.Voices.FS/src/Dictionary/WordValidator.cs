/*
 * Rejects a word that is null, empty or only whitespace, or that holds any control character; at
 * most one message comes back.
 */
namespace Cydevex.Voices.FS.Dictionary;

/// <summary>
/// ユーザー辞書に登録する表記の検証
/// </summary>
public static class WordValidator
{
    /// <summary>
    /// 誤りの一覧を返す。誤りがなければ空。
    /// </summary>
    public static IReadOnlyList<string> Validate(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return ["表記が入力されていません。"];
        if (value.Any(char.IsControl)) return ["表記に制御文字が含まれています。"];
        return [];
    }
}
