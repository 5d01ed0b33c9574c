/*
 * Provides index navigation over an ordered list of text reading units. Each move computes a
 * candidate index and returns (true, index) when it lies inside the list, or (false, -1)
 * otherwise, so the caller keeps its current position on failure. GetIndexFromOffset maps a
 * source-text offset to the first unit that starts at or after it.
 */
using Cydevex.Extensions.Collections;
using Cydevex.Voices.Playback;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Text;

public static class TextReadingUnitListExtension
{
    public static (bool, int) GoTo(this IReadOnlyList<TextReadingUnit> self, IReadingUnit readingUnit) {
        if (self.Contains(readingUnit)) {
            var newIndex = self.IndexOf(readingUnit);
            return (true, newIndex);
        } else {
            return (false, -1);
        }
    }

    public static (bool, int) GoTo(this IReadOnlyList<TextReadingUnit> self, int newIndex) {
        if (TryGenerate(self, newIndex)) {
            return (true, newIndex);
        } else {
            return (false, -1);
        }
    }

    public static (bool, int) MoveNext(this IReadOnlyList<TextReadingUnit> self, int index) {
        // From the last index, for example 4 in a list of 5, the candidate 5 fails and -1 is
        // returned. The index does not wrap around to the start.
        var newIndex = index + 1;
        if (TryGenerate(self, newIndex)) {
            return (true, newIndex);
        } else {
            return (false, -1);
        }
    }

    public static (bool, int) MovePrevious(this IReadOnlyList<TextReadingUnit> self, int index) {
        var newIndex = index - 1;
        if (TryGenerate(self, newIndex)) {
            return (true, newIndex);
        } else {
            return (false, -1);
        }
    }

    /// <summary>
    /// The current index is ignored, and an empty list yields (false, -1).
    /// </summary>
    public static (bool, int) MoveToFirst(this IReadOnlyList<TextReadingUnit> self, int index) {
        var newIndex = 0;
        if (TryGenerate(self, newIndex)) {
            return (true, newIndex);
        } else {
            return (false, -1);
        }
    }

    public static (bool, int) MoveToLast(this IReadOnlyList<TextReadingUnit> self, int index) {
        var newIndex = self.Count - 1;
        if (TryGenerate(self, newIndex)) {
            return (true, newIndex);
        } else {
            return (false, -1);
        }
    }

    private static bool TryGenerate(this IReadOnlyList<TextReadingUnit> self, int index) {
        if (0 <= index && index < self.Count) {
            return true;
        }
        return false;
    }

    public static int GetIndexFromOffset(this IReadOnlyList<TextReadingUnit> self, int offset) {
        // For example, units starting at 0, 10 and 20 with offset 12 give index 2, and offset 25
        // gives -1. The first match in list order wins.
        var first = self.FirstOrDefault(unit => unit.OffsetOfOriginal >= offset);

        if (first is not null) {
            return self.IndexOf(first);
        }

        return -1;
    }
}
