/*
 * Turns the children of a page-list element into a fixed array of page-list items made of navInfo,
 * navLabel and pageTarget children.
 */
using AngleSharp.Dom;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Documents.NCX;

public sealed record NcxPageList(IEnumerable<IPageListItem> Items)
{
    /// <summary>
    /// Reads direct children only, in document order. Each pageTarget goes to NcxPageTarget.Parse,
    /// and unrecognised names become null and are filtered out. ToArray fixes the result, so later
    /// enumerations do not parse again.
    /// </summary>
    public static NcxPageList Parse(IElement navMap) => new NcxPageList(navMap.Children.Select(static element => element.LocalName switch
                                                                                                                 {
                                                                                                                     "navInfo" => (IPageListItem)NcxNavInfo.Parse(element),
                                                                                                                     "navLabel" => NcxNavLabel.Parse(element),
                                                                                                                     "pageTarget" => NcxPageTarget.Parse(element),
                                                                                                                     _ => null,
                                                                                                                 })
                                                                            .Where(static x => x is not null)
                                                                            .ToArray());
}
