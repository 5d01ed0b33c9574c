/*
 * Presents bytes already held by a DotNext SparseBufferWriter as an NAudio WaveStream in the given
 * format. Length is captured at construction, so later writes stay invisible. Read copies from
 * Position, at most the bytes left, and advances Position by what was copied; disposing the stream
 * also disposes the writer.
 */
using DotNext;
using DotNext.Buffers;
using NAudio.Wave;
using DnMemory = DotNext.Buffers.Memory;

namespace Cydevex.Extensions.Audio.Wave;

public sealed class SparseBufferWriterWaveStream(SparseBufferWriter<byte> bufferWriter, WaveFormat waveFormat) : WaveStream
{
    public override WaveFormat WaveFormat { get; } = waveFormat;
    public override long Length { get; } = bufferWriter.WrittenCount;
    public override long Position { get; set; } = 0;

    public override int Read(byte[] buffer, int offset, int count)
    {
        var readLength = Math.Min(Length - Position, count);
        var position = bufferWriter.GetPosition(Position);
        var sequence = bufferWriter.Read(ref position, readLength);
        var span = buffer.AsSpan(offset, count);
        DnMemory.CopyTo(sequence, span, out int actuallyWrittenLength);
        Position += actuallyWrittenLength;
        return actuallyWrittenLength;
    }

    protected override void Dispose(bool disposing)
    {
        bufferWriter.Dispose();
        base.Dispose(disposing);
    }
}
