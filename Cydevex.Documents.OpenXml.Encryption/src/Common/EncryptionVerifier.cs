using System.Runtime.InteropServices;

namespace Cydevex.Documents.OpenXml.Encryption.Common;

/// <summary>
/// EncryptionVerifier of the EncryptionInfo stream (MS-OFFCRYPTO 2.3.3).
/// </summary>
public sealed record EncryptionVerifier(
    byte[] Salt,
    byte[] EncryptedVerifier,
    byte[] EncryptedVerifierHash)
{
    /// <summary>
    /// Reads the verifier from the current position of the stream.
    /// </summary>
    public static EncryptionVerifier ReadVerifier(Stream stream)
    {
        Span<byte> buffer = stackalloc byte[4];
        stream.ReadExactly(buffer);
        // The salt size (16) comes before the salt.
        var salt = new byte[MemoryMarshal.Read<uint>(buffer)];
        stream.ReadExactly(salt);
        var encryptedVerifier = new byte[16];
        stream.ReadExactly(encryptedVerifier);
        // The hash size (20 for SHA-1) comes before the encrypted hash.
        stream.ReadExactly(buffer);
        // The encrypted hash is 20 bytes with RC4 and 32 bytes (two AES blocks) with AES; it ends
        // the stream.
        var encryptedVerifierHash = new byte[Math.Min(32, stream.Length - stream.Position)];
        stream.ReadExactly(encryptedVerifierHash);
        return new EncryptionVerifier(salt, encryptedVerifier, encryptedVerifierHash);
    }
}
