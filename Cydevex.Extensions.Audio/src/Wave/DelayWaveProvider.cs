/*
 * Puts a fixed run of silence before a wave provider: the first DelayByteSize bytes read are
 * zeros, and later reads go to the target.
 */
using NAudio.Wave;
using System;

namespace Cydevex.Extensions.Audio.Wave;

public class DelayWaveProvider : IWaveProvider {
    public DelayWaveProvider(IWaveProvider target, TimeSpan delay) {
        Target = target;
        WaveFormat = target.WaveFormat;
        var milliSeconds = Convert.ToInt32(Math.Round(delay.TotalMilliseconds));
        // The delay is first rounded to whole milliseconds; for example 100 ms at 22050 Hz 16-bit
        // mono gives 4410 bytes.
        DelayByteSize = WaveFormat.ConvertLatencyToByteSize(milliSeconds);
        DelayConsumed = 0;
    }

    public IWaveProvider Target { get; }
    public int DelayByteSize { get; }
    public int DelayConsumed { get; private set; }

    public int Read(byte[] buffer, int offset, int count) {
        var delayReadSize = ReadDelay(buffer, offset, count);
        // If the silence ends partway through a call, for example with 314 zero bytes left and
        // count 4096, the rest of that buffer is filled from the target, placed after the zeros.
        if (delayReadSize >= count) return delayReadSize;

        var readOffset = offset + delayReadSize;
        var readCount = count - delayReadSize;
        var targetReadSize = Target.Read(buffer, readOffset, readCount);

        return delayReadSize + targetReadSize;
    }

    public WaveFormat WaveFormat { get; }

    private int ReadDelay(byte[] buffer, int offset, int count) {
        var remainDelayByteSize = DelayByteSize - DelayConsumed;
        var readSize = Math.Min(count, remainDelayByteSize);

        if (readSize <= 0)
            return 0;

        for (var i = 0; i < readSize; i++)
            buffer[i + offset] = 0;

        DelayConsumed += readSize;

        return readSize;
    }
}
