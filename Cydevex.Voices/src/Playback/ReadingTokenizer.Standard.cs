/*
 * Splits reading text into ReadingToken pieces through stages that each map one token to a
 * sequence, so callers can chain them with SelectMany as TokenizeUrlPattern does. Most stages pass
 * tag tokens and already-matched pattern tokens through whole, so text claimed by an earlier stage
 * is not cut again. The instance part joins every registered tag pattern into one regex and turns
 * its matches into tag tokens. The Japanese length stage uses Kuromoji morphological analysis and
 * packs phrase groups into pieces of similar size.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lucene.Net.Analysis.Ja;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.MorphologicalAnalysis;
using Cydevex.Extensions.MorphologicalAnalysis.Tokenize;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.TextFinders;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Setting;
using System.Text;
using Cydevex.Extensions.Text.Tags;
using ITag = Cydevex.Extensions.Text.Tags.ITag;

namespace Cydevex.Voices.Playback;

[Logging("StaticLogger", "_logger")]
public sealed partial class ReadingTokenizer
{
    #region Standard

    /// <summary>
    /// A null token passes both guards and reaches the token! dereference below.
    /// </summary>
    public static IEnumerable<ReadingToken> TokenizeAsciiByEnglishEndOfLine(ReadingToken token)
    {
        if (token is not null and { InnerToken: ITagToken })
        {
            yield return token;
            yield break;
        }

        if (token is not null and { InnerToken: IPatternMatchToken { Matched: true } })
        {
            yield return token;
            yield break;
        }

        foreach (var tokenStr in TextFinders.EnglishEndOfLineFinder.Cut(token!.StringSegment, false, true, true))
        {
            yield return new(tokenStr);
        }
    }

    public static IEnumerable<ReadingToken> TokenizeAsciiBreak(ReadingToken token)
    {
        if (token is not null and { InnerToken: ITagToken })
        {
            yield return token;
            yield break;
        }

        if (token is not null and { InnerToken: IPatternMatchToken { Matched: true } })
        {
            yield return token;
            yield break;
        }

        // Locked tokens are kept whole here, while the end-of-line stages have no such check.
        if (token is not null and { Locked: true })
        {
            yield return token;
            yield break;
        }

        foreach (var tokenStr in TextFinders.EnglishBreakOfSentenceFinder.Tokenize(token!.StringSegment, false))
        {
            if (tokenStr.Matched)
            {
                yield return new(tokenStr);
            }
            else
            {
                yield return new(tokenStr);
            }
        }
    }

    public static IEnumerable<ReadingToken> TokenizeAsciiByLength(ReadingToken token, int limit)
    {
        if (token is not null and { InnerToken: ITagToken })
        {
            yield return token;
            yield break;
        }

        if (token is not null and { InnerToken: IPatternMatchToken { Matched: true } })
        {
            yield return token;
            yield break;
        }

        if (token is not null and { Locked: true })
        {
            yield return token;
            yield break;
        }

        // Only tokens at least limit long are cut; with limit 100, a 99-character token is
        // returned unchanged and a 100-character one is cut.
        if (token!.StringSegment.Length < limit)
        {
            yield return token;
            yield break;
        }

        // The finder gets half the limit, so limit 100 gives 50, and every piece is flagged
        // IsEnglishLengthLimit.
        var textFinder = TextFinders.EnglishSpaceAfterLengthFinder(limit / 2);
        foreach (var tokenStr in textFinder.Cut(token.StringSegment, false, true, false))
        {
            yield return new(tokenStr) { IsEnglishLengthLimit = true };
        }
    }
    #endregion Standard

    #region Tagging

    /// <summary>
    /// Tags supply both the combined pattern and, per match, the tag that claims it.
    /// </summary>
    readonly ITagRegistry _registry;
    readonly IOptionsMonitor<VoiceOption> _setting;

    public ReadingTokenizer(ITagRegistry registry, IOptionsMonitor<VoiceOption> setting)
    {
        _registry = registry;
        _setting = setting;
        // Each pattern is wrapped in a non-capturing group and joined with |, so patterns a and b
        // give (?:a)|(?:b); it is built once here, so later changes to the registry are not seen
        // by this finder.
        _tagRegexTextFinder = new(_registry.Tags.Select(static x => x.Pattern).Select(static p => $"(?:{p})").JoinString("|"));
    }

    readonly RegexTextFinder _tagRegexTextFinder;
    /// <summary>
    /// Matched spans become tag tokens when some registry tag claims them; otherwise the matched
    /// pattern token is kept, as is the text between matches.
    /// </summary>
    public IEnumerable<ReadingToken> TokenizeTag(ReadingToken token)
    {
        return _tagRegexTextFinder.Tokenize(token.StringSegment, false).Select(patternMatchToken =>
        {
            if (patternMatchToken.Matched)
            {
                if (FindTagToken(patternMatchToken) is {} tagToken)
                {
                    return new ReadingToken(tagToken);
                }
            }
            return new ReadingToken(patternMatchToken);
        });
    }

    /// <summary>
    /// Returns the token of the first tag in registry order whose own pattern matches at index 0 of
    /// the matched text, so when two tags both fit, the earlier registered one wins; null if none
    /// does.
    /// </summary>
    private IToken? FindTagToken(PatternMatchToken<Regex> patternMatchToken)
    {
        if (_registry.Tags.FirstOrDefault(x =>
            {
                foreach (var valueMatch in Regex.EnumerateMatches(patternMatchToken.StringSegment.AsSpan(), x.Pattern))
                {
                    // A match must start the segment, but it need not span all of it.
                    if (valueMatch.Index == 0)
                    {
                        return true;
                    }
                }
                return false;
            })?.ToToken(patternMatchToken.StringSegment) is { } tagInnerToken)
        {
            return tagInnerToken;
        }
        return null;
    }
    #endregion Tag Tokenize

    #region Paragraph

    /// <summary>
    /// Every token this returns is marked TokenizedByBlock; a tag token is marked in place rather
    /// than copied.
    /// </summary>
    public static IEnumerable<ReadingToken> TokenizeBlock(ReadingToken token)
    {
        if (token.InnerToken is ITagToken)
        {
            token.TokenizedByBlock = true;
            yield return token;
            yield break;
        }

        foreach (var tokenStr in TextFinders.ContinuedNewLineFinder.Cut(token.StringSegment, false, true, true))
        {
            yield return new(tokenStr) { TokenizedByBlock = true };
        }
    }

    /// <summary>
    /// Only the first 40 characters are checked, and int.Min keeps shorter tokens in range; a
    /// 200-character token whose Japanese starts at character 50 gives false.
    /// </summary>
    public static bool ContainsJapanese(ReadingToken token)
    {
        if (token.InnerToken is ITagToken)
            return false;
        return RegexPatterns.JapaneseRegex().IsMatch(
            token.StringSegment.AsSpan(
                0,
                int.Min(token.StringSegment.AsSpan().Length, 40)
            )
        );
    }

    /// <summary>
    /// Compares the UTF-8 byte count with the UTF-16 length times ratio: with ratio 1.5, ten ASCII
    /// characters give 10 bytes against 15, so false, while ten hiragana give 30 bytes, so true.
    /// </summary>
    public static bool IsMultiByteText(ReadingToken token, double ratio)
    {
        if (token.InnerToken is ITagToken)
            return false;
        var charCount = token.StringSegment.Length;
        var byteLength = Encoding.UTF8.GetByteCount(token.StringSegment.AsSpan());
        return byteLength > charCount * ratio;
    }

    /// <summary>
    /// Cuts after Japanese and English line ends alike, so mixed text splits at either kind.
    /// </summary>
    public static IEnumerable<ReadingToken> TokenizeEolMultiLang(ReadingToken token)
    {
        // Unlike the single-language stages, this and TokenizeNewline have no pass-through for tag
        // or matched tokens.
        foreach (var tokenStr in new ITextFinder[] { TextFinders.JapaneseEndOfLineFinder, TextFinders.EnglishEndOfLineFinder }.Cut(token.StringSegment, false, true, true))
        {
            yield return new(tokenStr);
        }
    }

    public static IEnumerable<ReadingToken> TokenizeNewline(ReadingToken token)
    {
        foreach (var tokenStr in TextFinders.NewLineFinder.Cut(token.StringSegment, false, true, true))
        {
            yield return new(tokenStr);
        }
    }

    #endregion Paragraph

    #region Japanese

    public static IEnumerable<ReadingToken> TokenizeJapaneseEndOfLine(ReadingToken token)
    {
        if (token is not null and { InnerToken: ITagToken })
        {
            yield return token;
            yield break;
        }

        if (token is not null and { InnerToken: IPatternMatchToken { Matched: true } })
        {
            yield return token;
            yield break;
        }

        foreach (var tokenStr in TextFinders.JapaneseEndOfLineFinder.Cut(token!.StringSegment, false, true, true))
        {
            yield return new(tokenStr);
        }
    }

    public static IEnumerable<ReadingToken> TokenizeJapaneseReadBreak(ReadingToken token)
    {
        if (token is not null and { InnerToken: ITagToken })
        {
            yield return token;
            yield break;
        }

        if (token is not null and { InnerToken: IPatternMatchToken { Matched: true } })
        {
            yield return token;
            yield break;
        }

        foreach (var tokenStr in TextFinders.JapaneseBreakOfSentenceFinder.Cut(token!.StringSegment, false, true, true))
        {
            yield return new(tokenStr);
        }
    }

    /// <summary>
    /// Tokens shorter than lengthLimit pass through; longer ones are cut at phrase boundaries into
    /// pieces of about equal length.
    /// </summary>
    public static IEnumerable<ReadingToken> TokenizeJapaneseLength(ReadingToken token, int lengthLimit)
    {

        if (token is not null and { InnerToken: ITagToken })
        {
            yield return token;
            yield break;
        }

        if (token is not null and { InnerToken: IPatternMatchToken { Matched: true } })
        {
            yield return token;
            yield break;
        }

        if (token!.StringSegment.Length < lengthLimit)
        {
            yield return token;
            yield break;
        }

        var kuromojiTokenStream = Kuromoji.Tokenize(token.StringSegment, JapaneseTokenizerMode.NORMAL);
        var tokenArray = kuromojiTokenStream as IReadOnlyList<KuromojiToken> ?? kuromojiTokenStream.ToReadOnlyList();
        // The piece count and target size even out the cut: a total of 250 with limit 100 gives
        // ceil(2.5) = 3 pieces and a target of ceil(250 / 3) = 84, not pieces of 100, 100 and 50.
        var totalStringLength = Convert.ToDouble(tokenArray.Sum(x => x.StringSegment.Length));
        var tokenLengthLimit = Convert.ToInt32(Math.Ceiling(totalStringLength / lengthLimit));
        var tokenDivision = Convert.ToInt32(Math.Ceiling(totalStringLength / tokenLengthLimit));

        // Grouping merges morphemes into phrase-like groups, so the cuts below never fall inside a
        // group.
        var groupedTokens = tokenArray.Grouping(TokenGroupingMethod.Bunsetu | TokenGroupingMethod.Shuushi | TokenGroupingMethod.Nonindependent | TokenGroupingMethod.Combining);
        GroupedKuromojiToken? groupedToken = null;

        foreach (var kuromojiToken in groupedTokens)
        {
            if (groupedToken == null)
            {
                groupedToken = kuromojiToken;
            }
            else if (groupedToken.Length + kuromojiToken.Length > tokenDivision)
            {
                yield return new(groupedToken);
                groupedToken = kuromojiToken;
            }
            else
            {
                // Both groups' items are copied into one new array, and the merged group takes its
                // End from the right-hand group.
                var left = groupedToken.Items.Span;
                var right = kuromojiToken.Items.Span;
                var mergeIndex = 0;
                var newItems = new KuromojiToken[left.Length + right.Length];
                left.CopyTo(newItems.AsSpan().Slice(mergeIndex, left.Length));
                mergeIndex += left.Length;
                right.CopyTo(newItems.AsSpan().Slice(mergeIndex, right.Length));
                mergeIndex += right.Length;
                groupedToken = new(newItems.AsMemory(), kuromojiToken.End);
            }
        }
        // Emits the last piece still being built; if analysis yields no groups, nothing is
        // returned.
        if (groupedToken != null)
        {
            yield return new(groupedToken);
        }
    }

    #endregion Japanese


    #region Loose Match

    /// <summary>
    /// The order is HTTP, then FTP, then mail; text matched by an earlier finder arrives as a
    /// matched pattern token, so later finders skip it.
    /// </summary>
    public static IEnumerable<ReadingToken> TokenizeUrlPattern(ReadingToken token) =>
        new[] { token }.SelectMany(TokenizeHttp).SelectMany(TokenizeFtp).SelectMany(TokenizeMail);

    /// <summary>
    /// Tokenize keeps URL matches as matched pattern tokens, which the other stages then leave
    /// whole.
    /// </summary>
    public static IEnumerable<ReadingToken> TokenizeHttp(ReadingToken token)
    {
        if (token is not null and { InnerToken: ITagToken })
        {
            yield return token;
            yield break;
        }

        if (token is not null and { InnerToken: IPatternMatchToken { Matched: true } })
        {
            yield return token;
            yield break;
        }

        foreach (var tokenStr in TextFinders.HttpFinder.Tokenize(token!.StringSegment, false))
        {
            yield return new(tokenStr);
        }
    }

    public static IEnumerable<ReadingToken> TokenizeFtp(ReadingToken token)
    {
        if (token is not null and { InnerToken: ITagToken })
        {
            yield return token;
            yield break;
        }

        if (token is not null and { InnerToken: IPatternMatchToken { Matched: true } })
        {
            yield return token;
            yield break;
        }

        foreach (var tokenStr in TextFinders.FtpFinder.Tokenize(token!.StringSegment, false))
        {
            yield return new(tokenStr);
        }
    }

    public static IEnumerable<ReadingToken> TokenizeMail(ReadingToken token)
    {
        if (token is not null and { InnerToken: ITagToken })
        {
            yield return token;
            yield break;
        }

        if (token is not null and { InnerToken: IPatternMatchToken { Matched: true } })
        {
            yield return token;
            yield break;
        }

        foreach (var tokenStr in TextFinders.MailFinder.Tokenize(token!.StringSegment, false))
        {
            yield return new(tokenStr);
        }
    }
    #endregion
}
