/*
 * Splits a sequence of morphological analysis tokens into groups and presents each group as a
 * single token. Create walks the tokens once and closes a group just before a token that fails the
 * condition when the token before it passed, so each group is a run that ends in passing tokens;
 * whatever follows the last split becomes the final group. Each group is a slice of one shared
 * array. Its text, reading and yomigana are joined from its items, while its flags and IsDivided
 * come from its last item.
 */
using System.Collections;
using System.Linq;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Extensions.MorphologicalAnalysis;

public sealed record ConditionGroupedMorphologicalAnalysisToken : IGroupedMorphologicalAnalysisToken
{
    public static IEnumerable<ConditionGroupedMorphologicalAnalysisToken> Create(IEnumerable<IMorphologicalAnalysisToken> self, Func<IMorphologicalAnalysisToken, bool> condition)
    {
        // Materialised once so that every group can be a slice of the same array without copying
        // the tokens.
        var results = self.ToArray().AsMemory();
        var index = 0;

        for (var i = 0; i < results.Length; i++)
        {
            if (i == 0)
            {
                continue;
            }
            
            var before = results.Span[i - 1];
            var current = results.Span[i];
            // Example with condition results F, T, T, F, T: at i = 3 the previous token passes and
            // the current one fails, so items 0 to 2 are emitted and index moves to 3.
            var isCondition = condition(before) && !condition(current);
            if (!isCondition)
            {
                continue;
            }
            
            var from = index;
            yield return new ConditionGroupedMorphologicalAnalysisToken(results.Slice(from, i - from), condition, isCondition);

            index = i;
        }

        var last = results;
        // Tokens from the last split to the end. In the example, items 3 and 4 form the last
        // group, marked Grouped because its last item passes. An empty input yields no groups.
        var rest = last.Slice(index, last.Length - index);
        if (!rest.IsEmpty)
        {
            yield return new ConditionGroupedMorphologicalAnalysisToken(rest, condition, condition(rest.Span[^1]));
        }
    }

    public ConditionGroupedMorphologicalAnalysisToken(
        ReadOnlyMemory<IMorphologicalAnalysisToken> items,
        Func<IMorphologicalAnalysisToken, bool> condition,
        bool isCondition
    )
    {
        Items = items;
        Condition = condition;
        Grouped = isCondition;

        // Total character count of the items' segments.
        Length = Enumerable.Range(0, Items.Length)
            .Select(x => Items.Span[x])
            .Select(x => x.StringSegment.Length)
            .Sum();
        
        var buffer = items.ToEnumerable()
            .Select(x => x.StringSegment.Buffer)
            .OfType<string>()
            .FirstOrDefault();
        // The combined segment starts at the first item's offset and spans Length characters of
        // the first non-null buffer, which matches the source text when the items sit next to each
        // other in it. At least one item is needed here, and Create never passes an empty slice.
        StringSegment = new StringSegment(buffer ?? "", items.Span[0].StringSegment.Offset, Length);

        Reading = items.ToEnumerable().Select(x => x.Reading).JoinString();
    }

    public int Length { get; }
    
    public ReadOnlyMemory<IMorphologicalAnalysisToken> Items { get; init; }
    
    public Func<IMorphologicalAnalysisToken, bool> Condition { get; }
    
    public bool Grouped { get; }

    public IEnumerator<IMorphologicalAnalysisToken> GetEnumerator() => Items.ToEnumerable().GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public string Reading { get; }
    
    /// <summary>
    /// This flag and the ones below reflect only the last item in the group.
    /// </summary>
    public bool IsEndOfLine => Items.Span[^1].IsEndOfLine;
    
    public bool IsReadBreak => Items.Span[^1].IsReadBreak;
    
    public bool IsBracketStart => Items.Span[^1].IsBracketStart;
    
    public bool IsBracketEnd => Items.Span[^1].IsBracketEnd;
    
    public bool IsWhitespace => Items.Span[^1].IsWhitespace;
    
    public bool IsNoun => Items.Span[^1].IsNoun;
    
    public bool IsVerb => Items.Span[^1].IsVerb;
    
    public bool IsAuxiliaryVerb => Items.Span[^1].IsAuxiliaryVerb;
    
    public bool IsAdjective => Items.Span[^1].IsAdjective;
    
    public bool IsParticle => Items.Span[^1].IsParticle;
    
    public bool IsDependent => Items.Span[^1].IsDependent;

    public string ToYomigana(YomiganaConversionOptions options) => Items.ToEnumerable().Select(x => x.ToYomigana(options)).JoinString();

    public TokenGroupingMethod IsDivided(IMorphologicalAnalysisToken next) => Items.Span[^1].IsDivided(next);

    public StringSegment StringSegment { get; }
    

    public override string ToString()
    {
        var wordsToken = Enumerable.Range(0, Items.Length)
            .Select(x => Items.Span[x])
            .Select(x => x.ToString());
        var words = wordsToken.JoinString(Environment.NewLine);
        // Shows the total length, then each item's own text on a line of its own.
        return $"""
                Length: {Length}
                Items:
                {words}
                """;
    }
}
