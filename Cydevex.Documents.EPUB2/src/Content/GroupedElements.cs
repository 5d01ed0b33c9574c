/*
 * Groups a run of parsed elements under one NCX navigation point as a LINQ grouping, so callers
 * can read the heading as the key and enumerate its elements.
 */
using System.Collections;
using AngleSharp.Dom;
using Cydevex.Documents.NCX;
using Cydevex.Extensions;

namespace Cydevex.Documents.EPUB2.Content;

public sealed class GroupedElements(NcxNavPoint heading, ReadOnlyMemory<IElement> items)
    : IGrouping<NcxNavPoint, IElement>
{
    private readonly ReadOnlyMemory<IElement> _items = items;
    public NcxNavPoint Key { get; } = heading;

    public IEnumerator<IElement> GetEnumerator() => _items.ToEnumerable().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
