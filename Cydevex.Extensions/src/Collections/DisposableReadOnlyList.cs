/*
 * Wraps disposable items in a read-only list whose Dispose disposes each item in list order.
 */
using System.Collections.ObjectModel;

namespace Cydevex.Extensions.Collections;

public sealed class DisposableReadOnlyList<T> : ReadOnlyCollection<T>, IDisposable
    where T : IDisposable
{
    public DisposableReadOnlyList(IReadOnlyList<T> list) : base(new ReadOnlyListToList<T>(list))
    {
    }

    public DisposableReadOnlyList(IList<T> list) : base(list)
    {
    }

    /// <summary>
    /// Copies the sequence with ToList, so later changes to the source are not reflected.
    /// </summary>
    public DisposableReadOnlyList(IEnumerable<T> list) : base(list.ToList())
    {
    }

    public void Dispose()
    {
        foreach (var item in this)
        {
            item.Dispose();
        }
    }
}
