/*
 * Builds a data URI by Base64-encoding the bytes on one line, with no breaks, and prefixing them
 * with data:, the given content type and ;base64,.
 */
using System.Buffers.Text;

namespace Cydevex.Documents.Docx.Converters;

public static class ByteToDataConverter
{
    public static string ConvertToDataSource(ReadOnlySpan<byte> memory, string contentType)
    {
        var base64 = Convert.ToBase64String(memory, Base64FormattingOptions.None);
        return "data:" + contentType + ";base64," + base64;
    }
}
