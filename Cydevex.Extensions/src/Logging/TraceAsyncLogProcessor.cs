/*
 * Posted entries go into an unbounded channel, and one background loop formats each, writes it to
 * the trace listeners and returns it. The class is not IDisposable, so DisposeAsync is the only
 * way to end the loop, and it waits until queued entries are written.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using Cydevex.Extensions.Logging.LogBuffer;
using ZLogger;

namespace Cydevex.Extensions.Logging;

public class TraceAsyncLogProcessor : IAsyncLogProcessor
{
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly Channel<IZLoggerEntry>? _channel;
    private readonly ZLoggerOptions _options = new();
    private readonly Task _writeLoop;

    /// <summary>
    /// Initializes a new instance of the <see cref="TraceAsyncLogProcessor"/> class.
    /// </summary>
    public TraceAsyncLogProcessor()
    {
        _cancellationTokenSource = new CancellationTokenSource();
        _channel = Channel.CreateUnbounded<IZLoggerEntry>(new UnboundedChannelOptions
        {
            AllowSynchronousContinuations = false,
            SingleWriter = false,
            SingleReader = true
        });
        _writeLoop = Task.Run(WriteLoop);
    }

    public async ValueTask DisposeAsync()
    {
        try
        {
            _channel!.Writer.Complete();
            _cancellationTokenSource.Cancel();
            await _writeLoop.ConfigureAwait(false);
        }
        catch (Exception e)
        {
            Trace.WriteLine(e);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Post(IZLoggerEntry log)
    {
        // Returns false and drops the entry once DisposeAsync has completed the writer.
        _channel!.Writer.TryWrite(log);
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
                        // Formatting comes before Return, since Return hands the pooled entry back
                        // to ZLogger.
                        Trace.WriteLine(log.FormatToString(_options));
                        log.Return();
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from formatting or a listener are written to trace as well, and
                    // the loop goes on with the next entry.
                    Trace.WriteLine(e);
                }
        }
        catch (Exception e)
        {
            Trace.WriteLine(e);
        }
    }
}
