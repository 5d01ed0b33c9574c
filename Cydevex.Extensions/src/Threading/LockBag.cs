/*
 * Passes one value from a writer to a reader through a one-slot channel. SetValue writes the value
 * and completes the writer, and GetValue waits for it, caches it in Value and returns the cache on
 * later calls.
 */
using System.Threading.Channels;

namespace Cydevex.Extensions.Threading;

/// <summary>
/// AsyncLocker と異なり Value は T の値を返却するGetValueメソッドです
/// </summary>
public sealed class LockBag<T> : IReadonlyLockBag<T>
{
    private readonly Channel<T> _channel;

    public LockBag()
    {
        _channel = Channel.CreateBounded<T>(new BoundedChannelOptions(1)
        {
            SingleReader = true,
            SingleWriter = true,
            FullMode = BoundedChannelFullMode.Wait
        });
    }

    T Value { get; set; }

    public async Task<T> GetValue()
    {
        do
        {
            // Once the channel is completed and empty, WaitToReadAsync returns false, so later
            // calls reuse the cached Value.
            if (await _channel.Reader.WaitToReadAsync().ConfigureAwait(false) && _channel.Reader.TryRead(out var v))
            {
                Value = v;
            }
        } while (Value == null);

        return Value;
    }

    public async Task SetValue(T v)
    {
        await _channel.Writer.WriteAsync(v).ConfigureAwait(false);
        _channel.Writer.Complete();
    }
}
