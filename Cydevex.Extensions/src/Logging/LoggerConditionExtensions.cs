/*
 * Turns an enabled-check into a nullable logger so a call can be written as
 * logger.OnDebug()?.LogDebug(...), where the null-conditional skips both the call and the
 * evaluation of its arguments when the level is off.
 */
using Microsoft.Extensions.Logging;

namespace Cydevex.Extensions.Logging;

public static class LoggerConditionExtensions
{
    /// <summary>
    /// Returns the same logger when Trace is enabled and null otherwise; the methods below differ
    /// only in level.
    /// </summary>
    public static ILogger? OnTrace(this ILogger self)
    {
        return self.IsEnabled(LogLevel.Trace) ? self : default;
    }

    public static ILogger? OnDebug(this ILogger self)
    {
        return self.IsEnabled(LogLevel.Debug) ? self : default;
    }

    public static ILogger? OnInformation(this ILogger self)
    {
        return self.IsEnabled(LogLevel.Information) ? self : default;
    }

    public static ILogger? OnWarning(this ILogger self)
    {
        return self.IsEnabled(LogLevel.Warning) ? self : default;
    }

    public static ILogger? OnError(this ILogger self)
    {
        return self.IsEnabled(LogLevel.Error) ? self : default;
    }

    public static ILogger? OnCritical(this ILogger self)
    {
        return self.IsEnabled(LogLevel.Critical) ? self : default;
    }

    /// <summary>
    /// These overloads keep the ILogger&lt;T&gt; type so the result still fits where a typed logger
    /// is expected. With AsyncDelegateLogger every level but None is enabled, so each of them
    /// returns the logger itself.
    /// </summary>
    public static ILogger<T>? OnTrace<T>(this ILogger<T> self)
    {
        return self.IsEnabled(LogLevel.Trace) ? self : default;
    }

    public static ILogger<T>? OnDebug<T>(this ILogger<T> self)
    {
        return self.IsEnabled(LogLevel.Debug) ? self : default;
    }

    public static ILogger<T>? OnInformation<T>(this ILogger<T> self)
    {
        return self.IsEnabled(LogLevel.Information) ? self : default;
    }

    public static ILogger<T>? OnWarning<T>(this ILogger<T> self)
    {
        return self.IsEnabled(LogLevel.Warning) ? self : default;
    }

    public static ILogger<T>? OnError<T>(this ILogger<T> self)
    {
        return self.IsEnabled(LogLevel.Error) ? self : default;
    }

    public static ILogger<T>? OnCritical<T>(this ILogger<T> self)
    {
        return self.IsEnabled(LogLevel.Critical) ? self : default;
    }
}
