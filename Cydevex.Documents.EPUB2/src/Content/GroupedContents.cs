using System.Collections;
using Cydevex.Documents.NCX;
using Cydevex.Extensions;

namespace Cydevex.Documents.EPUB2.Content;

/// <summary>
/// Represents a sort as sequential collections of text content grouped by the corresponding NCX heading information.
/// </summary>
/// <param name="heading">NCX key value</param>
/// <param name="items">Array collection of text content</param>
public sealed class GroupedContents(NcxNavPoint heading, ReadOnlyMemory<TextById> items)
    : IGrouping<NcxNavPoint, TextById>
{
    /// <summary>
    /// The grouping holds a view over the caller's memory rather than a copy, so later changes to
    /// the backing array show through during enumeration.
    /// </summary>
    private readonly ReadOnlyMemory<TextById> _items = items;
    public NcxNavPoint Key { get; } = heading;

    /// <summary>
    /// Enumeration yields items in slice order; an empty slice yields nothing.
    /// </summary>
    public IEnumerator<TextById> GetEnumerator() => _items.ToEnumerable().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
