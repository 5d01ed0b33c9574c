namespace Cydevex.Extensions.Collections.Specialized;

/// <summary>
/// First-in first-out buffer of fixed capacity; enqueuing more than the free space throws.
/// </summary>
public sealed class RingBuffer<T>(int capacity)
{
    private readonly T[] _items = new T[capacity];
    private int _head;

    public int Count { get; private set; }

    public void Enqueue(ReadOnlySpan<T> items)
    {
        if (items.Length > _items.Length - Count)
        {
            throw new InvalidOperationException("RingBuffer is full.");
        }

        var tail = (_head + Count) % _items.Length;
        var first = Math.Min(items.Length, _items.Length - tail);
        items[..first].CopyTo(_items.AsSpan(tail));
        items[first..].CopyTo(_items);
        Count += items.Length;
    }

    /// <summary>
    /// Takes up to max items from the front.
    /// </summary>
    public T[] Dequeue(int max)
    {
        var result = new T[Math.Min(max, Count)];
        var first = Math.Min(result.Length, _items.Length - _head);
        _items.AsSpan(_head, first).CopyTo(result);
        _items.AsSpan(0, result.Length - first).CopyTo(result.AsSpan(first));
        _head = (_head + result.Length) % _items.Length;
        Count -= result.Length;
        return result;
    }
}
