using System.Buffers;
using System.Text.Json;
using Cysharp.Text;
using Cydevex.Extensions.Diagnostics;
using ZLogger;

namespace Cydevex.Extensions.Logging.LogBuffer;

public static class ZLoggerEntryExtension
{
    public static string? GetPayloadString(this IZLoggerEntry entry, ZLoggerOptions options)
    {
        var payload = entry.GetPayload();
        // Null when the entry carries no payload.
        return payload == null ? null : ObjectDumper.Dump<object>(payload, 4);
    }

    public static string? GetExceptionString(this IZLoggerEntry entry, ZLoggerOptions options)
    {
        static string Stringfy(Exception exception, ZLoggerOptions o)
        {
            // The using block releases the builder's buffer, so ToString must run inside it.
            using (var buffer = ZString.CreateUtf8StringBuilder())
            {
                o.ExceptionFormatter(buffer, exception);
                return buffer.ToString();
            }
        }

        // Null without an exception. Otherwise rendered with the configured ExceptionFormatter.
        return entry.LogInfo.Exception == null ? null : Stringfy(entry.LogInfo.Exception, options);
    }
}
