/*
 * Exposes ready-made RegexTextFinder instances: the static properties are built once during type
 * initialization from patterns supplied by RegexPatterns and shared by every caller, while the
 * length-based finder is built fresh on each call.
 */
using System.Text.RegularExpressions;

namespace Cydevex.Extensions.Text.TextFinders;

public static class TextFinders
{
    /// <summary>
    /// For length 3 the interpolation produces the pattern (?:.{3} ), which matches any three
    /// non-newline characters followed by a space. Because the Regex constructor of RegexTextFinder
    /// keeps the given options, Multiline is not added.
    /// </summary>
    public static RegexTextFinder EnglishSpaceAfterLengthFinder(int length)
    {
        return new RegexTextFinder(new Regex($"(?:.{{{length}}} )", RegexOptions.ExplicitCapture | RegexOptions.Compiled));
    }
    
    public static RegexTextFinder HttpFinder {get;} = new(RegexPatterns.HttpRegex());
    
    public static RegexTextFinder FtpFinder {get;} = new(RegexPatterns.FtpRegex());
    
    public static RegexTextFinder MailFinder {get;} = new(RegexPatterns.MailRegex());
    
    public static RegexTextFinder ContinuedNewLineFinder {get;} = new(RegexPatterns.ContinuedNewLineRegex());

    public static RegexTextFinder NewLineFinder {get;} = new(RegexPatterns.NewLineRegex());
    
    public static RegexTextFinder JapaneseEndOfLineFinder { get; } = new(RegexPatterns.JapaneseEndOfLineRegex());

    public static RegexTextFinder JapaneseEndOfSentenceFinder { get; } = new(RegexPatterns.JapaneseEndOfSentenceRegex());

    public static RegexTextFinder JapaneseBreakOfSentenceFinder { get; } = new(RegexPatterns.JapaneseBreakOfSentenceRegex());
    
    public static RegexTextFinder EnglishEndOfLineFinder { get; } = new(RegexPatterns.EnglishEndOfLineRegex());

    public static RegexTextFinder EnglishEndOfSentenceFinder { get; } = new(RegexPatterns.EnglishEndOfSentenceRegex());

    public static RegexTextFinder EnglishBreakOfSentenceFinder { get; } = new(RegexPatterns.EnglishBreakOfSentenceRegex());
}
