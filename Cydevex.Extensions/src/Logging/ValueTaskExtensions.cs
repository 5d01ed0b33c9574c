/*
 * Converts a ValueTask to a Task so the same fault-logging continuation can be attached; don't
 * await it afterwards.
 */
namespace Cydevex.Extensions.Logging;

public static class ValueTaskExtensions
{
    public static void FireAndForget(this ValueTask task)
    {
        task.AsTask().FireAndForget();
    }

    public static void FireAndForget<T>(this ValueTask<T> task)
    {
        task.AsTask().FireAndForget();
    }
}
