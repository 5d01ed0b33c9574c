/*
 * Event argument type whose single value a handler can replace after construction.
 */
namespace Cydevex.Extensions;

public class MutableEventArgs<T> : EventArgs
{
    public MutableEventArgs(T value)
    {
        Value = value;
    }

    public T Value { get; set; }
}
