/*
 * Splits a string into segments by scoring every boundary between adjacent characters against the
 * weight tables of a BudouxModel. For each position i, single characters, pairs and triples around
 * the boundary are looked up. Each weight found is doubled and added to a score that starts at
 * minus TotalScore, and a positive score ends the current segment before i. Segments are slices of
 * the input, and the text after the last break is yielded too, so the pieces together cover the
 * input.
 */
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.Text.BudouX;

public sealed class BudouxParser
{
    private readonly BudouxModel _budouxModel;

    public BudouxParser(BudouxModel budouxModel) => _budouxModel = budouxModel;

    public IEnumerable<StringSegment> Parse(StringSegment sentence)
    {
        if (sentence.Length <= 0)
        {
            yield break;
        }

        var base_ = 0;

        // Boundaries exist only between characters, so i starts at 1; a one-character input skips
        // the loop and comes back whole.
        for (var i = 1; i < sentence.Length; i++)
        {
            var score = -_budouxModel.TotalScore;
            // Each window is used only when it fits inside the string: here i - 3 must be at least
            // 0, so Uw1 first counts at i = 3.
            if (i - 2 > 0)
            {
                score += 2 * GetScore(_budouxModel.Uw1, sentence.Subsegment(i - 3, 1));
            }

            if (i - 1 > 0)
            {
                score += 2 * GetScore(_budouxModel.Uw2, sentence.Subsegment(i - 2, 1));
            }

            {
                score += 2 * GetScore(_budouxModel.Uw3, sentence.Subsegment(i - 1, 1));
            }

            {
                score += 2 * GetScore(_budouxModel.Uw4, sentence.Subsegment(i, 1));
            }

            if (i + 1 < sentence.Length)
            {
                score += 2 * GetScore(_budouxModel.Uw5, sentence.Subsegment(i + 1, 1));
            }

            if (i + 2 < sentence.Length)
            {
                score += 2 * GetScore(_budouxModel.Uw6, sentence.Subsegment(i + 2, 1));
            }

            if (i > 1)
            {
                score += 2 * GetScore(_budouxModel.Bw1, sentence.Subsegment(i - 2, 2));
            }

            {
                score += 2 * GetScore(_budouxModel.Bw2, sentence.Subsegment(i - 1, 2));
            }

            if (i + 1 < sentence.Length)
            {
                score += 2 * GetScore(_budouxModel.Bw3, sentence.Subsegment(i, 2));
            }

            if (i - 2 > 0)
            {
                score += 2 * GetScore(_budouxModel.Tw1, sentence.Subsegment(i - 3, 3));
            }

            if (i - 1 > 0)
            {
                score += 2 * GetScore(_budouxModel.Tw2, sentence.Subsegment(i - 2, 3));
            }

            if (i + 1 < sentence.Length)
            {
                score += 2 * GetScore(_budouxModel.Tw3, sentence.Subsegment(i - 1, 3));
            }

            if (i + 2 < sentence.Length)
            {
                score += 2 * GetScore(_budouxModel.Tw4, sentence.Subsegment(i, 3));
            }

            // Cydevexは素性の重要度を考慮するため、d.addBreakPointの/4は行わない

            if (score > 0)
            {
                // Example: for abc with a positive score only at i = 1, this yields a, and the
                // tail bc is yielded after the loop.
                yield return sentence.Subsegment(base_, i - base_);
                base_ = i;
            }
        }

        if (sentence.Length - base_ > 0)
        {
            yield return sentence.Subsegment(base_);
        }
    }

    // d.add(d.MODEL[type + '_', ...]に相当
    private static int GetScore(IReadOnlyDictionary<string, int> self, StringSegment sequence)
    {
        // Empty values and keys absent from the table contribute 0.
        if (sequence.Value is {Length: > 0} && self.TryGetValue(sequence.Value, out var value))
        {
            return value;
        }

        return 0;
    }
}
