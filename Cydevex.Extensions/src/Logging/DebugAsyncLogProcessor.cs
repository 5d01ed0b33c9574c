/*
 * Queues ZLogger entries from any thread into an unbounded channel and writes each one, formatted
 * as text, to the debug output from a single background loop started in the constructor. Post only
 * enqueues. DisposeAsync completes the channel and waits for the loop to drain it, while Dispose
 * completes it without waiting, so queued entries may still be written after Dispose returns.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using Cydevex.Extensions.Logging.LogBuffer;
using ZLogger;

namespace Cydevex.Extensions.Logging;

public sealed class DebugAsyncLogProcessor : IAsyncLogProcessor, IDisposable
{
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly Channel<IZLoggerEntry>? _channel;
    private readonly ZLoggerOptions _options = new();
    private readonly Task _writeLoop;

    /// <summary>
    /// Initializes a new instance of the <see cref="DebugAsyncLogProcessor"/> class.
    /// </summary>
    public DebugAsyncLogProcessor()
    {
        _cancellationTokenSource = new CancellationTokenSource();
        // Many threads may post but only WriteLoop reads; synchronous continuations are off so a
        // post never runs the reader's continuation on the logging thread.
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
        // TryWrite succeeds on an unbounded channel until the writer is completed; after disposal
        // it returns false and the entry is not queued.
        _channel!.Writer.TryWrite(log);
    }

    public void Dispose()
    {
        try
        {
            _channel!.Writer.Complete();
            _cancellationTokenSource.Cancel();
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
                        // Debug.WriteLine is conditional on the DEBUG symbol, so without it the
                        // call and its formatting argument are dropped and only Return runs.
                        Debug.WriteLine(log.FormatToString(_options));
                        log.Return();
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                }
        }
        catch (Exception e)
        {
            Trace.WriteLine(e);
        }
    }
}
