/*
 * Copies everything a PipeReader yields into an IBufferWriter, segment by segment. It stops when
 * the writing side completes or a read is cancelled.
 */
using System.Buffers;
using System.IO.Pipelines;

namespace Cydevex.Extensions.IO;

public static class PipeReaderExtension
{
    public static async Task CopyToAsync(this PipeReader pipeReader, IBufferWriter<byte> bufferWriter,
        CancellationToken token = default)
    {
        ReadResult result;

        do
        {
            result = await pipeReader.ReadAsync(token).ConfigureAwait(false);

            foreach (ReadOnlyMemory<byte> segment in result.Buffer)
            {
                bufferWriter.Write(segment.Span);
            }

            // Consuming the whole buffer makes the next ReadAsync wait for new data.
            pipeReader.AdvanceTo(result.Buffer.End);

            if (result.IsCanceled) return;
        } while (result.IsCompleted is false);
    }
}
