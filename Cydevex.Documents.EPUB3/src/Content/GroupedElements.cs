/*
 * Same shape as GroupedContents, but pairs a navigation heading with the HTML elements grouped
 * under it as an IGrouping.
 */
using AngleSharp.Dom;

using Cydevex.Documents.EPUB3.Navigation;
using Cydevex.Extensions;

namespace Cydevex.Documents.EPUB3.Content;

public sealed class GroupedElements : IGrouping<NavigationItem, IElement>
{
    public GroupedElements(NavigationItem heading , ReadOnlyMemory<IElement> items)
    {
        Key = heading;
        this._items  = items;
    }
    public NavigationItem Key { get; }
    
    /// <summary>
    /// Enumerates the stored ReadOnlyMemory slice through ToEnumerable. The slice refers to the
    /// caller's memory rather than a copy.
    /// </summary>
    public IEnumerator<IElement> GetEnumerator() => this._items.ToEnumerable().GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    private readonly ReadOnlyMemory<IElement> _items;
}
