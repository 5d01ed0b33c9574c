/*
 * Wraps an element's text content; a null element parses to null instead of throwing.
 */
using AngleSharp.Dom;

namespace Cydevex.Documents.NCX;

public sealed record NcxText(string Content)
{
    public static NcxText Parse(IElement text) =>
        text is null
            ? null
            : new NcxText(text.TextContent);
}
