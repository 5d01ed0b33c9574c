/*
 * Turns an NCX pageTarget element into a page-list entry that holds its play order and its
 * navLabel and content children as items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;

namespace Cydevex.Documents.NCX;

public sealed record NcxPageTarget(int PlayOrder, IEnumerable<IPageTargetItem> Items) : IPageListItem
{
    /// <summary>
    /// Throws unless exactly one content item was parsed.
    /// </summary>
    public NcxContent Content => Items.OfType<NcxContent>().Single();

    public static NcxPageTarget Parse(IElement element)
    {
        // A missing or non-numeric playOrder becomes 0.
        var playOrder = int.TryParse(element.GetAttribute("playOrder"), out var result) ? result : 0;
        // Other child elements are dropped, and document order is kept.
        var items = element.Children
            .Select(x => x.LocalName switch
            {
                "navLabel" => (IPageTargetItem)NcxNavLabel.Parse(x),
                "content" => NcxContent.Parse(x),
                _ => null
            })
            .Where(x => x is not null)
            .ToArray()!;

        return new NcxPageTarget(playOrder, items);
    }
}
