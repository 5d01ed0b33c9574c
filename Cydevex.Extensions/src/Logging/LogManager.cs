/*
 * Holds the process-wide logger factory, starting as the no-op NullLoggerFactory so loggers made
 * before setup discard their output. Loggers already created keep the factory they came from.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Cydevex.Extensions.Logging;

public static class LogManager
{
    public static ILoggerFactory LoggerFactory { get; private set; } = NullLoggerFactory.Instance;

    public static void SetLoggerFactory(ILoggerFactory loggerFactory)
    {
        // Reference comparison; passing the current factory again only logs a warning, which is
        // lost while that factory is the null one.
        if (loggerFactory == LoggerFactory)
        {
            LoggerFactory.CreateLogger(nameof(LogManager)).LogWarning("Logger Factory is the same as the current value.");
            return;
        }

        // Replacing a real factory warns through the old one before the swap.
        if (LoggerFactory != NullLoggerFactory.Instance)
        {
            LoggerFactory.CreateLogger(nameof(LogManager)).LogWarning("SetLoggerFactory() was called twice.");
        }

        LoggerFactory = loggerFactory;
    }

    public static ILogger<T> CreateLogger<T>()
    {
        return LoggerFactory.CreateLogger<T>();
    }

    public static ILogger CreateLogger(string categoryName)
    {
        return LoggerFactory.CreateLogger(categoryName);
    }
}
