/*
 * Collects the first text, audio and img descendants of an element into a record that can serve as
 * a nav map, page list or nav list item.
 */
using AngleSharp.Dom;

namespace Cydevex.Documents.NCX;

public sealed record NcxNavInfo(
    NcxText?  Text,
    NcxAudio? Audio,
    NcxImage? Image) : INavMapItem, IPageListItem, INavListItem
{
    public static NcxNavInfo? Parse(IElement? element)
    {
        IElement? text  = element!.GetElementsByTagName("text").FirstOrDefault();
        IElement? audio = element!.GetElementsByTagName("audio").FirstOrDefault();
        IElement? img   = element!.GetElementsByTagName("img").FirstOrDefault();

        return new NcxNavInfo(NcxText.Parse(text), NcxAudio.Parse(audio), NcxImage.Parse(img));
    }
}
