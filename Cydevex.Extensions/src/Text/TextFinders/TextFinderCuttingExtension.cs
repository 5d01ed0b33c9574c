using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Linq;

namespace Cydevex.Extensions.Text.TextFinders;

public static class TextFinderCuttingExtension
{
    /// <summary>
    /// Returns the text before the first match; when the text starts with a match, returns the text
    /// up to the next match after it instead.
    /// </summary>
    public static StringSegment CutAtStart(this ITextFinder textFinder, in StringSegment text, bool merge)
    {
        if (merge)
        {
            // With merge, back-to-back matches count as one, so a leading run is skipped as a
            // whole.
            if (textFinder.FindContinuous(text, out var found))
            {
                if (found.Offset != text.Offset)
                {
                    return text.MoveEndPositionToStartOf(found);
                }
                else
                {
                    var nextStart = text.MoveStartPositionToEndOf(found);
                    if (textFinder.Find(in nextStart, out var found2))
                    {
                        return text.MoveEndPositionToStartOf(found2);
                    }
                }
            }
        }
        else
        {
            if (textFinder.Find(text, out var found))
            {
                if (found.Offset != text.Offset)
                {
                    return text.MoveEndPositionToStartOf(found);
                }
                else
                {
                    var nextStart = text.MoveStartPositionToEndOf(found);
                    if (textFinder.Find(in nextStart, out var found2))
                    {
                        return text.MoveEndPositionToStartOf(found2);
                    }
                }
            }
        }

        // With no match, or a leading match and nothing after it, the whole text comes back
        // unchanged.
        return text;
    }

    public static StringSegment CutAtEnd(this ITextFinder textFinder, in StringSegment text, bool merge)
    {
        var end = textFinder.GetEnd(text, merge);
        if (end >= 0)
        {
            // end is relative to the segment, so it is used with Subsegment rather than as a
            // buffer index.
            return text.Subsegment(0, end);
        }
        return text;
    }

    /// <summary>
    /// Returns the nearest cut position relative to text, or -1. For "ab,cd" with finder "," start
    /// is 2 and end is 3, so cutting at both gives 2.
    /// </summary>
    public static int GetFirstCutPosition(this ITextFinder textFinder, StringSegment text, bool cutAtStart, bool cutAtEnd, bool merge)
    {
        int start = -1;
        int end = -1;
        if (textFinder.Find(in text, out var found, merge))
        {
            if (found.Offset != text.Offset)
            {
                start = found.Offset - text.Offset;
            }
            else
            {
                // A match at the very start would give position 0 and never move forward, so the
                // start cut uses the next match instead.
                var nextStart = text.MoveStartPositionToEndOf(found);
                if (textFinder.Find(in nextStart, out var found2))
                {
                    start = found2.Offset - text.Offset;
                }
            }        
            end = found.EndIndex() - text.Offset;
        }

        return (cutAtStart, cutAtEnd) switch
        {
            (true, true) when start is -1 && end is -1 => -1,
            (true, true) when start is -1 => end,
            (true, true) when end is -1 => start,
            (true, true) => Math.Min(start, end),
            (true, false) => start,
            (false, true) => end,
            _ => -1,
        };
    }

    /// <summary>
    /// Positions are relative to the original text; offset adds back what earlier steps skipped.
    /// </summary>
    public static IEnumerable<int> GetCutPositions(this ITextFinder textFinder, StringSegment text, bool cutAtStart, bool cutAtEnd, bool merge)
    {
        int offset = 0;
        while (text.Length > 0)
        {
            var position = GetFirstCutPosition(textFinder, text, cutAtStart, cutAtEnd, merge);
            if (position < 0)
            {
                yield break;
            }
            yield return position + offset;

            // The text moves only up to the cut, so the next call can still see the match that
            // starts there; a zero-length match at the start moves it forward by one instead.
            position = Math.Max(position, 1);
            text = text.MoveStartPosition(position);
            offset += position;
        }
    }

    /// <summary>
    /// Cut text at any match position with the specified pattern. Resulting blocks might be empty. 
    /// </summary>
    /// <param name="text">Target text.</param>
    /// <param name="cutAtStart">Cut at the start of a match position.</param>
    /// <param name="cutAtEnd">Cut at the end of a match position.</param>
    public static IEnumerable<StringSegment> Cut(this ITextFinder cutter, StringSegment text, bool cutAtStart, bool cutAtEnd, bool merge)
    {
        return CutAtPositions(text, cutter.GetCutPositions(text, cutAtStart, cutAtEnd, merge));
    }
    
    /// <summary>
    /// Cut text at any match position with the specified patterns. Resulting blocks might be empty. 
    /// </summary>
    /// <param name="text">Target text.</param>
    /// <param name="cutAtStart">Cut at the start of a match position.</param>
    /// <param name="cutAtEnd">Cut at the end of a match position.</param>
    public static IEnumerable<StringSegment> Cut(this IEnumerable<ITextFinder> textCutters, StringSegment text, bool cutAtStart, bool cutAtEnd, bool merge)
    {
        // Positions from several finders are merged, duplicates removed and sorted so the blocks
        // keep text order.
        var positions = textCutters.ToReadOnlyList()
            .SelectMany(x => GetCutPositions(x, text, cutAtStart, cutAtEnd, merge))
            .Distinct()
            .OrderBy(x => x);

        return CutAtPositions(text, positions);
    }

    /// <summary>
    /// Empty blocks, as from two cuts at one position, are dropped.
    /// </summary>
    private static IEnumerable<StringSegment> CutAtPositions(StringSegment text, IEnumerable<int> cutPositions)
    {
        int offset = 0;
        foreach (var cutPosition in cutPositions.OrderBy(x => x))
        {
            var block = text.Subsegment(offset, cutPosition - offset);
            if (block.Length > 0)
            {
                yield return block;
            }
            offset = cutPosition;
        }
        var lastBlock = text.Subsegment(offset);
        if (lastBlock.Length > 0)
        {
            yield return lastBlock;
        }
    }
}
