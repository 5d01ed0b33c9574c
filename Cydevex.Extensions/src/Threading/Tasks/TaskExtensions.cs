/*
 * Attaches a continuation that runs only when the task faults, so the caller can drop the task. A
 * null handler becomes an empty one.
 */
namespace Cydevex.Extensions.Threading.Tasks;

public static class TaskExtensions
{
    public static void FireAndForget(this Task task, Action<Task>? onFaulted)
    {
        onFaulted ??= DoNothing;
        // The continuation task is discarded. On success or cancellation it is canceled without
        // running.
        task.ContinueWith(onFaulted, TaskContinuationOptions.OnlyOnFaulted);
        return;
        static void DoNothing(Task c) { }
    }

    public static void FireAndForget<T>(this Task<T> task, Action<Task<T>>? onFaulted)
    {
        onFaulted ??= DoNothing;
        task.ContinueWith(onFaulted, TaskContinuationOptions.OnlyOnFaulted);
        return;
        static void DoNothing(Task<T> c) { }
    }
}
