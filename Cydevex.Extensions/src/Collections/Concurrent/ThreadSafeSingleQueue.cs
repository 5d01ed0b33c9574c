/*
 * Holds one value under a lock. Reading Value returns it and resets the slot to default, so each
 * stored value reaches one reader, while Peek reads without clearing.
 */
namespace Cydevex.Extensions.Collections.Concurrent;

public sealed class ThreadSafeSingleQueue<T>
{
    private readonly object _lockObject = new();
    private T _value;

    public T Value
    {
        get
        {
            lock (_lockObject)
            {
                var old = _value;
                _value = default!;
                return old;
            }
        }
        set
        {
            lock (_lockObject)
            {
                _value = value;
            }
        }
    }
    public T Peek() { lock (_lockObject) return _value; }
}
