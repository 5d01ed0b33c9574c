/*
 * Parses a docAuthor element into its first text, audio and img descendants, and NcxAudio and
 * NcxImage give null for a missing one.
 */
using AngleSharp.Dom;

namespace Cydevex.Documents.NCX;

public sealed record NcxDocAuthor(
    NcxText?  Text,
    NcxAudio? Audio,
    NcxImage? Image) : INavMapItem, INavPointItem, IPageListItem, IPageTargetItem, INavListItem, INavTargetItem
{
    public static NcxDocAuthor? Parse(IElement? element)
    {
        // The element must not be null, and the search covers all descendants, not just direct
        // children.
        IElement? text  = element!.GetElementsByTagName("text").FirstOrDefault();
        IElement? audio = element!.GetElementsByTagName("audio").FirstOrDefault();
        IElement? img   = element!.GetElementsByTagName("img").FirstOrDefault();

        return new NcxDocAuthor(NcxText.Parse(text), NcxAudio.Parse(audio), NcxImage.Parse(img));
    }
}
