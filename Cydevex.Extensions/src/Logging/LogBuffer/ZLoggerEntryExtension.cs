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
        // ZLogger 2 has no payload; the structured parameters of the message take its place. Null
        // when the entry carries none.
        var payload = entry.ParameterCount == 0
            ? null
            : Enumerable.Range(0, entry.ParameterCount).ToDictionary(entry.GetParameterKeyAsString, entry.GetParameterValue);
        return payload == null ? null : ObjectDumper.Dump<object>(payload, 4);
    }

    public static string? GetExceptionString(this IZLoggerEntry entry, ZLoggerOptions options)
    {
        static string Stringfy(Exception exception, ZLoggerOptions o)
        {
            // ZLogger 2 options carry no exception formatter, so the exception's own text is used.
            return exception.ToString();
        }

        // Null without an exception.
        return entry.LogInfo.Exception == null ? null : Stringfy(entry.LogInfo.Exception, options);
    }

    /// <summary>
    /// The entry as one line of text, formatted by the options' formatter.
    /// </summary>
    public static string FormatToString(this IZLoggerEntry entry, ZLoggerOptions options)
    {
        var buffer = new ArrayBufferWriter<byte>();
        options.CreateFormatter().FormatLogEntry(buffer, entry);
        return System.Text.Encoding.UTF8.GetString(buffer.WrittenSpan);
    }
}
