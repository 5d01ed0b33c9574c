using Cydevex.Documents.OpenXml.Encryption.Agile.Xml;

namespace Cydevex.Documents.OpenXml.Encryption.Agile;

/// <summary>
/// Decrypted package of the agile encryption: each 4096-byte segment is decrypted with the secret
/// key and an IV made from the key data salt and the segment index (MS-OFFCRYPTO 2.3.4.15).
/// </summary>
public sealed class ReadOnlyAgileDecryptPackageStream : ReadOnlyDecryptPackageStream
{
    private readonly KeyData _keyData;

    private readonly byte[] _secretKey;

    public ReadOnlyAgileDecryptPackageStream(Stream stream, KeyData keyData, byte[] secretKey)
        : base(stream, (int)keyData.BlockSize)
    {
        _keyData = keyData;
        _secretKey = secretKey;
    }

    protected override byte[] DecryptSegment(int index, byte[] encrypted, int count)
    {
        using var decryptor = _keyData.CreateDecryptor(_secretKey, BitConverter.GetBytes(index));
        return decryptor.TransformFinalBlock(encrypted, 0, count);
    }
}
