/*
 * Models an NCX navigation map as its recognised direct children and offers a depth-first walk
 * over every nav point. Parse builds the whole tree once, recursing through NcxNavPoint.Parse, and
 * Flatten reuses each point's DescendentNavPoints to reach nested levels.
 */
using AngleSharp.Dom;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Documents.NCX;

public sealed record NcxNavMap(IEnumerable<INavMapItem> Items)
{
    /// <summary>
    /// These views filter Items by runtime type on each enumeration. They keep document order and
    /// return empty sequences when no such child exists.
    /// </summary>
    public IEnumerable<NcxNavInfo> NavInfos => Items.OfType<NcxNavInfo>();
    public IEnumerable<NcxNavLabel> NavLabels => Items.OfType<NcxNavLabel>();
    public IEnumerable<NcxNavPoint> NcxNavPoints => Items.OfType<NcxNavPoint>();

    /// <summary>
    /// Gets a flattened enumeration of all the <see cref="NcxNavPoint"/> instances contained by this instance and all of its
    /// descendents.
    /// </summary>
    public IEnumerable<NcxNavPoint> Flatten()
    {
        // Pre-order: each top-level point comes before its own descendants. For points A
        // (containing B, which contains C) followed by D, the result is A, B, C, D.
        foreach (var navPoint in NcxNavPoints)
        {
            yield return navPoint;

            foreach (var descendent in navPoint.DescendentNavPoints())
            {
                yield return descendent;
            }
        }
    }

    /// <summary>
    /// Children other than navInfo, navLabel and navPoint are dropped, and nested navPoints are
    /// parsed recursively by NcxNavPoint.Parse.
    /// </summary>
    public static NcxNavMap Parse(IElement navMap) => new NcxNavMap(navMap.Children.Select(static element => element.LocalName switch
                                                                                                             {
                                                                                                                 "navInfo" => (INavMapItem)NcxNavInfo.Parse(element),
                                                                                                                 "navLabel" => NcxNavLabel.Parse(element),
                                                                                                                 "navPoint" => NcxNavPoint.Parse(element),
                                                                                                                 _ => null,
                                                                                                             })
                                                                        .Where(static x => x is not null)
                                                                        .ToArray());
}
