/*
 * Provides extension methods that split a string or StringSegment into PatternMatchToken values by
 * picking a finder for the kind of pattern given and calling its Tokenize with the segment and
 * false. String overloads wrap the whole string in a StringSegment and call the matching
 * StringSegment overload, which builds the finder. Text patterns default to culture-sensitive
 * InvariantCulture comparison. Regex patterns may be given as text, as a Regex, or through a
 * provider converted to either.
 */
using Cydevex.Extensions.Text.TextFinders;
using Cydevex.Extensions.Text.Tokens;
using System.Text.RegularExpressions;

namespace Cydevex.Extensions.Text.Tokenizers;

public static class TokenizerExtension
{
    #region string
    
    /// <summary>
    /// Wrapping the whole string gives a segment at offset 0 covering every character.
    /// </summary>
    public static IEnumerable<PatternMatchToken<string>> Tokenize(this string s, string pattern, StringComparison stringComparison = StringComparison.InvariantCulture)
        => new Microsoft.Extensions.Primitives.StringSegment(s).Tokenize(pattern, stringComparison);
    
    /// <summary>
    /// A single text pattern goes to StringTextFinder, with tokens typed by string.
    /// </summary>
    public static IEnumerable<PatternMatchToken<string>> Tokenize(this scoped in Microsoft.Extensions.Primitives.StringSegment stringSegment, string pattern, StringComparison stringComparison = StringComparison.InvariantCulture)
        => new StringTextFinder(pattern, stringComparison).Tokenize(stringSegment, false);
    
    public static IEnumerable<PatternMatchToken<string>> Tokenize(this string s, IReadOnlyList<string> patterns, StringComparison stringComparison = StringComparison.InvariantCulture)
        => new Microsoft.Extensions.Primitives.StringSegment(s).Tokenize(patterns, stringComparison);
    
    /// <summary>
    /// All text patterns go together into one StringListTextFinder.
    /// </summary>
    public static IEnumerable<PatternMatchToken<string>> Tokenize(this scoped in Microsoft.Extensions.Primitives.StringSegment stringSegment, IReadOnlyList<string> patterns, StringComparison stringComparison = StringComparison.InvariantCulture)
        => new StringListTextFinder(patterns, stringComparison).Tokenize(stringSegment, false);
    
    public static IEnumerable<PatternMatchToken<T>> Tokenize<T>(this string s, IReadOnlyList<T> patterns, Func<T, string> func, StringComparison stringComparison = StringComparison.InvariantCulture)
        => new Microsoft.Extensions.Primitives.StringSegment(s).Tokenize(patterns, func, stringComparison);
    
    /// <summary>
    /// Items of any type go to ConvertListTextFinder with func as the converter, so when several
    /// items match at the same start, the one earlier in the list wins.
    /// </summary>
    public static IEnumerable<PatternMatchToken<T>> Tokenize<T>(this scoped in Microsoft.Extensions.Primitives.StringSegment stringSegment, IReadOnlyList<T> patterns, Func<T, string> func, StringComparison stringComparison = StringComparison.InvariantCulture)
        => new ConvertListTextFinder<T>(patterns, func, stringComparison).Tokenize(stringSegment, false);
    
    #endregion

    #region Regex

    public static IEnumerable<PatternMatchToken<Regex>> TokenizeRegex(this string s, string regex)
        => new Microsoft.Extensions.Primitives.StringSegment(s).TokenizeRegex(regex);

    /// <summary>
    /// Regex text and Regex instances both go to RegexTextFinder, with tokens typed by Regex.
    /// </summary>
    public static IEnumerable<PatternMatchToken<Regex>> TokenizeRegex(this scoped in Microsoft.Extensions.Primitives.StringSegment stringSegment, string regex)
        => new RegexTextFinder(regex).Tokenize(stringSegment, false);

    public static IEnumerable<PatternMatchToken<Regex>> TokenizeRegex(this string s, Regex regex)
        => new Microsoft.Extensions.Primitives.StringSegment(s).TokenizeRegex(regex);

    public static IEnumerable<PatternMatchToken<Regex>> TokenizeRegex(this scoped in Microsoft.Extensions.Primitives.StringSegment stringSegment, Regex regex)
        => new RegexTextFinder(regex).Tokenize(stringSegment, false);

    /// <summary>
    /// Provider overloads exist only for StringSegment; here the converter gives pattern text,
    /// which RegexProviderTextFinder turns into a Regex with ExplicitCapture and Compiled.
    /// </summary>
    public static IEnumerable<PatternMatchToken<T>> TokenizeRegexProvider<T>(this scoped in Microsoft.Extensions.Primitives.StringSegment stringSegment, T provider, Func<T, string> converter)
        => new RegexProviderTextFinder<T>(provider, converter).Tokenize(stringSegment, false);
    
    /// <summary>
    /// Here the converter supplies the Regex itself, whose pattern text and options each search
    /// reuses.
    /// </summary>
    public static IEnumerable<PatternMatchToken<T>> TokenizeRegexProvider<T>(this scoped in Microsoft.Extensions.Primitives.StringSegment stringSegment, T provider, Func<T, Regex> converter)
        => new RegexProviderTextFinder<T>(provider, converter).Tokenize(stringSegment, false);

    #endregion
}
