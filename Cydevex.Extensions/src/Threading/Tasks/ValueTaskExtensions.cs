/*
 * Converts each ValueTask to a Task so that the Task overloads attach the fault-only handler.
 */
namespace Cydevex.Extensions.Threading.Tasks;

public static class ValueTaskExtensions 
{
    public static void FireAndForget(this ValueTask task, Action<Task>? onFaulted)
    {
        task.AsTask().FireAndForget(onFaulted);
    }
    
    public static void FireAndForget<T>(this ValueTask<T> task, Action<Task<T>>? onFaulted)
    {
        task.AsTask().FireAndForget(onFaulted);
    }
}
