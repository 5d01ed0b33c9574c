/*
 * Builds higher-level searches on top of a finder's four primitives. The Continuous variants widen
 * a single match into a run of back-to-back matches, the bool-flag overloads choose between plain
 * and merged search, GetStart and GetEnd turn a match into offsets relative to the text, and
 * FindAll, FindAllReverse and Tokenize walk the text repeatedly, stepping past empty matches so
 * the loops keep making progress.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Extensions.Text.TextFinders;

public static class TextFinderExtension
{
    /// <summary>
    /// Extends the first match across any matches that follow it directly. For a finder of "ab" on
    /// "xababy", Find gives "ab" at 1, StartsWith then consumes "ab" once more and stops at "y", so
    /// found becomes "abab" at 1.
    /// </summary>
    public static bool FindContinuous(this ITextFinder textFinder, in StringSegment text, out StringSegment found)
    {
        if (textFinder.Find(text, out found))
        {
            var continuation = text.MoveStartPositionToEndOf(found);
            // consumed > 0 stops the loop on a zero-length match, which would otherwise never
            // advance.
            while (continuation.Length > 0 && textFinder.StartsWith(continuation,out var consumed) && consumed > 0)
            {
                continuation = continuation.MoveStartPosition(consumed);
            }

            // found is stretched to end where the unconsumed continuation begins.
            found = found.MoveEndPositionToStartOf(continuation);
            
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Mirror of FindContinuous: extends the last match backward over matches that end directly
    /// before it, trimming the preceding text from its end with EndsWith.
    /// </summary>
    public static bool FindLastContinuous(this ITextFinder textFinder, in StringSegment text, out StringSegment found)
    {
        if (textFinder.FindLast(text, out found))
        {
            var continuation = text.MoveEndPositionToStartOf(found);
            while (continuation.Length > 0 && textFinder.EndsWith(continuation,out var consumed) && consumed > 0)
            {
                continuation = continuation.MoveEndPosition(-consumed);
            }

            found = found.MoveStartPositionToEndOf(continuation);
            
            return true;
        }
        else
        {
            return false;
        }
    }
    
    /// <summary>
    /// Generic form: context comes from the first Find and is not updated while the run grows, so
    /// it describes the first match only.
    /// </summary>
    public static bool FindContinuous<T>(this ITextFinder<T> textFinder, in StringSegment text, out StringSegment found, out T context)
    {
        if (textFinder.Find(text, out found, out context))
        {
            var continuation = text.MoveStartPositionToEndOf(found);
            while (continuation.Length > 0 && ((ITextFinder)textFinder).StartsWith(continuation,out var consumed) && consumed > 0)
            {
                continuation = continuation.MoveStartPosition(consumed);
            }

            found = found.MoveEndPositionToStartOf(continuation);
            
            return true;
        }
        else
        {
            found = default;
            context = default;
            return false;
        }    
    }

    public static bool FindLastContinuous<T>(this ITextFinder<T> textFinder, in StringSegment text, out StringSegment found, out T context)
    {
        if (textFinder.FindLast(text, out found, out context))
        {
            var continuation = text.MoveEndPositionToStartOf(found);
            while (continuation.Length > 0 && ((ITextFinder)textFinder).EndsWith(continuation,out var consumed) && consumed > 0)
            {
                continuation = continuation.MoveEndPosition(-consumed);
            }

            found = found.MoveStartPositionToEndOf(continuation);
            
            return true;
        }
        else
        {
            found = default;
            context = default;
            return false;
        }    
    }

    public static bool Find(this ITextFinder textFinder, in StringSegment text, out StringSegment found, bool mergeContinuous)
    {
        return mergeContinuous ? textFinder.FindContinuous(text, out found) : textFinder.Find(text, out found);
    }

    public static bool FindLast(this ITextFinder textFinder, in StringSegment text, out StringSegment found, bool mergeContinuous)
    {
        return mergeContinuous ? textFinder.FindLastContinuous(text, out found) : textFinder.FindLast(text, out found);
    }

    public static bool Find<T>(this ITextFinder<T> textFinder, in StringSegment text, out StringSegment found, out T context, bool mergeContinuous)
    {
        return mergeContinuous ? 
            textFinder.FindContinuous(text, out found, out context) :
            textFinder.Find(text, out found, out context);
    }

    public static bool FindLast<T>(this ITextFinder<T> textFinder, in StringSegment text, out StringSegment found, out T context, bool mergeContinuous)
    {
        return mergeContinuous ?
            textFinder.FindLastContinuous(text, out found, out context) :
            textFinder.FindLast(text, out found, out context);
    }

    /// <summary>
    /// Returns the match start relative to text, or -1 when nothing is found; for text "hello" with
    /// a finder of "l" it returns 2.
    /// </summary>
    public static int GetStart(this ITextFinder textFinder, in StringSegment text)
    {
        if (textFinder.Find(text, out var found))
        {
            return found.Offset - text.Offset;
        }
        return -1;
    }

    /// <summary>
    /// Returns where the first match, or merged run when merge is set, ends relative to text, or
    /// -1. For "xababy" with a finder of "ab", merge gives 5 and no merge gives 3.
    /// </summary>
    public static int GetEnd(this ITextFinder textFinder, in StringSegment text, bool merge)
    {
        if (merge)
        {
            return textFinder.FindContinuous(text, out var found) ? found.EndIndex() - text.Offset : -1;
        }
        else
        {
            return textFinder.Find(text, out var found) ? found.EndIndex() - text.Offset : -1;
        }      
    }

    /// <summary>
    /// Lazily yields the forward matches in order; each search restarts after the previous match,
    /// so matches never overlap.
    /// </summary>
    public static IEnumerable<StringSegment> FindAll(this ITextFinder textFinder, StringSegment input)
    {
        var src = input;
        while (src.IsNotNullOrEmpty() && textFinder.Find(src, out var found))
        {
            yield return found;
            // An empty match would be found again at the same place, so the search skips one extra
            // character past it.
            if (found.IsNullOrEmpty())
            {
                src = src.MoveStartPositionToEndOf(found);
                if (src.Length > 0) src = src.MoveStartPosition(1);
            }
            else
            {
                src = src.MoveStartPositionToEndOf(found);
            }
        }
    }

    /// <summary>
    /// Yields matches from the end backward, cutting the text off at the start of each match; an
    /// empty match drops one more character from the end.
    /// </summary>
    public static IEnumerable<StringSegment> FindAllReverse(this ITextFinder textFinder, StringSegment input)
    {
        var src = input;
        while (src.IsNotNullOrEmpty() && textFinder.FindLast(src, out var found))
        {
            yield return found;
            if (found.IsNullOrEmpty())
            {
                src = src.MoveEndPositionToStartOf(found);
                if (src.Length > 0) src = src.MoveEndPosition(-1);
            }
            else
            {
                src = src.MoveEndPositionToStartOf(found);
            }
        }
    }

    /// <summary>
    /// Splits text into tokens: unmatched gaps flagged false with no context, and matches flagged
    /// true carrying this finder. For "a,b" with a finder of "," the tokens are "a" false, ","
    /// true, "b" false, and joining the tokens in order gives back the text.
    /// </summary>
    public static IEnumerable<PatternMatchToken<ITextFinder>> Tokenize(this ITextFinder textFinder, StringSegment text, bool merge)
    {
        var rest = text;
        while (rest.Length > 0 && textFinder.Find(rest, out var found, merge))
        {
            // Any text between the current position and the match becomes a non-match token first.
            if (!rest.StartsWith(found))
            {
                yield return new PatternMatchToken<ITextFinder>(rest.MoveEndPositionToStartOf(found), false,null);
            }

            if (found.IsNotNullOrEmpty())
            {
                yield return new PatternMatchToken<ITextFinder>(found, true, textFinder);                
            }

            // An empty match emits the next single character as a non-match token and steps past
            // it, so the loop advances and no character is dropped.
            if (found.IsNullOrEmpty())
            {
                rest = rest.MoveStartPositionToEndOf(found);
                if (rest.Length > 0)
                {
                    yield return new PatternMatchToken<ITextFinder>(rest.Subsegment(0, 1), false, null);
                    rest = rest.MoveStartPosition(1);
                }
            }
            else
            {
                rest = rest.MoveStartPositionToEndOf(found);
            }
        }

        // Whatever follows the last match is yielded as a final non-match token.
        if (rest.IsNotNullOrEmpty())
        {
            yield return new PatternMatchToken<ITextFinder>(rest, false, null);
        }
    }

    /// <summary>
    /// Same walk as the non-generic Tokenize, but each match token carries the context the finder
    /// returned instead of the finder itself; gaps carry default.
    /// </summary>
    public static IEnumerable<PatternMatchToken<T>> Tokenize<T>(this ITextFinder<T> textFinder, StringSegment text, bool merge)
    {
        var rest = text;
        while (rest.Length > 0 && textFinder.Find(rest, out var found, out var context, merge))
        {
            if (!rest.StartsWith(found))
            {
                yield return new PatternMatchToken<T>(rest.MoveEndPositionToStartOf(found), false, default);
            }

            if (found.IsNotNullOrEmpty())
            {
                yield return new PatternMatchToken<T>(found, true, context);                
            }

            if (found.IsNullOrEmpty())
            {
                rest = rest.MoveStartPositionToEndOf(found);
                if (rest.Length > 0)
                {
                    yield return new PatternMatchToken<T>(rest.Subsegment(0, 1), false, default);
                    rest = rest.MoveStartPosition(1);
                }
            }
            else
            {
                rest = rest.MoveStartPositionToEndOf(found);
            }
        }

        if (rest.IsNotNullOrEmpty())
        {
            yield return new PatternMatchToken<T>(rest, false, default);
        }
    }
}
