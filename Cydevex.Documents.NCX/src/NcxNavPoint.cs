/*
 * Represents one NCX navigation point with its play order, its nesting depth below the navMap, and
 * its label, content and child-point items. Parse recurses into child navPoint elements, so one
 * call on a top-level point builds its whole subtree, which DescendentNavPoints later walks
 * depth-first.
 */
using AngleSharp.Dom;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Documents.NCX;

public sealed record NcxNavPoint(int PlayOrder,
                                 int? Level,
                                 IEnumerable<INavPointItem> Items) : INavMapItem, INavPointItem
{
    public IEnumerable<NcxNavLabel> NavLabels => Items.OfType<NcxNavLabel>();
    public IEnumerable<NcxContent> Contents => Items.OfType<NcxContent>();
    public IEnumerable<NcxNavPoint> NavPoints => Items.OfType<NcxNavPoint>();

    /// <summary>
    /// Single throws when the point has no content child or more than one, so callers of this
    /// property rely on exactly one being present.
    /// </summary>
    public NcxContent Content => Items.OfType<NcxContent>().Single();

    public IEnumerable<NcxNavPoint> DescendentNavPoints()
    {
        foreach (var navPoint in NavPoints)
        {
            yield return navPoint;

            foreach (var descendent in navPoint.DescendentNavPoints())
            {
                yield return descendent;
            }
        }
    }

    /// <summary>
    /// Takes the Text of the first label whose Text is not null and returns its Content. It returns
    /// an empty string when no such label exists or when that Content is null.
    /// </summary>
    public string FirstLabelText() => NavLabels.Select(static x => x.Text)
                                               .FirstOrDefault(static x => x is not null)?
                                               .Content ?? "";

    public static NcxNavPoint Parse(IElement element)
    {
        // Counts the steps from this element up to the navMap. A navPoint directly under navMap
        // gets 0, and one nested inside another navPoint gets 1. With no navMap ancestor, the walk
        // ends at the root and yields null.
        static int? GetLevel(IElement element)
        {
            var element1 = element;

            var i = 0;

            while (element1.ParentElement is not null)
            {
                if (element1.ParentElement.LocalName == "navMap")
                {
                    return i;
                }

                element1 = element1.ParentElement;
                i++;
            }

            return null;
        }

        // A missing or non-numeric playOrder attribute falls back to 0.
        return new NcxNavPoint(int.TryParse(element.GetAttribute("playOrder"), out var playOrder)
                                   ? playOrder
                                   : 0,
                               GetLevel(element),
                               element.Children.Select(child => child.LocalName switch
                                                                {
                                                                    "navLabel" => (INavPointItem)NcxNavLabel.Parse(child),
                                                                    "content" => NcxContent.Parse(child),
                                                                    "navPoint" => Parse(child),
                                                                    _ => null,
                                                                })
                                      .Where(static x => x is not null)
                                      .ToArray());
    }
}
