using System.Security.Cryptography;

namespace Cydevex.Documents.OpenXml.Encryption.Standard;

/// <summary>
/// Decrypted package of the standard encryption: AES in ECB mode with the key derived from the
/// password (MS-OFFCRYPTO 2.3.4.7).
/// </summary>
public sealed class ReadOnlyStandardDecryptPackageStream : ReadOnlyDecryptPackageStream
{
    private readonly ICryptoTransform _decryptor;

    public ReadOnlyStandardDecryptPackageStream(Stream stream, StandardEncryptionInfo encryptionInfo, string password)
        : base(stream, 16)
    {
        var key = encryptionInfo.GetKey(password);
        if (!encryptionInfo.ValidateKey(key))
            throw new CryptographicException("Invalid password.");
        _decryptor = encryptionInfo.GetDecryptor(key);
    }

    protected override byte[] DecryptSegment(int index, byte[] encrypted, int count)
        => _decryptor.TransformFinalBlock(encrypted, 0, count);

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            _decryptor.Dispose();
        base.Dispose(disposing);
    }
}
