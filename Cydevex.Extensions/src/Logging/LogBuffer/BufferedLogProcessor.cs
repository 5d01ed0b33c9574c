/*
 * Turns each ZLogger entry into a BufferedLogEntry of plain strings and adds it to a LogBuffer, on
 * one background loop fed by an unbounded channel. Post only enqueues. Both dispose paths complete
 * the channel, wait for the loop to drain it, and then dispose the buffer, so the buffer's
 * lifetime ends with this processor.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using ZLogger;

namespace Cydevex.Extensions.Logging.LogBuffer;

/// <summary>
/// A ZLogger log processor that stores entries in a <see cref="LogBuffer"/>.
/// </summary>
public class BufferedLogProcessor : IAsyncLogProcessor, IDisposable
{
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly Channel<IZLoggerEntry>? _channel;
    private readonly ZLoggerOptions _options = new();
    private readonly Task _writeLoop;

    /// <summary>
    /// Initializes a new instance of the <see cref="BufferedLogProcessor"/> class.
    /// </summary>
    public BufferedLogProcessor(LogBuffer logBuffer)
    {
        LogBuffer = logBuffer;
        _cancellationTokenSource = new CancellationTokenSource();
        _channel = Channel.CreateUnbounded<IZLoggerEntry>(new UnboundedChannelOptions
        {
            AllowSynchronousContinuations = false,
            SingleWriter = false,
            SingleReader = true
        });
        _writeLoop = Task.Run(WriteLoop);
    }

    /// <summary>
    /// Entries reach this buffer from the background loop, not from the thread that called Post.
    /// </summary>
    public LogBuffer LogBuffer { get; }

    public async ValueTask DisposeAsync()
    {
        try
        {
            _channel!.Writer.Complete();
            _cancellationTokenSource.Cancel();
            await _writeLoop.ConfigureAwait(false);

            // Runs only after the loop has ended, so no entry is posted to a disposed buffer.
            await LogBuffer.DisposeAsync()
                .ConfigureAwait(false);
        }
        catch (Exception e)
        {
            Trace.WriteLine(e);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Post(IZLoggerEntry log)
    {
        _channel!.Writer.TryWrite(log);
    }

    public void Dispose()
    {
        try
        {
            _channel!.Writer.Complete();
            _cancellationTokenSource.Dispose();
            // Blocks the calling thread until every queued entry has been added to the buffer.
            _writeLoop.GetAwaiter().GetResult();

            LogBuffer.Dispose();
        }
        catch (Exception e)
        {
            Trace.WriteLine(e);
        }
    }

    private async Task WriteLoop()
    {
        try
        {
            while (await _channel!.Reader.WaitToReadAsync().ConfigureAwait(false))
                try
                {
                    if (_channel.Reader.TryRead(out var log))
                    {
                        // All strings are built before Return, because Return hands the pooled
                        // entry back to ZLogger and it must not be read afterwards.
                        var formatted = log.FormatToString(_options);
                        var entry = new BufferedLogEntry(
                            log.LogInfo,
                            formatted,
                            log.GetPayloadString(_options),
                            log.GetExceptionString(_options)
                        );
                        LogBuffer.Post(entry);
                        log.Return();
                    }
                }
                catch (Exception e)
                {
                    // A failure on one entry is traced and the loop continues with the next.
                    Trace.WriteLine(e);
                }
        }
        catch (Exception e)
        {
            Trace.WriteLine(e);
        }
    }
}
