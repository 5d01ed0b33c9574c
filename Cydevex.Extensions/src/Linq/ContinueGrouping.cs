/*
 * Wraps a key and a caller's list as an IGrouping, keeping the list reference rather than copying
 * it, so enumeration reflects any later changes to that list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Extensions.Linq;
public sealed class ContinueGrouping<TKey, T> : IGrouping<TKey, T>
{
    private readonly IList<T> _list;
    public ContinueGrouping(TKey key, IList<T> list)
    {
        _list = list;
        Key = key;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    public IEnumerator<T> GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    public TKey Key { get; }
}
