/*
 * Builds a DelegateLogEntry for each log call, with a snapshot of the active scopes, and hands it
 * to a shared AsyncDelegateLoggerProcessor, which delivers it later on its own thread.
 */
using Microsoft.Extensions.Logging;

namespace Cydevex.Extensions.Logging.Delegatable;

public sealed class AsyncDelegateLogger : ILogger
{
    private readonly string _category;
    private readonly AsyncDelegateLoggerProcessor _processor;
    private readonly IExternalScopeProvider _scopeProvider;

    public AsyncDelegateLogger(string category, AsyncDelegateLoggerProcessor processor)
    {
        _category = category;
        // Each logger has its own scope provider, so scopes begun on one logger instance are not
        // seen by another.
        _scopeProvider = new LoggerExternalScopeProvider();
        _processor = processor;
    }

    public void Log<TState>(
        LogLevel logLevel,
        EventId eventId,
        TState state,
        Exception? exception,
        Func<TState, Exception?, string> formatter)
    {
        if (!IsEnabled(logLevel))
        {
            return;
        }

        // Scopes are copied into a new list now, so the entry keeps them even if they end before
        // the processor runs.
        var scopeList = new List<object>();
        _scopeProvider.ForEachScope(static (scope, states) => { states.Add(scope!); }, scopeList);

        var entry = new DelegateLogEntry<TState>(logLevel, eventId, _category, state, exception, formatter, scopeList);
        _processor.Post(entry);
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        // Every level except None counts as enabled.
        return logLevel != LogLevel.None;
    }

    public IDisposable? BeginScope<TState>(TState state)
        where TState : notnull
    {
        return _scopeProvider.Push(state);
    }
}
