/*
 * Exposes one heading and the SMIL items that follow it as an IGrouping. The items are a
 * ReadOnlyMemory slice of the shared flattened array, so no items are copied, and the key is null
 * for items before the first heading.
 */
using System.Collections;
using Cydevex.Documents.NCX;
using Cydevex.Documents.SMIL;
using Cydevex.Extensions;

namespace Cydevex.Documents.DAISY3;

public sealed class GroupedSmil : IGrouping<NcxNavPoint?, ISmilItem>
{
    private readonly ReadOnlyMemory<ISmilItem> _items;

    public GroupedSmil(NcxNavPoint? heading, ReadOnlyMemory<ISmilItem> items)
    {
        Key = heading;
        _items = items;
    }

    public NcxNavPoint? Key { get; }
    
    public IEnumerator<ISmilItem> GetEnumerator()
    {
        return _items.ToEnumerable().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
