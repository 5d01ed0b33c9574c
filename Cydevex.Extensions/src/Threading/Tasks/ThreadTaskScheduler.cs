/*
 * Runs scheduled tasks one after another on a single dedicated thread. QueueTask appends to a
 * locked linked list. The worker peeks at the first task, runs it, logs its outcome and only then
 * removes it. Inline execution is refused, so every task runs on that thread. Dispose sets Quite
 * and joins the thread, which drains the tasks already queued before exiting.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Extensions.Threading.Tasks;

[Logging("StaticLogger", "_logger")]
public sealed class ThreadTaskScheduler : TaskScheduler, IDisposable
{
    private readonly Thread _thread;

    /// <summary>
    /// Reported as one because a single thread executes all tasks.
    /// </summary>
    public override int MaximumConcurrencyLevel => 1;

    /// <summary>
    /// Shared between the queuing threads and the worker. Every access locks the list itself.
    /// </summary>
    private readonly LinkedList<Task> _tasks = new();

    [IgnoreDataMember]
    private readonly ILogger<ThreadTaskScheduler> _logger = LogManager.CreateLogger<ThreadTaskScheduler>();

    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(ThreadTaskScheduler));

    /// <summary>
    /// Create a scheduler thread tasks.
    /// </summary>
    /// <param name="threadName"></param>
    /// <param name="configure">If you want to run WPF or WinForms, you need to configure sta thread.</param>
    public ThreadTaskScheduler(string? threadName = null, Action<Thread>? configure = null)
    {
        threadName ??= nameof(ThreadTaskScheduler);
        _thread = new Thread(ThreadFunction)
        {
            Name = threadName
        };
        // configure runs before Start, because settings such as apartment state can only be
        // changed on an unstarted thread.
        configure?.Invoke(_thread);
        _thread.Start();
    }

    /// <summary>
    /// Set by Dispose. Afterwards QueueTask accepts nothing, and the worker leaves its main loop to
    /// drain.
    /// </summary>
    public bool Quite { get; private set; }

    private bool _disposed;

    public void Dispose()
    {
        if (_disposed) return;
        Quite = true;
        // Blocks until the worker has run every task still queued.
        _thread.Join();
        _disposed = true;
    }

    private void ThreadFunction()
    {
        while (!Quite)
        {
            if (PeekTask(out var task))
            {
                try
                {
                    TryExecuteTask(task);
                    // GetResult rethrows the task's outcome. Cancellation is logged at trace level
                    // and any other fault at error level, so the thread goes on to the next task.
                    task.GetAwaiter().GetResult();
                }
                catch (TaskCanceledException tc)
                {
                    _logger.OnTrace()?.ZLogTrace(tc, "TaskCanceled");
                }
                catch (OperationCanceledException oe)
                {
                    _logger.OnTrace()?.ZLogTrace(oe, "OperationCanceled");
                }
                catch (Exception e)
                {
                    _logger.OnError()?.ZLogError(e, "TaskFaulted");
                }

                // The task is removed only after it has run, so GetScheduledTasks still lists it
                // while it executes.
                TryDequeue(task);
            }
            else
            {
                // An empty queue is polled, not waited on: the thread yields its time slice and
                // checks again.
                Thread.Yield();
            }
        }

        // No task is added once Quite is set, so this drain loop ends when the list is empty.
        while (true)
        {
            if (!PeekTask(out var task))
            {
                break;
            }

            try
            {
                TryExecuteTask(task);
                task.GetAwaiter().GetResult();
            }
            catch (TaskCanceledException tc)
            {
                _logger.OnTrace()?.ZLogTrace(tc, "TaskCanceled");
            }
            catch (OperationCanceledException oe)
            {
                _logger.OnTrace()?.ZLogTrace(oe, "OperationCanceled");
            }
            catch (Exception e)
            {
                _logger.OnError()?.ZLogError(e, "TaskFaulted");
            }

            TryDequeue(task);
        }
    }

    protected override IEnumerable<Task> GetScheduledTasks()
    {
        lock (_tasks)
        {
            // Returns a copy, so callers can enumerate it without holding the lock.
            return _tasks.ToList();
        }
    }

    private bool PeekTask([NotNullWhen(true)] out Task? task)
    {
        lock (_tasks)
        {
            var node = _tasks.First;
            if (node is not null)
            {
                task = node.Value;
                return true;
            }
            task = null;
            return false;
        }
    }

    protected override void QueueTask(Task task)
    {
        lock (_tasks)
        {
            if (Quite)
            {
                return;
            }

            _tasks.AddLast(task);
        }
    }

    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
    {
        // Refusing inline execution keeps every task on the scheduler thread, even when another
        // thread waits on it.
        return false;
    }

    protected override bool TryDequeue(Task task)
    {
        lock (_tasks)
        {
            return _tasks.Remove(task);
        }
    }
}
