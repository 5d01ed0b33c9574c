/*
 * Wraps a content element's src, resolved against its base URI, and the element must not be null.
 */
using AngleSharp.Dom;

namespace Cydevex.Documents.NCX;

public sealed record NcxContent(Uri Source) : INavPointItem, IPageTargetItem, INavTargetItem
{
    public static NcxContent? Parse(IElement? img)
    {
        string? src = img!.GetAttribute("src");
        return new NcxContent(new Uri(new Uri(img!.BaseUri!), src));
    }
}
