using System.Text.RegularExpressions;

namespace Cydevex.Extensions.Text;

/// <summary>
/// Source-generated patterns shared by the text finders and the validators.
/// </summary>
public static partial class RegexPatterns
{
    [GeneratedRegex(@"https?://[-\w!?/+*~;.,&@#$%()'=:\[\]]+", RegexOptions.ExplicitCapture)]
    public static partial Regex HttpRegex();

    [GeneratedRegex(@"ftps?://[-\w!?/+*~;.,&@#$%()'=:\[\]]+", RegexOptions.ExplicitCapture)]
    public static partial Regex FtpRegex();

    [GeneratedRegex(@"[\w.!#$%&'*+/=?^`{|}~-]+@[\w-]+(?:\.[\w-]+)+", RegexOptions.ExplicitCapture)]
    public static partial Regex MailRegex();

    /// <summary>
    /// 半角数字のみ10文字以上
    /// </summary>
    [GeneratedRegex(@"^[0-9]{10,}$", RegexOptions.ExplicitCapture)]
    public static partial Regex TelRegex();

    /// <summary>
    /// Two or more line breaks in a row; "\r\n" counts as one.
    /// </summary>
    [GeneratedRegex(@"(?:\r\n|\r|\n){2,}", RegexOptions.ExplicitCapture)]
    public static partial Regex ContinuedNewLineRegex();

    [GeneratedRegex(@"\r\n|\r|\n", RegexOptions.ExplicitCapture)]
    public static partial Regex NewLineRegex();

    /// <summary>
    /// Hiragana, katakana or kanji.
    /// </summary>
    [GeneratedRegex(@"[\p{IsHiragana}\p{IsKatakana}\p{IsCJKUnifiedIdeographs}々〆ヵヶ]", RegexOptions.ExplicitCapture)]
    public static partial Regex JapaneseRegex();

    /// <summary>
    /// A sentence end with its closing brackets and the line breaks after it, or a line break.
    /// </summary>
    [GeneratedRegex(@"[。．！？!?]+[」』）)】〕]*(?:\r\n|\r|\n)*|\r\n|\r|\n", RegexOptions.ExplicitCapture)]
    public static partial Regex JapaneseEndOfLineRegex();

    [GeneratedRegex(@"[。．！？!?]+[」』）)】〕]*", RegexOptions.ExplicitCapture)]
    public static partial Regex JapaneseEndOfSentenceRegex();

    [GeneratedRegex(@"[、，,]+", RegexOptions.ExplicitCapture)]
    public static partial Regex JapaneseBreakOfSentenceRegex();

    /// <summary>
    /// A period, question or exclamation mark followed by white space or the end, or a line
    /// break, so "3.14" is not split.
    /// </summary>
    [GeneratedRegex(@"[.!?]+[""')\]]*(?:[ \t]+|\r\n|\r|\n|$)|\r\n|\r|\n", RegexOptions.ExplicitCapture)]
    public static partial Regex EnglishEndOfLineRegex();

    [GeneratedRegex(@"[.!?]+[""')\]]*", RegexOptions.ExplicitCapture)]
    public static partial Regex EnglishEndOfSentenceRegex();

    [GeneratedRegex(@"[,;:]+[ \t]*", RegexOptions.ExplicitCapture)]
    public static partial Regex EnglishBreakOfSentenceRegex();
}
