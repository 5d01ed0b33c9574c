/*
 * Compresses a byte array in memory to raw Deflate format. The DeflateStream is disposed before
 * ToArray runs, so its final block reaches the buffer.
 */
using System.IO.Compression;

namespace Cydevex.Extensions.IO.Compress;

public static class Deflate
{
    public static byte[] Compress(byte[] bytes)
    {
        using var ms = new MemoryStream();
        using (var s = new DeflateStream(ms, CompressionMode.Compress))
        {
            s.Write(bytes.AsSpan());
            s.Flush();
        }

        return ms.ToArray();
    }
}
