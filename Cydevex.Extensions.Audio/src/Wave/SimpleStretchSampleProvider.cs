/*
 * Changes the length of a float sample stream by targetSampleCount / sourceSampleCount, one second
 * of source at a time. When the queue is empty, Read pulls SampleRate × Channels samples, Enqueue
 * computes the stretched length and has Expand or Shrink produce it into a RingBuffer. Both cut
 * the chunk into pieces the size of the length change and use the adjacent pair that differ least:
 * Expand repeats the first, Shrink averages the two into one.
 */
using System.Buffers;
using CommunityToolkit.HighPerformance.Buffers;
using NAudio.Wave;
using Cydevex.Extensions.Collections.Specialized;

namespace Cydevex.Extensions.Audio.Wave;

public sealed class SimpleStretchSampleProvider : ISampleProvider
{
    public SimpleStretchSampleProvider(ISampleProvider source, double sourceSampleCount, double targetSampleCount)
    {
        _ratio = targetSampleCount / sourceSampleCount;
        _source = source;
        _sourceSampleCount = sourceSampleCount;
        _targetSampleCount = targetSampleCount;
        // WaveFormat reads _source.WaveFormat, so _source must be assigned before this line.
        _processFrameSampleLength = Convert.ToInt32(WaveFormat.SampleRate) * WaveFormat.Channels;
        _temp = new float[_processFrameSampleLength];
        _buffer = new(1024 * 1024);
    }

    public WaveFormat WaveFormat => _source.WaveFormat;

    public int Read(float[] buffer, int offset, int count)
    {
        // Refills only when the queue is empty; once the source returns nothing an empty chunk is
        // queued and Read returns 0.
        if (_buffer.Count <= 0)
        {
            Enqueue();
        }

        // バッファが終わってたら終了のために0を返す
        if (_buffer.Count == 0)
        {
            return 0;
        }

        var result = _buffer.Dequeue(count);
        var result2 = result.ToArray();
        result2.AsSpan().CopyTo(buffer.AsSpan(offset));
        return result2.Length;
    }

    private void Enqueue()
    {
        float[] flattenBuffer = new float[_processFrameSampleLength];
        int readCount = _source.Read(flattenBuffer, 0, flattenBuffer.Length);
        var span = flattenBuffer.AsSpan(0, readCount);

        // Lengths are computed in whole frames, so a chunk ending mid-frame is rejected.
        if (span.Length % WaveFormat.Channels != 0)
        {
            throw new Exception();
        }

        var srcLength = span.Length;
        // Frames are scaled and rounded half away from zero, then multiplied back by Channels:
        // stereo 96000 samples at ratio 1.1 give 48000 × 1.1 = 52800 frames, 105600 samples.
        var destLength = Convert.ToInt32(Math.Round(srcLength / WaveFormat.Channels * _ratio, MidpointRounding.AwayFromZero)) * WaveFormat.Channels;

        if (srcLength == destLength)
        {
            _buffer.Enqueue(span);
            return;
        }

        if (destLength > srcLength)
        {
            using var writer = new ArrayPoolBufferWriter<float>(destLength * 2);
            Expand(span, destLength, writer);
            _buffer.Enqueue(writer.WrittenSpan);
        }
        else if (destLength < srcLength)
        {
            using var writer = new ArrayPoolBufferWriter<float>(destLength);
            Shrink(span, destLength, writer);
            _buffer.Enqueue(writer.WrittenSpan);
        }
    }

    private void Expand(ReadOnlySpan<float> span, int destLength, IBufferWriter<float> writer)
    {
        // Example: 10 samples to 12 give five pieces of 2, one written twice. With fewer than two
        // pieces the index is -1 and nothing is repeated.
        var overFrameLength = destLength - span.Length;
        var frameCount = span.Length / overFrameLength;
        var lastFrameLength = span.Length % overFrameLength;
        var minimumDiff = GetMinimumDiffFrameIndex(span, overFrameLength);

        for (var i = 0; i < frameCount; i++)
        {
            if (i == minimumDiff)
            {
                // 差分が最小のフレームを重複して書き込む
                var srcSpan = span.Slice(overFrameLength * i, overFrameLength);
                writer.Write(srcSpan);
                writer.Write(srcSpan);
            }
            else
            {
                var srcSpan = span.Slice(overFrameLength * i, overFrameLength);
                writer.Write(srcSpan);
            }
        }

        // 最後のフレームを書き込む
        writer.Write(span.Slice(span.Length - lastFrameLength, span.Length - (span.Length - lastFrameLength)));
    }

    private void Shrink(ReadOnlySpan<float> span, int destLength, IBufferWriter<float> writer)
    {
        // Example: 10 samples to 8 give pieces of 2; the chosen pair is averaged and the loop
        // skips the second, leaving 8. The index is at most frameCount - 2, so the second piece
        // exists.
        var reduceFrameLength = span.Length - destLength;
        var frameCount = span.Length / reduceFrameLength;
        var lastFrameLength = span.Length % reduceFrameLength;
        var minimumDiff = GetMinimumDiffFrameIndex(span, reduceFrameLength);
        for (var i = 0; i < frameCount; i++)
        {
            if (i == minimumDiff)
            {
                // 差分が最小のフレームを1つにまとまる
                var destBuffer = writer.GetSpan(reduceFrameLength);
                var srcSpan0 = span.Slice(reduceFrameLength * i, reduceFrameLength);
                var srcSpan1 = span.Slice((reduceFrameLength * i) + reduceFrameLength, reduceFrameLength);
                for (var j = 0; j < reduceFrameLength; j++)
                {
                    destBuffer[j] = ((float)(srcSpan0[j] + srcSpan1[j])) / 2;
                }
                writer.Advance(reduceFrameLength);

                // 足し合わせて1つにしたので残りの1つを抜かす
                i++;
            }
            else
            {
                var srcSpan = span.Slice(reduceFrameLength * i, reduceFrameLength);
                writer.Write(srcSpan);
            }
        }

        // 最後のフレームを書き込む
        writer.Write(span.Slice(span.Length - lastFrameLength, span.Length - (span.Length - lastFrameLength)));
    }

    // フレームの差分が少ないフレームを取得する
    // 同じ傾向のフレームで伸縮するためノイズになりにくくする

    private static int GetMinimumDiffFrameIndex(ReadOnlySpan<float> inSpan, int frameLength)
    {
        // Returns the first index whose piece has the smallest mean absolute difference from the
        // next; -1 with fewer than two pieces or no difference below 10000.
        var resultIndex = -1;
        var resultDiff = 10000f;
        var frameCount = inSpan.Length / frameLength;
        for (var i = 0; i < frameCount - 1; i++)
        {
            var x = inSpan.Slice(i * frameLength, frameLength);
            var y = inSpan.Slice((i * frameLength) + frameLength, frameLength);
            var diff = GetDiff(x, y);
            if (diff < resultDiff)
            {
                resultDiff = diff;
                resultIndex = i;
            }
        }
        return resultIndex;
    }

    // フレームの差分計算

    private static float GetDiff(ReadOnlySpan<float> x, ReadOnlySpan<float> y)
    {
        if (x.Length != y.Length)
        {
            return 1f;
        }

        var accum = 0f;
        for (var i = 0; i < x.Length; i++)
        {
            var diff = Math.Abs(x[i] - y[i]);
            accum += diff;
        }
        return accum / x.Length;
    }

    private readonly ISampleProvider _source;
    private readonly double _sourceSampleCount;
    private readonly double _targetSampleCount;
    private readonly double _ratio;
    private readonly int _processFrameSampleLength;
    private readonly float[] _temp;
    private readonly RingBuffer<float> _buffer;
}
