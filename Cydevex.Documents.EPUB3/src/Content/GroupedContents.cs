/*
 * Pairs one navigation heading with the text chunks grouped under it, so that LINQ grouping code
 * can treat the pair as an IGrouping.
 */
using Cydevex.Documents.EPUB3.Navigation;
using Cydevex.Extensions;

namespace Cydevex.Documents.EPUB3.Content;

public sealed class GroupedContents : IGrouping<NavigationItem, TextById>
{
    public GroupedContents(NavigationItem heading, ReadOnlyMemory<TextById> items)
    {
        Key = heading;
        this._items = items;
    }

    public NavigationItem Key { get; }

    /// <summary>
    /// Each enumeration walks the stored slice through the ToEnumerable extension.
    /// </summary>
    public IEnumerator<TextById> GetEnumerator() => this._items.ToEnumerable().GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    private readonly ReadOnlyMemory<TextById> _items;
}
