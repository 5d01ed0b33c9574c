/*
 * Holds a log entry's already formatted text alongside its LogInfo; the other properties read from
 * LogInfo, with Timestamp rendered in local time to milliseconds.
 */
using Microsoft.Extensions.Logging;
using ZLogger;

namespace Cydevex.Extensions.Logging.LogBuffer;

public sealed record BufferedLogEntry(LogInfo LogInfo, string Message, string? PayloadString, string? ExceptionString)
{
    public string CategoryName => LogInfo.Category.Name;
    public string Timestamp => LogInfo.Timestamp.Local.ToString("yyyy/MM/dd HH:mm:ss.fff");
    public LogLevel LogLevel => LogInfo.LogLevel;
    public EventId EventId => LogInfo.EventId;
    public Exception? Exception => LogInfo.Exception;
}
