using Microsoft.Extensions.Logging;
using UglyToad.PdfPig.Logging;
using Cydevex.Extensions.Logging;

using static ZLogger.ZLoggerExtensions;

namespace Cydevex.Documents.PDF;

/// <summary>
/// A logger implementation for PdfPig that wraps a <see cref="ILogger"/>.
/// </summary>
public sealed class LogInterop : ILog
{
    /// <summary>
    /// PdfPig messages are forwarded here. Each method logs only when the matching level helper
    /// returns non-null; a null result skips the ZLog call, so the message is dropped.
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// Create an instance of <see cref="LogInterop"/>.
    /// </summary>
    /// <param name="logger"></param>
    public LogInterop(ILogger logger)
    {
        _logger = logger;
    }

    /// <inheritdoc />
    public void Debug(string message) => _logger.OnDebug()?.ZLogDebug($"{message}");
    /// <inheritdoc />
    public void Debug(string message, Exception ex) => _logger.OnDebug()?.ZLogDebug(ex, $"{message}");
    /// <inheritdoc />
    public void Warn(string message) => _logger.OnWarning()?.ZLogWarning($"{message}");
    /// <inheritdoc />
    public void Error(string message) => _logger.OnError()?.ZLogError($"{message}");
    /// <inheritdoc />
    public void Error(string message, Exception ex) => _logger.OnError()?.ZLogError(ex, $"{message}");
}
