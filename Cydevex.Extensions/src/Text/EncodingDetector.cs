using System.Text;
using UtfUnknown;

namespace Cydevex.Extensions.Text;

/// <summary>
/// Detects the text encoding of a stream with UTF.Unknown. Detection reads the stream, which is
/// then put back to where it was, so the caller can read it from the same place.
/// </summary>
public static class EncodingDetector
{
    static EncodingDetector()
    {
        // Shift_JIS and the other code pages are only known after the provider is registered.
        CodePageInitializer.Initialize();
    }

    /// <summary>
    /// Null when no encoding was detected.
    /// </summary>
    public static Encoding? GetEncoding(Stream stream)
    {
        var position = stream.Position;
        var result = CharsetDetector.DetectFromStream(stream);
        stream.Position = position;
        return result.Detected?.Encoding;
    }

    public static async ValueTask<Encoding?> GetEncodingAsync(Stream stream, CancellationToken cancellationToken)
    {
        var position = stream.Position;
        var result = await CharsetDetector.DetectFromStreamAsync(stream, cancellationToken).ConfigureAwait(false);
        stream.Position = position;
        return result.Detected?.Encoding;
    }

    /// <summary>
    /// Reads the rest of the stream as text; a byte-order mark wins over the detected encoding,
    /// and UTF-8 is used when nothing is detected.
    /// </summary>
    public static string ReadString(Stream stream)
    {
        var encoding = GetEncoding(stream);
        using var reader = new StreamReader(stream, encoding ?? new UTF8Encoding(), true, -1, true);
        return reader.ReadToEnd();
    }

    public static async ValueTask<string> ReadStringAsync(Stream stream, CancellationToken cancellationToken)
    {
        var encoding = await GetEncodingAsync(stream, cancellationToken).ConfigureAwait(false);
        using var reader = new StreamReader(stream, encoding ?? new UTF8Encoding(), true, -1, true);
        return await reader.ReadToEndAsync(cancellationToken).ConfigureAwait(false);
    }
}
