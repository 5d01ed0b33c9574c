/*
 * Parses an NCX navTarget element into its play order and its label and content items, for use
 * inside a navigation list.
 */
using AngleSharp.Dom;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Documents.NCX;

public sealed record NcxNavTarget(int PlayOrder,
                                  IEnumerable<INavTargetItem> Items) : INavListItem
{
    /// <summary>
    /// A missing or non-integer playOrder becomes 0. Only direct navLabel and content children are
    /// kept, and any other child, including a nested navTarget, is skipped. Unlike NcxNavPoint,
    /// this type therefore builds no subtree and records no level.
    /// </summary>
    public static NcxNavTarget Parse(IElement element) => new NcxNavTarget(int.TryParse(element.GetAttribute("playOrder"), out var playOrder)
                                                                               ? playOrder
                                                                               : 0,
                                                                           element.Children.Select(child => child.LocalName switch
                                                                                                            {
                                                                                                                "navLabel" => (INavTargetItem)NcxNavLabel.Parse(child),
                                                                                                                "content" => NcxContent.Parse(child),
                                                                                                                _ => null,
                                                                                                            })
                                                                                  .Where(static x => x is not null)
                                                                                  .ToArray());
}
