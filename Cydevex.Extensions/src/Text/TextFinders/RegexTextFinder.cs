/*
 * Wraps one pattern in two compiled regexes, one scanning left to right and one right to left, and
 * answers finder queries against a StringSegment's range of its buffer. StartsWith and Find use
 * the forward copy; EndsWith and FindLast use the backward copy. The regex that matched is
 * returned as context, and zero or default values with false when no match qualifies.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.Text.TextFinders;

public sealed class RegexTextFinder : ITextFinder<Regex>
{
    private readonly Regex _pattenRegexLtr;
    private readonly Regex _pattenRegexRtl;

    public RegexTextFinder(string pattern)
    {
        // Pattern strings always get Multiline, so ^ and $ match at line breaks, and
        // ExplicitCapture, so only named groups capture.
        _pattenRegexLtr = new Regex(pattern, RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);
        _pattenRegexRtl = new Regex(pattern, RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.RightToLeft);
    }

    public RegexTextFinder(Regex regex)
    {
        var pattern = regex.ToString();
        
        // RightToLeft is cleared so the first copy really scans forward even if the given regex
        // was built right to left; the other options are kept as given, so Multiline and
        // ExplicitCapture are not added here.
        var options = regex.Options & ~RegexOptions.RightToLeft;

        _pattenRegexLtr = new Regex(pattern, options | RegexOptions.Compiled);
        _pattenRegexRtl = new Regex(pattern, options | RegexOptions.Compiled | RegexOptions.RightToLeft);
    }
    
    public Regex LtrPattern => _pattenRegexLtr;
    public Regex RtlPattern => _pattenRegexRtl;

    public bool StartsWith(in StringSegment check, out int consumed, [NotNullWhen(true)] out Regex? context)
    {
        // The match index counts from the start of the whole buffer, the same base as
        // check.Offset, so a hit later in the segment fails the start test instead of being
        // reported.
        var match = _pattenRegexLtr.Match(check.Buffer(), check.Offset, check.Length);
        
        if (match.Success && match.Index == check.Offset)
        {
            context = _pattenRegexLtr;
            consumed = match.Length;
            return true;
        }
        else
        {
            context = null;
            consumed = 0;
            return false;
        }        
    }

    public bool EndsWith(in StringSegment check, out int consumed, [NotNullWhen(true)] out Regex? context)
    {
        var match = _pattenRegexRtl.Match(check.Buffer(), check.Offset, check.Length);
        
        // The backward match must end exactly at the segment's end; a match ending earlier in the
        // segment is rejected.
        if (match.Success && match.Index + match.Length == check.EndIndex())
        {
            context = _pattenRegexRtl;
            consumed = match.Length;
            return true;
        }
        else
        {
            context = null;
            consumed = 0;
            return false;
        }
    }

    public bool Find(in StringSegment check, out StringSegment found, [NotNullWhen(true)] out Regex? context)
    {
        var match = _pattenRegexLtr.Match(check.Buffer(), check.Offset, check.Length);

        if (match.Success)
        {
            found = new StringSegment(check.Buffer(), match.Index, match.Length);
            context = _pattenRegexLtr;
            return true;
        }
        else
        {
            found = default;
            context = null;
            return false;
        }
    }

    public bool FindLast(in StringSegment check, out StringSegment found, [NotNullWhen(true)] out Regex? context)
    {
        var match = _pattenRegexRtl.Match(check.Buffer(), check.Offset, check.Length);

        if (match.Success)
        {
            found = new StringSegment(check.Buffer(), match.Index, match.Length);
            context = _pattenRegexRtl;
            return true;
        }
        else
        {
            found = default;
            context = null;
            return false;
        }
    }
}
