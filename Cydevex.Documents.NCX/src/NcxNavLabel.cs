/*
 * Builds a label record from an NCX label element by taking the first text, audio and img element
 * found anywhere beneath it. Its several item interfaces let the same label type sit in map,
 * point, page-list, nav-list and target item collections.
 */
using AngleSharp.Dom;
using System.Linq;

namespace Cydevex.Documents.NCX;

public sealed record NcxNavLabel(NcxText Text,
                                 NcxAudio Audio,
                                 NcxImage Image) : INavMapItem, INavPointItem, IPageListItem, IPageTargetItem, INavListItem, INavTargetItem
{
    public static NcxNavLabel Parse(IElement element)
    {
        var textElement = element.GetElementsByTagName("text").FirstOrDefault();
        var audioElement = element.GetElementsByTagName("audio").FirstOrDefault();
        var imgElement = element.GetElementsByTagName("img").FirstOrDefault();

        return new NcxNavLabel(NcxText.Parse(textElement),
                               NcxAudio.Parse(audioElement),
                               NcxImage.Parse(imgElement));
    }
}
