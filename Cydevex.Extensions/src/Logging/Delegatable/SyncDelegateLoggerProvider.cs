/*
 * Creates a new SyncDelegateLogger on each call, all forwarding to the one supplied action; it
 * holds no resources, so Dispose does nothing.
 */
using Microsoft.Extensions.Logging;

namespace Cydevex.Extensions.Logging.Delegatable;

public sealed class SyncDelegateLoggerProvider : ILoggerProvider, IDisposable
{
    private readonly Action<DelegateLogEntry> _action;

    public SyncDelegateLoggerProvider(Action<DelegateLogEntry> action) => _action = action;

    public ILogger CreateLogger(string categoryName) => new SyncDelegateLogger(categoryName, _action);

    public void Dispose()
    {
    }
}
