/*
 * Wraps a wave provider with silence on both sides: zero bytes for beginPadding, then the source
 * until it returns 0, then zero bytes for endPadding, then 0 to end the stream. Each duration
 * becomes a byte count through the format's ConvertLatencyToByteSize; for example 100 ms at 22050
 * Hz 16-bit mono gives 4410 bytes.
 */
using System;
using NAudio.Wave;

namespace Cydevex.Extensions.Audio.Wave;

public class PaddingWaveProvider : IWaveProvider {
    private readonly TimeSpan _beginPadding;

    private readonly TimeSpan _endPadding;
    private readonly IWaveProvider _source;
    /// <summary>
    /// Counted down as silence is served; when a counter reaches 0, that phase is over.
    /// </summary>
    private int _beginPaddingCount;
    private int _endPaddingCount;

    public PaddingWaveProvider(IWaveProvider source,
        TimeSpan beginPadding,
        TimeSpan endPadding) {
        _source = source;
        _beginPadding = beginPadding;
        _endPadding = endPadding;

        // Convert.ToInt32 rounds the milliseconds to the nearest whole value before the byte
        // conversion.
        _beginPaddingCount = source.WaveFormat.ConvertLatencyToByteSize(Convert.ToInt32(beginPadding.TotalMilliseconds));
        _endPaddingCount = source.WaveFormat.ConvertLatencyToByteSize(Convert.ToInt32(endPadding.TotalMilliseconds));
    }

    /// <summary>
    /// Each call serves one phase only, so a read that crosses a boundary returns fewer bytes than
    /// count.
    /// </summary>
    public int Read(byte[] buffer, int offset, int count) {
        var pre = ReadBegin(buffer, offset, count);
        if (pre > 0) return pre;

        var body = ReadSource(buffer, offset, count);
        if (body > 0) return body;

        var post = ReadEnd(buffer, offset, count);
        if (post > 0) return post;

        return 0;
    }

    public WaveFormat WaveFormat => _source.WaveFormat;

    private int ReadBegin(byte[] buffer, int offset, int count) {
        if (_beginPaddingCount <= 0)
            return 0;

        var readLength = Math.Min(_beginPaddingCount, count);
        for (var i = offset; i < offset + readLength; i++) buffer[i] = 0;
        _beginPaddingCount -= readLength;

        return readLength;
    }

    private int ReadSource(byte[] buffer, int offset, int count) {
        return _source.Read(
            buffer,
            offset,
            count
        );
    }

    private int ReadEnd(byte[] buffer, int offset, int count) {
        if (_endPaddingCount <= 0)
            return 0;

        var readLength = Math.Min(_endPaddingCount, count);
        for (var i = offset; i < offset + readLength; i++) buffer[i] = 0;
        _endPaddingCount -= readLength;

        return readLength;
    }
}
