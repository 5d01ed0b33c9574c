/*
 * Lengthens a float sample stream without pitch detection by repeating material where it changes
 * least. When the cache is empty, Read fills it with _framesToProcess frames of 50 ms. It finds
 * the adjacent frame pair with the smallest mean absolute difference and inserts their average
 * between them, turning N frames into N + 1. Later reads drain the cache until it is empty again.
 * A block cut short by the end of the source is served unprocessed.
 */
using NAudio.Wave;
using System;

namespace Cydevex.Extensions.Audio.Wave;

public sealed class SimpleExpandSampleProvider : ISampleProvider
{
    private readonly ISampleProvider _source;
    private readonly double _ratio;
    private readonly TimeSpan _frameTime = TimeSpan.FromMilliseconds(50);
    private readonly int _framesToProcess;
    private readonly int _frameLength;
    private readonly FloatCache _cache;

    public SimpleExpandSampleProvider(ISampleProvider source, double ratio)
    {
        _source = source;
        _ratio = ratio;
        // Frame length counts interleaved samples: 44100 Hz stereo gives 2205 × 2 = 4410 floats
        // per 50 ms.
        _frameLength = Convert.ToInt32(_frameTime.TotalSeconds * WaveFormat.SampleRate) * WaveFormat.Channels;
        // With a ratio of 1.25 this gives 1/0.25 = 4 frames read per frame inserted. A ratio of 1
        // or less gives an invalid count. A ratio of 3 or more rounds to 0, so at least 1 is used.
        _framesToProcess = Math.Max(1, Convert.ToInt32(1 / (_ratio - 1)));
        // Room for one processed block: the read frames plus the inserted one.
        _cache = new FloatCache(_frameLength * _framesToProcess + _frameLength);
    }

    public int Read(float[] buffer, int offset, int count)
    {
        var rFrameSize = _frameLength * _framesToProcess;
        var wFrameSize = rFrameSize + _frameLength;

        if (_cache.IsEmpty())
        {
            _cache.Reset();
            var (array, arrayOffset, _) = _cache.GetBuffer();
            var readSize = _source.Read(array, arrayOffset, rFrameSize);
            _cache.AdvanceWriter(readSize);
            // Only a full block is expanded; a short final read is served as read.
            if (readSize >= rFrameSize)
            {
                var readSpan = _cache.GetReadSpan(rFrameSize);
                var writeSpan = _cache.GetWriteSpan()[..wFrameSize];//一サイクル分の長さで渡す
                Expand(readSpan, writeSpan);
                // readSize equals rFrameSize here, so the writer advances by exactly one frame,
                // the inserted one.
                _cache.AdvanceWriter(wFrameSize - readSize);
            }
        }
        // Returns the length of the span the cache hands back, rather than count.
        var readSpanWk = _cache.GetReadSpan(count);
        var writeSpanWk = buffer.AsSpan(offset, count);
        readSpanWk.CopyTo(writeSpanWk);
        _cache.AdvanceReader(readSpanWk.Length);
        return readSpanWk.Length;
    }

    public WaveFormat WaveFormat => _source.WaveFormat;

    private void Expand(ReadOnlySpan<float> inSpan, Span<float> outSpan)
    {
        var minFrameIndex = GetMinimumDiffFrameIndex(inSpan);
        if (minFrameIndex < 0)
        {
            // A single frame has no pair to average, so it is repeated once.
            inSpan.CopyTo(outSpan[_frameLength..]);
            inSpan.CopyTo(outSpan);
            return;
        }
        // Frames after the pair move one frame later in the output to make room for the three
        // frames written in place of the pair.
        var restSpan = inSpan[(_frameLength * minFrameIndex + _frameLength * 2)..^0];
        var restOutSpan = outSpan[(_frameLength * minFrameIndex + _frameLength * 3)..^0];
        restSpan.CopyTo(restOutSpan);
        var sampleSpan = inSpan.Slice(_frameLength * minFrameIndex, _frameLength * 2);
        var outSwampSpan = outSpan.Slice(_frameLength * minFrameIndex, _frameLength * 3);
        ExpandCore(sampleSpan, outSwampSpan);
    }

    /// <summary>
    /// Returns the index i of the pair (i, i+1) with the lowest GetDiff, or -1 when there are fewer
    /// than two frames. Any pair under the starting 10000 can win, and ties keep the earlier pair.
    /// </summary>
    private int GetMinimumDiffFrameIndex(ReadOnlySpan<float> inSpan)
    {
        var maxFrames = inSpan.Length / _frameLength;
        var min = 10000f;
        var minIndex = -1;
        for (var i = 0; i < maxFrames - 1; i++)
        {
            var x = inSpan.Slice(i * _frameLength, _frameLength);
            var y = inSpan.Slice(i * _frameLength + _frameLength, _frameLength);
            var diff = GetDiff(x, y);
            if (diff < min)
            {
                min = diff;
                minIndex = i;
            }
        }
        return minIndex;
    }

    /// <summary>
    /// Mean absolute difference per sample; frames of unequal length score 1.
    /// </summary>
    private float GetDiff(ReadOnlySpan<float> x, ReadOnlySpan<float> y)
    {
        if (x.Length != y.Length)
        {
            return 1;
        }

        var sum = 0f;
        for (var i = 0; i < x.Length; i++)
        {
            var d = Math.Abs(x[i] - y[i]);
            sum += d;
        }

        return sum / x.Length;
    }

    /// <summary>
    /// Writes frame 1, then the sample-by-sample average of both frames, then frame 2. Samples 0.2
    /// and 0.6 give 0.2, 0.4 and 0.6.
    /// </summary>
    private void ExpandCore(ReadOnlySpan<float> inSpan, Span<float> outSpan)
    {
        var sampleSpan1 = inSpan.Slice(0, _frameLength);
        var sampleSpan2 = inSpan.Slice(_frameLength, _frameLength);
        var blockSpan1 = outSpan.Slice(0, _frameLength);
        var blockSpan2 = outSpan.Slice(_frameLength, _frameLength);
        var blockSpan3 = outSpan.Slice(_frameLength + _frameLength, _frameLength);
        sampleSpan1.CopyTo(blockSpan1);
        sampleSpan2.CopyTo(blockSpan3);
        for (var i = 0; i < sampleSpan2.Length; i++)
        {
            blockSpan2[i] = (sampleSpan1[i] + sampleSpan2[i]) / 2;
        }
    }
}
