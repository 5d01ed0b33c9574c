/*
 * Runs a caller-supplied action for each posted DelegateLogEntry on one background loop fed by an
 * unbounded channel, so the posting thread never waits on the action. DisposeAsync completes the
 * channel and waits until every entry already queued has been handed to the action.
 */
using System.Diagnostics;
using System.Threading.Channels;

namespace Cydevex.Extensions.Logging.Delegatable;

public sealed class AsyncDelegateLoggerProcessor : IAsyncDisposable
{
    private readonly Action<DelegateLogEntry> _action;
    private readonly Channel<DelegateLogEntry> _channel;
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly Task _writeLoop;

    public AsyncDelegateLoggerProcessor(Action<DelegateLogEntry> action)
    {
        _action = action;
        _cancellationTokenSource = new CancellationTokenSource();
        // Any number of loggers post; only WriteLoop reads.
        _channel = Channel.CreateUnbounded<DelegateLogEntry>(new UnboundedChannelOptions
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

    public void Post(DelegateLogEntry e)
    {
        // After DisposeAsync has completed the writer, TryWrite returns false and the entry is
        // dropped.
        _channel!.Writer.TryWrite(e);
    }

    private async Task WriteLoop()
    {
        try
        {
            // WaitToReadAsync returns false only once the writer is completed and the queue is
            // empty, which ends the loop.
            while (await _channel!.Reader.WaitToReadAsync().ConfigureAwait(false))
                try
                {
                    if (_channel.Reader.TryRead(out var log))
                    {
                        // An exception from the action is traced and the loop moves on, so one
                        // failing entry does not stop delivery of the rest.
                        _action.Invoke(log);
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
