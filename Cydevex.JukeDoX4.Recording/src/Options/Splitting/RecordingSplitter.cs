/*
 * Cuts text at the positions that every splitter's cutter reports, with the positions merged,
 * duplicates removed and sorted, and yields the non-empty pieces between consecutive positions.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.TextFinders;

namespace Cydevex.JukeDoX4.Recording.Options.Splitting;

public static class RecordingSplitter
{
    public static IEnumerable<StringSegment> SplitText(StringSegment text, IReadOnlyList<IRecordingSplitter> splitters)
    {
        var cutPositions = splitters.SelectMany(x => x.GetCutter().GetCutPositions(text, x.CutAtStart, x.CutAtEnd, x.Merge)).Distinct().OrderBy(x => x);
        return SliceTextInternal(text, cutPositions);
    }

    internal static IEnumerable<StringSegment> SliceTextInternal(StringSegment text, IEnumerable<int> cutPositions)
    {
        var offset = 0;
        foreach (var position in cutPositions.OrderBy(x => x))
        {
             // Each piece runs from the previous cut up to this one. For text of length 10 and
             // cuts {3, 7}, the pieces are [0,3), [3,7) and, after the loop, [7,10).
             var segment = text.Subsegment(offset, position - offset);
             if (segment.Length > 0)
                 yield return segment;
             
             offset = position;
        }
        var last = text.Subsegment(offset);
        if (last.Length > 0)
            yield return last;
    }
}
