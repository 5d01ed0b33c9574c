// Stands in for the ZLogger 1.x call forms: ZLog{Level}(format, args), ZLog{Level}(exception, format, args) and
// ZLog{Level}WithPayload(...). ZLogger 2 only logs interpolated strings; these forms format the message,
// append the payload as JSON and hand it on to ILogger.Log.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;

namespace ZLogger;

/// <summary>
/// Every form formats the message on the caller's thread and logs a plain string state, where
/// ZLogger 1.x passes a structured state that carries the arguments and payload for its own
/// formatters to render.
/// </summary>
public static class ZLoggerCompatExtensions
{
    private static readonly JsonSerializerOptions PayloadOptions = new()
    {
        IncludeFields = true,
        ReferenceHandler = ReferenceHandler.IgnoreCycles,
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>
    /// Formats like string.Format when arguments are given; a message without arguments is kept as is.
    /// </summary>
    private static void Write(ILogger logger, LogLevel logLevel, Exception? exception, string? format, params object?[]? args)
    {
        if (!logger.IsEnabled(logLevel)) return;
        var message = args is { Length: > 0 } && format is not null
            ? string.Format(CultureInfo.CurrentCulture, format, args)
            : format ?? "";
        // Always logs with a default EventId; the ZLogger 1.x overloads that take an EventId are
        // absent here.
        logger.Log(logLevel, default, message, exception, static (s, _) => s);
    }

    /// <summary>
    /// The payload is appended to the message as JSON (or as its ToString when it cannot be serialized).
    /// </summary>
    private static void WritePayload(ILogger logger, LogLevel logLevel, Exception? exception, object? payload, string? format, params object?[]? args)
    {
        if (!logger.IsEnabled(logLevel)) return;
        var message = args is { Length: > 0 } && format is not null
            ? string.Format(CultureInfo.CurrentCulture, format, args)
            : format ?? "";
        // The payload is joined to the message text, so every provider sees it as text; ZLogger
        // 1.x keeps it apart as a structured field.
        logger.Log(logLevel, default, message + " " + ToJson(payload), exception, static (s, _) => s);
    }

    private static string ToJson(object? payload)
    {
        if (payload is null) return "null";
        try
        {
            return JsonSerializer.Serialize(payload, payload.GetType(), PayloadOptions);
        }
        catch (Exception)
        {
            return payload.ToString() ?? "";
        }
    }

    /// <summary>
    /// Arguments arrive as a params object array, where ZLogger 1.x has generic overloads with
    /// typed arguments.
    /// </summary>
    public static void ZLogTrace(this ILogger logger, string? format, params object?[]? args)
        => Write(logger, LogLevel.Trace, null, format, args);

    public static void ZLogTrace(this ILogger logger, Exception? exception, string? format, params object?[]? args)
        => Write(logger, LogLevel.Trace, exception, format, args);

    public static void ZLogTraceWithPayload(this ILogger logger, object? payload, string? format, params object?[]? args)
        => WritePayload(logger, LogLevel.Trace, null, payload, format, args);

    public static void ZLogTraceWithPayload(this ILogger logger, Exception? exception, object? payload, string? format, params object?[]? args)
        => WritePayload(logger, LogLevel.Trace, exception, payload, format, args);

    public static void ZLogDebug(this ILogger logger, string? format, params object?[]? args)
        => Write(logger, LogLevel.Debug, null, format, args);

    public static void ZLogDebug(this ILogger logger, Exception? exception, string? format, params object?[]? args)
        => Write(logger, LogLevel.Debug, exception, format, args);

    public static void ZLogDebugWithPayload(this ILogger logger, object? payload, string? format, params object?[]? args)
        => WritePayload(logger, LogLevel.Debug, null, payload, format, args);

    public static void ZLogDebugWithPayload(this ILogger logger, Exception? exception, object? payload, string? format, params object?[]? args)
        => WritePayload(logger, LogLevel.Debug, exception, payload, format, args);

    public static void ZLogInformation(this ILogger logger, string? format, params object?[]? args)
        => Write(logger, LogLevel.Information, null, format, args);

    public static void ZLogInformation(this ILogger logger, Exception? exception, string? format, params object?[]? args)
        => Write(logger, LogLevel.Information, exception, format, args);

    public static void ZLogInformationWithPayload(this ILogger logger, object? payload, string? format, params object?[]? args)
        => WritePayload(logger, LogLevel.Information, null, payload, format, args);

    public static void ZLogInformationWithPayload(this ILogger logger, Exception? exception, object? payload, string? format, params object?[]? args)
        => WritePayload(logger, LogLevel.Information, exception, payload, format, args);

    public static void ZLogWarning(this ILogger logger, string? format, params object?[]? args)
        => Write(logger, LogLevel.Warning, null, format, args);

    public static void ZLogWarning(this ILogger logger, Exception? exception, string? format, params object?[]? args)
        => Write(logger, LogLevel.Warning, exception, format, args);

    public static void ZLogWarningWithPayload(this ILogger logger, object? payload, string? format, params object?[]? args)
        => WritePayload(logger, LogLevel.Warning, null, payload, format, args);

    public static void ZLogWarningWithPayload(this ILogger logger, Exception? exception, object? payload, string? format, params object?[]? args)
        => WritePayload(logger, LogLevel.Warning, exception, payload, format, args);

    public static void ZLogError(this ILogger logger, string? format, params object?[]? args)
        => Write(logger, LogLevel.Error, null, format, args);

    public static void ZLogError(this ILogger logger, Exception? exception, string? format, params object?[]? args)
        => Write(logger, LogLevel.Error, exception, format, args);

    public static void ZLogErrorWithPayload(this ILogger logger, object? payload, string? format, params object?[]? args)
        => WritePayload(logger, LogLevel.Error, null, payload, format, args);

    public static void ZLogErrorWithPayload(this ILogger logger, Exception? exception, object? payload, string? format, params object?[]? args)
        => WritePayload(logger, LogLevel.Error, exception, payload, format, args);

    public static void ZLogCritical(this ILogger logger, string? format, params object?[]? args)
        => Write(logger, LogLevel.Critical, null, format, args);

    public static void ZLogCritical(this ILogger logger, Exception? exception, string? format, params object?[]? args)
        => Write(logger, LogLevel.Critical, exception, format, args);

    public static void ZLogCriticalWithPayload(this ILogger logger, object? payload, string? format, params object?[]? args)
        => WritePayload(logger, LogLevel.Critical, null, payload, format, args);

    public static void ZLogCriticalWithPayload(this ILogger logger, Exception? exception, object? payload, string? format, params object?[]? args)
        => WritePayload(logger, LogLevel.Critical, exception, payload, format, args);
}
