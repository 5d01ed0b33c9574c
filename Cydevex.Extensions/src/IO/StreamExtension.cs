/*
 * Both methods pass the stream straight to EncodingDetector, one blocking and one with
 * cancellation, and add no logic of their own.
 */
using Cydevex.Extensions.Text;

namespace Cydevex.Extensions.IO;

public static class StreamExtension
{
    public static string ReadAsText(this Stream s)
    {
        return EncodingDetector.ReadString(s);
    }

    public static ValueTask<string> ReadAsTextAsync(this Stream s, CancellationToken cancellationToken)
    {
        return EncodingDetector.ReadStringAsync(s, cancellationToken);
    }
}
