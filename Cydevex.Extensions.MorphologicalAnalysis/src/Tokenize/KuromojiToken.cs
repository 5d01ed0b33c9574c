/*
 * Holds one morphological token: its text segment, its reading, a hyphen-separated part-of-speech
 * string and a stop flag. The punctuation and bracket flags test prefixes of the part of speech.
 * IsDivided decides whether a group boundary falls between this token and the next one. It runs
 * eight rule checks in a fixed order and returns the first result that is not None. ToReading
 * converts the reading to hiragana or katakana and hands the surface text and that reading to a
 * caller-supplied formatter.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Cydevex.Extensions.Text;
using System.Text;

namespace Cydevex.Extensions.MorphologicalAnalysis.Tokenize;

public sealed record KuromojiToken : IKuromojiToken
{
    public KuromojiToken(StringSegment StringSegment, string Reading, string PartOfSpeech, bool IsStop)
    {
        this.StringSegment = StringSegment;
        this.Reading = Reading;
        this.PartOfSpeech = PartOfSpeech;
        this.IsStop = IsStop;
    }

    public StringSegment StringSegment { get; init; }

    public string Reading { get; init; }
    public string PartOfSpeech { get; init; }
    public bool IsStop { get; init; }


    /// <summary>
    /// Sentence-ending punctuation counts, and so do the half-width and full-width exclamation and
    /// question marks.
    /// </summary>
    public bool IsEndOfLine =>
        PartOfSpeech.StartsWith("記号-句点")
     || StringSegment.Equals("!")
     || StringSegment.Equals("！")
     || StringSegment.Equals("?")
     || StringSegment.Equals("？");

    public bool IsReadBreak => PartOfSpeech.StartsWith("記号-読点");

    public bool IsBracketStart => PartOfSpeech.StartsWith("記号-括弧開");

    public bool IsBracketEnd => PartOfSpeech.StartsWith("記号-括弧閉");

    public string ToReading(ToReadingTarget target,
                    ToReadingMode mode,
                    Func<string, string, string> formatter)
    {
        // With no reading, the surface text comes back as it is, or an empty string if the segment
        // has no value.
        if (Reading.IsNullOrWhiteSpace()) return StringSegment.Value ?? "";
        // hinshi holds the surface text of the segment, not the part of speech.
        var hinshi = StringSegment.Value;

        if (hinshi.IsNullOrWhiteSpace()) return hinshi ?? "";

        var hiragana = Reading.ToHiragana();
        var katakana = Reading.ToKatakana();

        // Surface text that is already kana matching the reading skips the formatter when target
        // is default. For example, surface ねこ with reading ネコ returns ねこ.
        if ((hinshi == hiragana
          || hinshi == katakana)
         && target == default) return hinshi;
        // Modes other than Hiragana and Katakana keep katakana when the surface is written in
        // katakana, and use hiragana otherwise.
        var sEnum = mode switch
        {
            ToReadingMode.Hiragana => hiragana,
            ToReadingMode.Katakana => katakana,
            _                      => hinshi == katakana ? katakana : hiragana
        };

        // The formatter receives the surface text first and the converted reading second.
        return formatter(hinshi, sEnum);
    }


    /// <summary>
    /// next may be null at the end of input. Order matters because the first non-None result wins.
    /// For 。 followed by 「, EndOfLine answers before BracketStart is ever checked.
    /// </summary>
    public TokenGroupingMethod IsDivided(KuromojiToken next)
    {
        var endOfLine = EndOfLine(next);
        if (endOfLine != TokenGroupingMethod.None) return endOfLine;

        var readBreak = ReadBreak(next);
        if (readBreak != TokenGroupingMethod.None) return readBreak;

        var bracketEnd = BracketEnd(next);
        if (bracketEnd != TokenGroupingMethod.None) return bracketEnd;

        var bracketStart = BracketStart(next);
        if (bracketStart != TokenGroupingMethod.None) return bracketStart;

        var particle = Particle(next);
        if (particle != TokenGroupingMethod.None) return particle;

        var noun = Noun(next);
        if (noun != TokenGroupingMethod.None) return noun;

        var nonindependent = Nonindependent(next);
        if (nonindependent != TokenGroupingMethod.None) return nonindependent;

        var combining = Combining(next);
        if (combining != TokenGroupingMethod.None) return combining;

        return TokenGroupingMethod.None;
    }

    private TokenGroupingMethod EndOfLine(KuromojiToken next)
    {
        if (!IsEndOfLine) return TokenGroupingMethod.None;
        // A run of end marks such as ！？ stays together, and the boundary falls after the last one.
        // A null next still yields EndOfLine.
        return next is { IsEndOfLine: true } ? TokenGroupingMethod.None : TokenGroupingMethod.EndOfLine;
    }

    private TokenGroupingMethod ReadBreak(KuromojiToken next)
    {
        if (!IsReadBreak) return TokenGroupingMethod.None;
        // A comma followed by another comma or by an end mark stays in the same group.
        if (next is { IsReadBreak: true }) return TokenGroupingMethod.None;
        if (next is { IsEndOfLine: true }) return TokenGroupingMethod.None;
        return TokenGroupingMethod.ReadBreak;
    }

    private TokenGroupingMethod BracketEnd(KuromojiToken next)
    {
        if (!IsBracketEnd) return TokenGroupingMethod.None;

        // A closing bracket followed by another closing bracket, a comma or an end mark does not
        // split, so the boundary moves past them.
        if (next is { IsBracketEnd: true }) return TokenGroupingMethod.None;
        if (next is { IsReadBreak: true }) return TokenGroupingMethod.None;
        if (next is { IsEndOfLine: true }) return TokenGroupingMethod.None;

        return TokenGroupingMethod.BracketEnd;
    }

    private TokenGroupingMethod BracketStart(KuromojiToken next)
    {
        // A boundary falls before an opening bracket unless this token is also one, so 「『 stays
        // together.
        if (!IsBracketStart
         && next is { IsBracketStart: true })
            return TokenGroupingMethod.BracketStart;

        return TokenGroupingMethod.None;
    }


    private TokenGroupingMethod Particle(KuromojiToken next)
    {
        if (PartOfSpeech.StartsWith("助詞"))
        {
            if (next is not null)
            {
                // Particle chains such as では stay in one group. Only the last particle before
                // other material ends the phrase, and at the end of input the result is Particle.
                if (next.PartOfSpeech.StartsWith("助詞")) return TokenGroupingMethod.None;
                if (next.PartOfSpeech.Contains("非自立")) return TokenGroupingMethod.None;
            }

            return TokenGroupingMethod.Particle;
        }

        return TokenGroupingMethod.None;
    }

    private TokenGroupingMethod Noun(KuromojiToken next)
    {
        // The noun rule needs a following token to inspect.
        if (next == null) return TokenGroupingMethod.None;

        // 名詞-非自立 followed by anything other than another 名詞-非自立 is left to the later rules.
        if (PartOfSpeech.StartsWith("名詞-非自立")
         && !next.PartOfSpeech.StartsWith("名詞-非自立")) return TokenGroupingMethod.None;

        if (PartOfSpeech.StartsWith("名詞"))
        {
            if (next.PartOfSpeech.StartsWith("記号-空白"))
                return TokenGroupingMethod.None;

            if (next.PartOfSpeech.StartsWith("動詞"))
                return TokenGroupingMethod.None;

            if (next.PartOfSpeech.StartsWith("助詞"))
                return TokenGroupingMethod.None;

            // 助動詞 needs its own check because it does not start with 助詞.
            if (next.PartOfSpeech.StartsWith("助動詞"))
                return TokenGroupingMethod.None;

            if (next.PartOfSpeech.StartsWith("名詞"))
                return TokenGroupingMethod.None;

            // A noun followed by, for example, an adjective or a full stop closes its phrase here.
            return TokenGroupingMethod.Noun;
        }

        return TokenGroupingMethod.None;
    }

    /// <summary>
    /// A token that begins an independent word: a noun other than 名詞-非自立 and 名詞-接尾, an
    /// independent verb or adjective, an adverb, adnominal, conjunction, interjection or prefix.
    /// </summary>
    private bool IsIndependentStart =>
        (PartOfSpeech.StartsWith("名詞") && !PartOfSpeech.StartsWith("名詞-非自立") && !PartOfSpeech.StartsWith("名詞-接尾"))
     || PartOfSpeech.StartsWith("動詞-自立")
     || PartOfSpeech.StartsWith("形容詞-自立")
     || PartOfSpeech.StartsWith("副詞")
     || PartOfSpeech.StartsWith("連体詞")
     || PartOfSpeech.StartsWith("接続詞")
     || PartOfSpeech.StartsWith("感動詞")
     || PartOfSpeech.StartsWith("接頭詞");

    private TokenGroupingMethod Nonindependent(KuromojiToken next)
    {
        // The property pattern also rejects a null next.
        if (next is not { IsIndependentStart: true }) return TokenGroupingMethod.None;

        // An auxiliary verb, a 非自立 word or a suffix ends its phrase before the next independent
        // word, as in 書いた|本 or 読んでいる|人.
        if (PartOfSpeech.StartsWith("助動詞")
         || PartOfSpeech.Contains("非自立")
         || PartOfSpeech.Contains("接尾"))
            return TokenGroupingMethod.Nonindependent;

        return TokenGroupingMethod.None;
    }

    private TokenGroupingMethod Combining(KuromojiToken next)
    {
        // 接頭詞 and nouns are missing from this token's list, so a prefix or noun before an
        // independent word is not split by this rule.
        if (next is not { IsIndependentStart: true }) return TokenGroupingMethod.None;

        // Two independent words meet with no particle between them, as in とても|大きい|犬.
        if (PartOfSpeech.StartsWith("動詞-自立")
         || PartOfSpeech.StartsWith("形容詞-自立")
         || PartOfSpeech.StartsWith("副詞")
         || PartOfSpeech.StartsWith("連体詞")
         || PartOfSpeech.StartsWith("接続詞")
         || PartOfSpeech.StartsWith("感動詞"))
            return TokenGroupingMethod.Combining;

        return TokenGroupingMethod.None;
    }

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append(nameof(KuromojiToken));
        builder.Append(" { ");
        // PrintMembers is the record's generated member printer. The extra space appears only when
        // it wrote members, giving the form KuromojiToken { StringSegment = …, … }.
        if (PrintMembers(builder)) builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// The out parameters follow the constructor's order, so positional patterns line up with
    /// construction.
    /// </summary>
    public void Deconstruct(out StringSegment StringSegment, out string Reading, out string PartOfSpeech, out bool IsStop)
    {
        StringSegment = this.StringSegment;
        Reading = this.Reading;
        PartOfSpeech = this.PartOfSpeech;
        IsStop = this.IsStop;
    }
}
