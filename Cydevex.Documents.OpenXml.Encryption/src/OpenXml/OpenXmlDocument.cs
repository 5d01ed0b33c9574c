using OpenMcdf;
using Cydevex.Documents.OpenXml.Encryption;

namespace Cydevex.Documents.OpenXml;

/// <summary>
/// An OOXML document on disk: a zip package, or a password-protected one kept in an OLE compound
/// file.
/// </summary>
public static class OpenXmlDocument
{
    /// <summary>
    /// Signature of an OLE compound file.
    /// </summary>
    private static ReadOnlySpan<byte> OleCfsSignature => [0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1];

    /// <summary>
    /// Whether the file starts with the OLE compound file signature.
    /// </summary>
    public static bool IsOleCfs(string path)
    {
        using var stream = File.OpenRead(path);
        Span<byte> buffer = stackalloc byte[8];
        return stream.ReadAtLeast(buffer, buffer.Length, false) == buffer.Length
               && buffer.SequenceEqual(OleCfsSignature);
    }

    /// <summary>
    /// Checks the password against the encryption information of the compound file.
    /// </summary>
    public static bool VerifyPassword(string path, string password)
    {
        using var file = RootStorage.OpenRead(path);
        return EncryptedOpenXml.LoadEncryptionInfo(file).VerifyPassword(password);
    }
}
