/*
 * Handles each log call by building a DelegateLogEntry and invoking the supplied action
 * synchronously on the caller's thread, with the active scopes copied into the entry.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace Cydevex.Extensions.Logging.Delegatable;

public sealed class SyncDelegateLogger : ILogger
{
    private readonly string _category;
    private readonly Action<DelegateLogEntry> _action;
    private readonly IExternalScopeProvider _scopeProvider;

    public SyncDelegateLogger(string category, Action<DelegateLogEntry> action)
    {
        _category = category;
        _action = action;
        _scopeProvider = new LoggerExternalScopeProvider();
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        if (!IsEnabled(logLevel)) return;
        var list = new List<object>();
        // Copies the current scopes, outermost first, into a fresh list, so the entry is
        // unaffected when those scopes are later disposed.
        _scopeProvider.ForEachScope((s, l) => l.Add(s!), list);
        var entry = new DelegateLogEntry<TState>(logLevel, eventId, _category, state, exception, formatter, list);
        _action(entry);
    }

    /// <summary>
    /// Every level except None is enabled; there is no minimum level.
    /// </summary>
    public bool IsEnabled(LogLevel logLevel) => logLevel is not LogLevel.None;

    /// <summary>
    /// Scopes live in this logger's own provider, tracked per async flow, and are not shared with
    /// other loggers.
    /// </summary>
    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => _scopeProvider.Push(state);
}
