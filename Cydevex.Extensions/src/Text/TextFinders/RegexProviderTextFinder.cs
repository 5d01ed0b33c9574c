/*
 * Searches a StringSegment with a regular expression obtained from a provider value of type T, and
 * returns the provider as the context of every match. The Regex is built once in the constructor,
 * either by the converter itself or from the converter's pattern text. Each search builds a fresh
 * Regex from that pattern text and options, clearing RightToLeft for StartsWith and Find and
 * setting it for EndsWith and FindLast, so the stored Pattern serves as a source of text and
 * options. Matching runs over the string from StringSegmentExtensions.Buffer limited to the
 * segment's range, so match positions are buffer positions, not positions within the segment.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace Cydevex.Extensions.Text.TextFinders;

public sealed class RegexProviderTextFinder<T> : ITextFinder<T>
{
    public RegexProviderTextFinder(T provider, Func<T, Regex> converter)
    {
        Provider = provider;
        Pattern = converter.Invoke(provider);
    }

    /// <summary>
    /// Wraps the text in a new Regex with ExplicitCapture, so only named groups capture, and with
    /// Compiled.
    /// </summary>
    public RegexProviderTextFinder(T provider, Func<T, string> converter)
    {
        Provider = provider;
        Pattern = new Regex(converter.Invoke(provider), RegexOptions.ExplicitCapture | RegexOptions.Compiled);
    }

    public T Provider { get; }

    public Regex Pattern { get; }

    /// <summary>
    /// Only the leftmost match in the range is checked, and it must start exactly at check.Offset;
    /// a pattern that can match only later in the segment gives false.
    /// </summary>
    public bool StartsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed, [NotNullWhen(true)] out T? context)
    {
        var regex = new Regex(Pattern.ToString(), Pattern.Options & ~RegexOptions.RightToLeft);
        var match = regex.Match(StringSegmentExtensions.Buffer(check), check.Offset, check.Length);
        if (match.Success && match.Index == check.Offset)
        {
            context = Provider;
            consumed = match.Length;
            return true;
        }

        context = default;
        consumed = 0;
        return false;
    }
    
    /// <summary>
    /// With RightToLeft the engine searches from the end of the range, and the match it returns
    /// must end exactly at the segment's end; consumed is then the match length.
    /// </summary>
    public bool EndsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed, [NotNullWhen(true)] out T? context)
    {
        var regex = new Regex(Pattern.ToString(), Pattern.Options | RegexOptions.RightToLeft);
        var match = regex.Match(StringSegmentExtensions.Buffer(check), check.Offset, check.Length);
        if (match.Success && (match.Index + match.Length) == check.EndIndex())
        {
            context = Provider;
            consumed = match.Length;
            return true;
        }

        context = default;
        consumed = 0;
        return false;
    }

    public bool Find(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found, [NotNullWhen(true)] out T? context)
    {
        var regex = new Regex(Pattern.ToString(), Pattern.Options & ~RegexOptions.RightToLeft);
        var match = regex.Match(StringSegmentExtensions.Buffer(check), check.Offset, check.Length);
        if (match.Success)
        {
            // match.Index is already a buffer position, so it is used as the offset directly
            // rather than being added to check.Offset.
            found = new Microsoft.Extensions.Primitives.StringSegment(StringSegmentExtensions.Buffer(check), match.Index, match.Length);
            context = Provider;
            return true;
        }

        found = default;
        context = default;
        return false;
    }

    /// <summary>
    /// RightToLeft makes the engine search from the end of the range, so the returned match is the
    /// one found nearest the segment's end.
    /// </summary>
    public bool FindLast(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found, [NotNullWhen(true)] out T? context)
    {
        var regex = new Regex(Pattern.ToString(), Pattern.Options | RegexOptions.RightToLeft);
        var match = regex.Match(StringSegmentExtensions.Buffer(check), check.Offset, check.Length);
        if (match.Success)
        {
            found = new Microsoft.Extensions.Primitives.StringSegment(StringSegmentExtensions.Buffer(check), match.Index, match.Length);
            context = Provider;
            return true;
        }

        found = default;
        context = default;
        return false;
    }

    /// <summary>
    /// Explicit ITextFinder&lt;T&gt; members forward to the public methods.
    /// </summary>
    bool ITextFinder<T>.StartsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed, out T? context)
        => StartsWith(check, out consumed, out context);

    bool ITextFinder<T>.EndsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed, out T? context)
        => EndsWith(check, out consumed, out context);

    bool ITextFinder<T>.Find(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found, out T? context)
        => Find(check, out found, out context);

    bool ITextFinder<T>.FindLast(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found, out T? context)
        => FindLast(check, out found, out context);
}
