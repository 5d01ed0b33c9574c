/*
 * Turns the children of a navigation-list element into a fixed array of list items, keeping only
 * navInfo, navLabel and navTarget children.
 */
using AngleSharp.Dom;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Documents.NCX;

public sealed record NcxNavList(IEnumerable<INavListItem> Items)
{
    /// <summary>
    /// Only direct children are read, in document order. Any other local name maps to null and is
    /// filtered out, so an element with no recognised children gives an empty array. The cast on
    /// the first arm sets the result type of the switch, and ToArray parses the children once
    /// instead of on every enumeration.
    /// </summary>
    public static NcxNavList Parse(IElement navMap) => new NcxNavList(navMap.Children.Select(static element => element.LocalName switch
                                                                                                               {
                                                                                                                   "navInfo" => (INavListItem)NcxNavInfo.Parse(element),
                                                                                                                   "navLabel" => NcxNavLabel.Parse(element),
                                                                                                                   "navTarget" => NcxNavTarget.Parse(element),
                                                                                                                   _ => null,
                                                                                                               })
                                                                          .Where(static x => x is not null)
                                                                          .ToArray());
}
