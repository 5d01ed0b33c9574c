/*
 * Event argument type that carries one read-only value, set at construction.
 */
namespace Cydevex.Extensions;

public class EventArgs<T> : EventArgs
{
    public EventArgs(T value)
    {
        Value = value;
    }

    public T Value { get; }
}
