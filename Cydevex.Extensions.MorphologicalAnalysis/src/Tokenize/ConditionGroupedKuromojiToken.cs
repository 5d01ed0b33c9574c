/*
 * Represents a run of Kuromoji tokens treated as one token, with a flag saying whether the run
 * matched a grouping condition. The constructor computes the total length, a single string segment
 * and the joined reading once and caches them in fields. Enumeration, ToReading and the boundary
 * flags are read from Items each time. The constructor and the flag properties index the first and
 * last item, so Items must not be empty.
 */
using Lucene.Net.Analysis.Ja.Dict;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.MorphologicalAnalysis.Option;

namespace Cydevex.Extensions.MorphologicalAnalysis.Tokenize;

public sealed record ConditionGroupedKuromojiToken
    : IGroupedKuromojiToken
{
    readonly int length;
    readonly Func<KuromojiToken, bool> condition;
    private readonly bool grouped;

    readonly string reading;
    readonly StringSegment stringSegment;

    public ConditionGroupedKuromojiToken(ReadOnlyMemory<KuromojiToken> items, Func<KuromojiToken, bool> condition, bool isCondition)
    {
        this.Items = items;
        this.condition = condition;
        this.grouped = isCondition;


        // Sums each item's segment length; for example, items of lengths 2 and 3 give 5.
        this.length = Enumerable.Range(0,this.Items.Length).Select(x => this.Items.Span[x]).Select(static x => x.StringSegment.Length).Sum();

        // Takes the buffer of the first item whose segment has a string buffer, so all items are
        // assumed to share that text.
        var buffer = items.ToEnumerable().Select(x => x.StringSegment.Buffer).OfType<string>().FirstOrDefault();

        // Starts at the first item's offset and spans the summed length, which matches the source
        // text only if the items are adjacent.
        this.stringSegment = new StringSegment(buffer ?? "", items.Span[0].StringSegment.Offset, this.Length);
        this.reading = items.ToEnumerable().Select(x => x.Reading).JoinString();
    }

    public int Length => this.length;
        
    /// <summary>
    /// A with-expression that replaces Items keeps the length, segment and reading cached from
    /// construction.
    /// </summary>
    public ReadOnlyMemory<KuromojiToken> Items { get; init; }
    public Func<KuromojiToken, bool> Condition => this.condition;

    public bool Grouped => this.grouped;
    
    public IEnumerator<KuromojiToken> GetEnumerator()
    {
        var items = this.Items;
        return items.ToEnumerable().GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();


    private KuromojiToken ElementAt(int x) => this.Items.Span[x];  

    public string Reading => this.reading;
    /// <summary>
    /// Each of these flags comes from the last item, so a group stops, ends a line or opens or
    /// closes a bracket when its final token does.
    /// </summary>
    public bool IsStop => this.Items.Span[^1].IsStop;
    public bool IsEndOfLine => this.Items.Span[^1].IsEndOfLine;
    public bool IsReadBreak => this.Items.Span[^1].IsReadBreak;
    public bool IsBracketStart => this.Items.Span[^1].IsBracketStart;
    public bool IsBracketEnd => this.Items.Span[^1].IsBracketEnd;


    /// <summary>
    /// Converts each item with the same target, mode and formatter, then concatenates the results
    /// without a separator.
    /// </summary>
    public string ToReading(ToReadingTarget target , ToReadingMode mode , Func<string, string, string> formatter)
    {
        var items = this.Items;
        return items.ToEnumerable().Select(x => x.ToReading(target, mode, formatter)).JoinString();
    }
    public StringSegment StringSegment => this.stringSegment;


    /// <summary>
    /// Lists the length and then one line per item.
    /// </summary>
    public override string ToString() =>
        $"""
        {nameof(Length)}: {this.Length}
        {nameof(Items)}:
        {Enumerable.Range(0, this.Items.Length).Select(x => this.Items.Span[x]).Select(x => x.ToString()).JoinString(Environment.NewLine)}
        """;

    public void Deconstruct(out ReadOnlyMemory<KuromojiToken> items)
    {
        items = this.Items;
    }
}
