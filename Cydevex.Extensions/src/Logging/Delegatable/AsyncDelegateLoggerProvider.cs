/*
 * Gives every logger it creates the same processor, so all categories share one queue and one
 * action; Dispose blocks until that queue is drained.
 */
using Microsoft.Extensions.Logging;

namespace Cydevex.Extensions.Logging.Delegatable;

public sealed class AsyncDelegateLoggerProvider : ILoggerProvider
{
    private readonly AsyncDelegateLoggerProcessor _processor;

    public AsyncDelegateLoggerProvider(Action<DelegateLogEntry> action)
    {
        _processor = new AsyncDelegateLoggerProcessor(action);
    }

    public ILogger CreateLogger(string categoryName)
    {
        return new AsyncDelegateLogger(categoryName, _processor);
    }

    public void Dispose()
    {
        _processor.DisposeAsync().AsTask().Wait();
    }
}
