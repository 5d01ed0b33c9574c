/*
 * Streams bytes from a pipe to a buffer writer while holding back the most recent
 * desiredTrimByteLength bytes in a fixed array. Each read either fills that array, replaces it or
 * shifts it, and whatever it pushes out is written at once, so bytes leave in input order. When
 * the pipe completes, trailing zero bytes are stripped from the held-back tail and the rest is
 * written. The private helpers copy a sequence to a writer, or strip zero bytes off its trailing
 * segments.
 */
using System.Buffers;
using System.IO.Pipelines;
using System.Runtime.CompilerServices;

namespace Cydevex.Extensions.Audio.Wave;

public static class TrimSilenceFilter
{
    /// <summary>
    /// Returns a new two-byte zero array on each access; this is the value TrimEnd strips from the
    /// tail.
    /// </summary>
    public static byte[] Silence => new byte[2];

    public static async Task TrimTail(PipeReader pipeReader, IBufferWriter<byte> bufferWriter, int desiredTrimByteLength, CancellationToken token = default)
    {
        // Holds the newest bytes not yet written, and written counts its valid leading bytes. With
        // a length of 0, every non-empty read takes the second branch and passes straight through.
        var queue = new byte[desiredTrimByteLength];
        int written = 0;
        ReadResult result;
        do
        {
            result = await pipeReader.ReadAsync(token).ConfigureAwait(false);
            // A cancelled read consumes the buffer and returns without writing the held-back
            // bytes.
            if (result.IsCanceled)
            {
                pipeReader.AdvanceTo(result.Buffer.End);
                return;
            }

            // Picks one of three cases by read size. Example with an 8-byte queue and 3 bytes
            // held: 5 new bytes fit, 8 or more replace the queue, and 6 or 7 take the shifting
            // branch.
            var noPushBack = result.Buffer.Length <= (queue.Length - written);
            var puchBack = result.Buffer.Length >= queue.Length;
            if (noPushBack)
            {
                result.Buffer.CopyTo(queue.AsSpan(written, (int)result.Buffer.Length));
                written += (int)result.Buffer.Length;
                pipeReader.AdvanceTo(result.Buffer.End);
            }
            else if (puchBack)
            {
                if (written > 0)
                {
                    bufferWriter.Write(queue.AsSpan(0, written));
                }

                // Everything except the last queue.Length bytes of this read is older than the new
                // tail, so it goes out now.
                foreach (var memory in result.Buffer.Slice(0, result.Buffer.Length - queue.Length))
                {
                    bufferWriter.Write(memory.Span);
                }
                result.Buffer.Slice(result.Buffer.Length - queue.Length).CopyTo(queue);
                written = queue.Length;
                pipeReader.AdvanceTo(result.Buffer.End);
            }
            else
            {
                // rest is how many of the oldest held bytes must leave to make room. Example:
                // queue 8, written 6 and 5 new bytes give rest 3; bytes 3 to 5 move to the front,
                // the 5 new bytes follow, and written ends at 8.
                var rest = written + result.Buffer.Length - queue.Length;
                bufferWriter.Write(queue.AsSpan(0, (int)rest));
                var remain = written - (int)rest;
                queue.AsSpan((int)rest, remain).CopyTo(queue);
                written = remain;
                result.Buffer.CopyTo(queue.AsSpan(written, (int)result.Buffer.Length));
                written += (int)result.Buffer.Length;
                pipeReader.AdvanceTo(result.Buffer.End);
            }

        } while (!result.IsCompleted);

        if (written > 0)
        {
            // The whole queue is passed, so when written is less than its length the unfilled zero
            // bytes at the end are also treated as silence and removed. TrimEnd drops single zero
            // bytes, so the length is rounded up to a whole sample again.
            var trimmed = queue.AsSpan().TrimEnd(Silence.AsSpan());
            // Example: if trimming leaves 5 bytes, 6 are written, so the last kept sample keeps
            // its zero second byte.
            bufferWriter.Write(queue.AsSpan(0, trimmed.Length + trimmed.Length % 2));
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static void CopyTo(ReadOnlySequence<byte> sequence, IBufferWriter<byte> writer)
    {
        foreach (var memory in sequence)
        {
            writer.Write(memory.Span);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static void CopyToTrimTail(ReadResult result, IBufferWriter<byte> writer, int desiredTrimSample)
    {
        var silence = new byte[2];
        var needRemains = new List<ReadOnlyMemory<byte>>();

        var shouldTail = true;
        foreach (var memory in EnumerateSegments(result.Buffer).Reverse())
        {
            var newMemory = memory;
            if (shouldTail)
            {
                var trimmed = memory.TrimEnd(silence);
                // Stays true only while a segment trims to nothing, so stripping carries on into
                // the segment before it.
                shouldTail = trimmed.Length <= 0;
                newMemory = trimmed;
            }
            needRemains.Add(newMemory);
        }

        foreach (var memory in needRemains.AsEnumerable().Reverse())
        {
            writer.Write(memory.Span);
        }
    }

    /// <summary>
    /// Wraps the sequence as an IEnumerable so LINQ's Reverse can be used, since ReadOnlySequence
    /// does not implement that interface itself.
    /// </summary>
    internal static IEnumerable<ReadOnlyMemory<byte>> EnumerateSegments(ReadOnlySequence<byte> sequence)
    {
        foreach (var memory in sequence)
        {
            yield return memory;
        }
    }
}
