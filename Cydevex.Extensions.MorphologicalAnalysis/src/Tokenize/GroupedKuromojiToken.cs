/*
 * Bundles a run of KuromojiToken values into one phrase and works out its combined values once, in
 * the constructor. The total length is the sum of the segment lengths. The segment starts at the
 * first token's offset inside the first non-null string buffer found among the items. The reading
 * is every token's reading joined in order. The boundary flags are taken from the last token, so a
 * group reports how it ends. ToReading and enumeration walk the items in order.
 */
using System.Collections;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.MorphologicalAnalysis.Option;

namespace Cydevex.Extensions.MorphologicalAnalysis.Tokenize;

public sealed record GroupedKuromojiToken : IGroupedKuromojiToken
{
    private readonly int length;
    private readonly bool grouped;
    private readonly string reading;
    private readonly StringSegment segment;
    private readonly TokenGroupingMethod end;

    public GroupedKuromojiToken(ReadOnlyMemory<KuromojiToken> items, TokenGroupingMethod end)
    {
        Items = items;
        this.end = end;
        // Any grouping method other than None marks the group as grouped.
        grouped = end != TokenGroupingMethod.None;
        // The length is the sum of the token lengths, not the distance from the first to the last
        // token: segments of lengths 2 and 3 give 5.
        length = Enumerable.Range(0, Items.Length)
                           .Select(x => Items.Span[x])
                           .Select(x => x.StringSegment.Length)
                           .Sum();
        // OfType<string> drops null buffers, so the first token that has a buffer supplies the
        // source string.
        var buffer =
            Items.ToEnumerable()
                 .Select(x => x.StringSegment.Buffer)
                 .OfType<string>()
                 .FirstOrDefault();

        // This reads Span[0], so items must not be empty. The result matches the text only when
        // the tokens lie back to back: with an offset of 4 and a length of 5, it covers characters
        // 4 to 8.
        segment = new StringSegment(buffer ?? ""
                                  , Items.Span[0].StringSegment.Offset
                                  , Length);
        reading = Items.ToEnumerable()
                       .Select(x => x.Reading)
                       .JoinString();
    }

    public int Length => length;

    public ReadOnlyMemory<KuromojiToken> Items { get; init; }
    public TokenGroupingMethod End => end;
    public bool Grouped => grouped;

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public string Reading => reading;

    /// <summary>
    /// This and the flags below come from the last item, so a group counts as a stop or a bracket
    /// end when its final token is one.
    /// </summary>
    public bool IsStop => Items.Span[^1].IsStop;

    public bool IsEndOfLine => Items.Span[^1].IsEndOfLine;

    public bool IsReadBreak => Items.Span[^1].IsReadBreak;

    public bool IsBracketStart => Items.Span[^1].IsBracketStart;


    public bool IsBracketEnd => Items.Span[^1].IsBracketEnd;


    public string ToReading(ToReadingTarget target,
                 ToReadingMode mode,
                 Func<string, string, string> formatter)
    {
        return Items.ToEnumerable()
                    .Select(x => x.ToReading(target, mode, formatter))
                    .JoinString();
    }

    public StringSegment StringSegment => segment;

    public IEnumerator<KuromojiToken> GetEnumerator() => Items.ToEnumerable().GetEnumerator();

    public override string ToString()
    {
        var listString = Enumerable.Range(0, Items.Length)
                                   .Select(x => Items.Span[x])
                                   .Select(x => x.ToString())
                                   .JoinString(Environment.NewLine);
        return $"{nameof(Length)}: {Length}\r\n{nameof(Items)}:\r\n{listString}";
    }

    public void Deconstruct(out ReadOnlyMemory<KuromojiToken> items) => items = Items;
}
