/*
 * Wraps a text token for speech playback and classifies it once, at construction, by running regex
 * and text-finder checks on its string segment and caching the results in readonly fields. The
 * Tokenize methods split the token into smaller ReadingTokens by block, newline, language, break
 * or length, each handing the work to ReadingTokenizer. A tag token or a matched pattern token is
 * not split and comes back as a one-item sequence. TokenizedByBlock is the only field that can
 * change after construction, and IsEnglishLengthLimit can be set only in an object initializer.
 */
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.TextFinders;
using Cydevex.Extensions.Text.Tokens;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.MorphologicalAnalysis.Tokenize;
using System.Linq;

namespace Cydevex.Voices.Playback;

public sealed record ReadingToken
{
    public ReadingToken(IToken innerToken)
    {
        _innerToken = innerToken;
        // Locked is true only when the inner token is a pattern-match token whose Matched flag is
        // set, and that blocks all further splitting.
        this._locked = this.InnerToken is IPatternMatchToken { Matched: true };
        // Only the first 40 characters are tested, so a 100-character segment is judged by its
        // first 40; Math.Min keeps the span in range for shorter segments, and an empty segment
        // gives a zero-length span.
        this._isJapanese = RegexPatterns.JapaneseRegex().IsMatch(this.StringSegment.AsSpan(start: 0, length: Math.Min(this.StringSegment.AsSpan().Length, 40)));
        // Each EndsWith check looks only at how the segment ends; the match details in the out
        // parameters are discarded.
        this._isBlockEnd = TextFinders.ContinuedNewLineFinder.EndsWith(this.StringSegment, out _, out _);
        this._isEnfOfLine = TextFinders.NewLineFinder.EndsWith(this.StringSegment, out _, out _);
        this._isJapaneseEndOfSentence = TextFinders.JapaneseEndOfSentenceFinder.EndsWith(this.StringSegment, out _, out _);
        this._isJapaneseBreak = TextFinders.JapaneseBreakOfSentenceFinder.EndsWith(this.StringSegment, out _, out _);
        this._isKuromoji = this.InnerToken is IKuromojiToken;
        this._isEnglishEndOfSentence = TextFinders.EnglishEndOfSentenceFinder.EndsWith(this.StringSegment, out _, out _);
        this._isEnglishBreak = TextFinders.EnglishBreakOfSentenceFinder.EndsWith(this.StringSegment, out _, out _);
    }

    /// <summary>
    /// Wraps the raw segment in a new TextToken and then runs the same checks as the other
    /// constructor, except that the Japanese test reads the passed segment directly.
    /// </summary>
    public ReadingToken(StringSegment stringSegment)
    {
        _innerToken = new TextToken(stringSegment);
        this._locked = this.InnerToken is IPatternMatchToken { Matched: true };
        this._isJapanese = RegexPatterns.JapaneseRegex().IsMatch(stringSegment.AsSpan(start: 0, length: Math.Min(stringSegment.AsSpan().Length, 40)));
        this._isBlockEnd = TextFinders.ContinuedNewLineFinder.EndsWith(this.StringSegment, out _, out _);
        this._isEnfOfLine = TextFinders.NewLineFinder.EndsWith(this.StringSegment, out _, out _);
        this._isJapaneseEndOfSentence = TextFinders.JapaneseEndOfSentenceFinder.EndsWith(this.StringSegment, out _, out _);
        this._isJapaneseBreak = TextFinders.JapaneseBreakOfSentenceFinder.EndsWith(this.StringSegment, out _, out _);
        this._isKuromoji = this.InnerToken is IKuromojiToken;
        this._isEnglishEndOfSentence = TextFinders.EnglishEndOfSentenceFinder.EndsWith(this.StringSegment, out _, out _);
        this._isEnglishBreak = TextFinders.EnglishBreakOfSentenceFinder.EndsWith(this.StringSegment, out _, out _);
    }

    #region Members

    private readonly IToken _innerToken;
    private readonly bool _locked;
    private readonly bool _isJapanese;
    private readonly bool _isBlockEnd;
    private readonly bool _isEnfOfLine;
    private readonly bool _isJapaneseEndOfSentence;
    private readonly bool _isJapaneseBreak;
    private readonly bool _isKuromoji;
    private readonly bool _isEnglishEndOfSentence;
    private readonly bool _isEnglishBreak;
    /// <summary>
    /// Neither constructor sets this, so it stays false unless given through the init accessor.
    /// </summary>
    private readonly bool _isEnglishLengthLimit;
    /// <summary>
    /// The record's generated equality compares fields, so changing this after construction also
    /// changes Equals and GetHashCode results.
    /// </summary>
    private bool _tokenizedByBlock;

    #endregion Members

    #region Properties

    public IToken InnerToken
        => this._innerToken;
    public bool Locked
        => this._locked;
    public bool IsJapanese
        => this._isJapanese;
    public bool IsBlockEnd
        => this._isBlockEnd;
    public bool IsEnfOfLine
        => this._isEnfOfLine;
    public bool IsJapaneseEndOfSentence
        => this._isJapaneseEndOfSentence;
    public bool IsJapaneseBreak
        => this._isJapaneseBreak;
    public bool IsKuromoji
        => this._isKuromoji;
    public bool IsEnglishEndOfSentence
        => this._isEnglishEndOfSentence;
    public bool IsEnglishBreak
        => this._isEnglishBreak;
    public bool IsEnglishLengthLimit
    {
        get => this._isEnglishLengthLimit;
        init => _isEnglishLengthLimit = value;
    }
    public StringSegment StringSegment
        => this.InnerToken.StringSegment;
    public bool IsTag
        => this.InnerToken is ITagToken;
    /// <summary>
    /// Every Tokenize method checks this first and returns only this token when it is false.
    /// </summary>
    public bool TokenizeAllowed
        => this.IsTag is false && this.Locked is false;
    public bool TokenizedByBlock
    {
        get => this._tokenizedByBlock;
        set => this._tokenizedByBlock = value;
    }

    #endregion
    #region Methods

    public IEnumerable<ReadingToken> TokenizeByBlock()
    {
        if (this.TokenizeAllowed is false) return [this,];
        return ReadingTokenizer.TokenizeBlock(this);
    }

    /// <summary>
    /// The choice rests on IsJapanese, which came from the first 40 characters, so mixed-language
    /// text goes wholly down one path.
    /// </summary>
    public IEnumerable<ReadingToken> TokenizeByLanguage()
    {
        if (this.TokenizeAllowed is false) return [this,];
        if (this.IsJapanese) return this.TokenizeJapaneseEndOfLine();
        else return this.TokenizeAsciiByEnglishEndOfLine();
    }

    public IEnumerable<ReadingToken> TokenizeEolMultiLang()
    {
        if (this.TokenizeAllowed is false) return [this,];
        return ReadingTokenizer.TokenizeEolMultiLang(this);
    }

    public IEnumerable<ReadingToken> TokenizeByNewline()
    {
        if (this.TokenizeAllowed is false) return [this,];
        return ReadingTokenizer.TokenizeNewline(this);
    }

    public IEnumerable<ReadingToken> TokenizeJapaneseEndOfLine()
    {
        if (this.TokenizeAllowed is false) return [this,];
        return ReadingTokenizer.TokenizeJapaneseEndOfLine(this);
    }

    public IEnumerable<ReadingToken> TokenizeAsciiByEnglishEndOfLine()
    {
        if (this.TokenizeAllowed is false) return [this,];
        return ReadingTokenizer.TokenizeAsciiByEnglishEndOfLine(this);
    }

    public IEnumerable<ReadingToken> TokenizeByBreak(int length)
    {
        if (this.TokenizeAllowed is false) return [this,];
        // Splits only when the segment is longer than length: with length 50, a 60-character
        // Japanese segment goes to TokenizeJapaneseReadBreak, a 60-character other segment to
        // TokenizeAsciiBreak, and a 50-character one is returned as is. The length is not passed
        // on.
        if (this.IsJapanese && this.StringSegment.Length > length) return ReadingTokenizer.TokenizeJapaneseReadBreak(this);
        else
        if (this.StringSegment.Length > length) return ReadingTokenizer.TokenizeAsciiBreak(this);
        else return [this,];
    }

    /// <summary>
    /// Unlike TokenizeByBreak, there is no length check here; the length is passed to
    /// ReadingTokenizer, which decides how to split.
    /// </summary>
    public IEnumerable<ReadingToken> TokenizeByLength(int length)
    {
        if (this.TokenizeAllowed is false) return [this,];
        if (this.IsJapanese) return ReadingTokenizer.TokenizeJapaneseLength(this, length);
        else return ReadingTokenizer.TokenizeAsciiByLength(this, length);
    }

    #endregion
}
