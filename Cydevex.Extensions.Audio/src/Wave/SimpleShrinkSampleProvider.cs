/*
 * Shortens a float sample stream by merging the two most similar adjacent 50 ms frames of each
 * block into their average, turning N frames into N − 1. Read refills the cache with a block only
 * when it is empty, shrinks it if the whole block arrived, and then serves samples from the cache.
 */
using NAudio.Wave;
using System;

namespace Cydevex.Extensions.Audio.Wave;

public sealed class SimpleShrinkSampleProvider : ISampleProvider
{
    private readonly ISampleProvider _source;
    private readonly double _ratio;
    private readonly TimeSpan _frameTime = TimeSpan.FromMilliseconds(50);
    private readonly int _framesToProcess;
    private readonly int _frameLength;
    private readonly FloatCache _cache;

    public SimpleShrinkSampleProvider(ISampleProvider source, double ratio)
    {
        _source = source;
        _ratio = ratio;
        _frameLength = Convert.ToInt32(_frameTime.TotalSeconds * WaveFormat.SampleRate) * WaveFormat.Channels;
        // Ratio 0.8 gives 1/0.2 = 5 frames read and 4 written, and 0.75 gives 4. Ratios that round
        // to 1 or less skip shrinking in Read, for example 0.3, where 1/0.7 ≈ 1.43 rounds to 1.
        _framesToProcess = Convert.ToInt32(1 / (1 - ratio));
        _cache = new FloatCache(_frameLength * _framesToProcess);
    }

    public int Read(float[] buffer, int offset, int count)
    {
        var rFrameSize = _frameLength * _framesToProcess;
        var wFrameSize = rFrameSize - _frameLength;

        if (_cache.IsEmpty())
        {
            _cache.Reset();
            var (array, arrayOffset, _) = _cache.GetBuffer();
            var readSize = _source.Read(array, arrayOffset, rFrameSize);
            _cache.AdvanceWriter(readSize);
            // Shrinking needs a full block and at least two frames to form a pair.
            if (readSize >= rFrameSize && _framesToProcess > 1)
            {
                var readSpan = _cache.GetReadSpan(rFrameSize);
                var writeSpan = _cache.GetWriteSpan()[..wFrameSize];//一サイクル分の長さで渡す
                Shrink(readSpan, writeSpan);

                // readSize equals rFrameSize here, so this passes −_frameLength, pulling the write
                // end back to the block's shortened length.
                _cache.AdvanceWriter(wFrameSize - readSize);
            }
        }
        var readSpanWk = _cache.GetReadSpan(count);
        var writeSpanWk = buffer.AsSpan(offset, count);
        readSpanWk.CopyTo(writeSpanWk);
        _cache.AdvanceReader(readSpanWk.Length);
        return readSpanWk.Length;
    }

    public WaveFormat WaveFormat => _source.WaveFormat;

    /// <summary>
    /// The merged frame takes the pair's first slot, and frames after the pair move down by one
    /// frame. ShrinkCore runs first because, if the spans share the cache's storage, the tail copy
    /// lands on the pair's second frame.
    /// </summary>
    private void Shrink(ReadOnlySpan<float> inSpan, Span<float> outSpan)
    {
        var minFrameIndex = GetMinimumDiffFrameIndex(inSpan);
        var sampleSpan = inSpan.Slice(_frameLength * minFrameIndex, _frameLength * 2);
        var outSwampSpan = outSpan.Slice(_frameLength * minFrameIndex, _frameLength);
        ShrinkCore(sampleSpan, outSwampSpan);
        var restSpan = inSpan[(_frameLength * minFrameIndex + _frameLength * 2)..^0];
        var restOutSpan = outSpan[(_frameLength * minFrameIndex + _frameLength)..^0];
        restSpan.CopyTo(restOutSpan);
    }

    /// <summary>
    /// Returns the index i of the adjacent pair with the lowest mean absolute difference; earlier
    /// pairs win ties.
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
    /// Mean absolute difference per sample; unequal lengths score 1.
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
    /// Writes one frame, the sample-by-sample mean of the pair: 0.2 and 0.6 give 0.4.
    /// </summary>
    private void ShrinkCore(ReadOnlySpan<float> inSpan, Span<float> outSpan)
    {
        var sampleSpan1 = inSpan.Slice(0, _frameLength);
        var sampleSpan2 = inSpan.Slice(_frameLength, _frameLength);
        var blockSpan = outSpan.Slice(0, _frameLength);
        for (var i = 0; i < sampleSpan2.Length; i++)
        {
            blockSpan[i] = (sampleSpan1[i] + sampleSpan2[i]) / 2;
        }
    }
}
