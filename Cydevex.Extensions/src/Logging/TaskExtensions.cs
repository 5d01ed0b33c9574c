/*
 * Attaches a continuation that logs a task's exception at Error level when the task faults;
 * successful or canceled tasks log nothing.
 */
using Microsoft.Extensions.Logging;

namespace Cydevex.Extensions.Logging;

public static class TaskExtensions
{
    /// <summary>
    /// Created once at type initialization, so LogManager.SetLoggerFactory must run before first
    /// use or this logger stays on the earlier factory.
    /// </summary>
    private static readonly ILogger Logger = LogManager.LoggerFactory.CreateLogger("Unhandled Task");

    public static void FireAndForget(this Task task)
    {
        task.ContinueWith(OnFaulted, TaskContinuationOptions.OnlyOnFaulted);

        static void OnFaulted(Task t)
        {
            // Reading Exception also marks it as observed.
            Logger.OnError()?.LogError(t.Exception, "Task unhandled error");
        }
    }

    public static void FireAndForget<T>(this Task<T> task)
    {
        task.ContinueWith(OnFaulted, TaskContinuationOptions.OnlyOnFaulted);
    }

    internal static void OnFaulted<T>(Task<T> task)
    {
        Logger.OnError()?.LogError(task.Exception, "Task unhandled error");
    }
}
