/*
 * Runs regular expressions over just a StringSegment's window and returns the hits as segments of
 * the same buffer.
 */
using System.Text.RegularExpressions;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.TextFinders;

namespace Cydevex.Extensions.Text;

public static class StringSegmentRegexExtension
{
    public static bool Match(this in StringSegment self, string pattern, out StringSegment result)
    {
        // Builds a new Regex on every call.
        return self.Match(new Regex(pattern), out result);
    }

    public static bool Match(this in StringSegment self, Regex regex, out StringSegment result)
    {
        // This overload limits the search to the window, and match.Index is already a buffer
        // position, so no offset conversion is needed.
        var match = regex.Match(self.Buffer(), self.Offset, self.Length);
        if (match.Success)
        {
            result = new StringSegment(self.Buffer(), match.Index, match.Length);
            return true;
        }

        // On failure the result is an empty segment at self's start.
        result = self.Subsegment(0, 0);
        return false;
    }

    public static IEnumerable<StringSegment> Matches(this in StringSegment self, string pattern) => new RegexTextFinder(pattern).FindAll(self);
    public static IEnumerable<StringSegment> Matches(this in StringSegment self, Regex regex) => new RegexTextFinder(regex).FindAll(self);
}
