namespace Cydevex.Extensions.Threading;

/// <summary>
/// Serializes callers with a one-slot semaphore. A thread that already holds the lock through Lock
/// gets a no-op handle instead of blocking on itself.
/// </summary>
public sealed class AsyncLocker : IDisposable
{
    public AsyncLocker()
    {
        _semaphoreSlim = new SemaphoreSlim(1, 1);
    }

    public void Dispose()
    {
        _semaphoreSlim.Dispose();
    }

    public Thread? CurrentLocking { get; private set; }

    private readonly SemaphoreSlim _semaphoreSlim;

    public IDisposable Lock()
    {
        var thread = Thread.CurrentThread;

        // On re-entry the returned handle does nothing, so only the outermost handle releases the
        // lock.
        if (thread.Equals(CurrentLocking))
        {
            // 同一のスレッドの場合は、スキップする。
            return new DelegateDisposable(() => { });
        }

        _semaphoreSlim.Wait();
        // This is set only after the wait succeeds, so it names the thread that holds the slot.
        CurrentLocking = thread;
        return new DelegateDisposable(Release);
    }

    public async Task<IDisposable> LockAsync()
    {
        var thread = Thread.CurrentThread;

        if (thread.Equals(CurrentLocking))
        {
            // 同一のスレッドの場合は、スキップする。
            return new DelegateDisposable(() => { });
        }

        await _semaphoreSlim.WaitAsync();
        // No owner thread is recorded: an async holder moves between pool threads, and other work
        // on the thread it started from must still wait.
        return new DelegateDisposable(Release);
    }

    public void Release()
    {
        var count = _semaphoreSlim.CurrentCount;
        // The owner is cleared before the slot is handed back, so the next waiter never sees a
        // stale owner.
        CurrentLocking = null;
        _semaphoreSlim.Release();
    }
}
