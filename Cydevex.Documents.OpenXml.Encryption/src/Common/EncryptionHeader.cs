using System.Runtime.InteropServices;

namespace Cydevex.Documents.OpenXml.Encryption.Common;

/// <summary>
/// EncryptionHeader of the EncryptionInfo stream (MS-OFFCRYPTO 2.3.2).
/// </summary>
public sealed record EncryptionHeader(uint KeySize)
{
    /// <summary>
    /// Reads the 32-bit header size and then the header itself, leaving the stream just after the
    /// header, where the verifier or the XML follows.
    /// </summary>
    public static EncryptionHeader ReadHeader(Stream stream)
    {
        Span<byte> sizeBuffer = stackalloc byte[4];
        stream.ReadExactly(sizeBuffer);
        var buffer = new byte[MemoryMarshal.Read<int>(sizeBuffer)];
        stream.ReadExactly(buffer);
        // Fields: Flags, SizeExtra, AlgID, AlgIDHash, KeySize, ProviderType, Reserved1, Reserved2,
        // then the CSP name as a null-terminated UTF-16LE string.
        return new EncryptionHeader(MemoryMarshal.Read<uint>(buffer.AsSpan(16, 4)));
    }
}
