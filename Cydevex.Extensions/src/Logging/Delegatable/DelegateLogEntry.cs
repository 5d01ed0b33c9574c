/*
 * Captures one log call as an immutable object. The non-generic base exposes the level, event,
 * category, state as object, exception, scope list and the formatted message. The generic subclass
 * also keeps the typed state and its formatter.
 */
using Microsoft.Extensions.Logging;

namespace Cydevex.Extensions.Logging.Delegatable;

public class DelegateLogEntry
{
    protected DelegateLogEntry(LogLevel logLevel, EventId eventId, string category, object rawState, Exception? exception, string? formattedString, IReadOnlyList<object> scope)
    {
        LogLevel = logLevel;
        EventId = eventId;
        Category = category;
        Exception = exception;
        FormattedString = formattedString;
        Scope = scope;
        RawState = rawState;
    }

    public LogLevel LogLevel { get; }
    public EventId EventId { get; }
    public string Category { get; }
    public object RawState { get; }
    public Exception? Exception { get; }

    public string? FormattedString { get; }

    public IReadOnlyList<object> Scope { get; }
}

public sealed class DelegateLogEntry<TState> : DelegateLogEntry
{
    /// <summary>
    /// The formatter runs once, here, so FormattedString stays fixed even if the state changes
    /// later; an exception thrown by the formatter propagates out of this constructor.
    /// </summary>
    public DelegateLogEntry(LogLevel logLevel, EventId eventId, string category, TState state, Exception? exception, Func<TState, Exception?, string> formatter, IReadOnlyList<object> scope) : base(logLevel, eventId, category, state!, exception, formatter(state, exception), scope)
    {
        State = state;
        Formatter = formatter;
    }

    public TState State { get; }
    public Func<TState, Exception?, string> Formatter { get; }
}
