using System;
using System.Buffers;
using System.Runtime.CompilerServices;

namespace Cydevex.Extensions.Audio.Wave;

/// <summary>
/// Holds a float array rented from the shared ArrayPool, with separate write and read positions. A
/// producer writes from the index and length that GetBuffer returns, then calls AdvanceWriter. A
/// consumer takes GetReadSpan, then calls AdvanceReader. Reset moves both positions back to 0.
/// </summary>
internal sealed class FloatCache {
    private readonly float[] _internalBuffer;

    public FloatCache(int size) {
        _internalBuffer = ArrayPool<float>.Shared.Rent(size);
    }

    public int WriterIndex { get; private set; }
    public int ReaderIndex { get; private set; }

    public (float[] Buffer, int Index, int Length) GetBuffer() {
        // The rented array can be longer than the requested size, so the free length runs to the
        // array's real end.
        return (_internalBuffer, WriterIndex, _internalBuffer.Length - WriterIndex);
    }

    public void AdvanceWriter(int advance) {
        WriterIndex += advance;
    }

    public void Reset() {
        WriterIndex = 0;
        ReaderIndex = 0;
    }

    public bool IsEmpty() {
        return ReaderIndex >= WriterIndex;
    }

    public Span<float> GetWriteSpan() {
        return _internalBuffer.AsSpan(ReaderIndex);
    }

    public ReadOnlySpan<float> GetReadSpan(int requestSize) {
        // Limited to the unread count; for example with the writer at 100, the reader at 60 and a
        // request of 64, the span is 40 long.
        var currentLength = Math.Min(requestSize, WriterIndex - ReaderIndex);
        return _internalBuffer.AsSpan(
            ReaderIndex,
            currentLength
        );
    }

    public void AdvanceReader(int advance) {
        ReaderIndex += advance;
    }
}
