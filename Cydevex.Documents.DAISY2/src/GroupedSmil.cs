/*
 * A group of SMIL items cut from one shared sequence by GroupHeadingNavigation. The items are held
 * as a ReadOnlyMemory slice and enumerated on demand.
 */
using Cydevex.Documents.DAISY2.NCC;
using Cydevex.Documents.SMIL;
using Cydevex.Extensions;

namespace Cydevex.Documents.DAISY2;

public sealed class GroupedSmil : IGrouping<NccHeading, ISmilItem>
{
    /// <summary>
    /// heading に紐づいている item コレクション取り出します。
    /// </summary>
    private readonly ReadOnlyMemory<ISmilItem> _items;

    public GroupedSmil(NccHeading? heading, ReadOnlyMemory<ISmilItem> items)
    {
        // The null-forgiving operator lets the leading group carry a null Key despite the
        // non-nullable type, so callers must test the Key for null.
        Key = heading!;

        _items = items;
    }

    public NccHeading Key { get; }


    public IEnumerator<ISmilItem> GetEnumerator()
    {
        return _items.ToEnumerable().GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
