using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using OpenMcdf;

namespace Cydevex.Documents.OpenXml.Encryption.Agile;

/// <summary>
/// Agile encryption (version 4.4, MS-OFFCRYPTO 2.3.4.10): the password key encryptor checks the
/// password and unwraps the secret key that decrypts the package.
/// </summary>
public sealed record AgileEncryptionInfo(Xml.Encryption Encryption) : IEncryptionInfo
{
    private Xml.EncryptedKey PasswordKey
        => Encryption.KeyEncryptor?.FirstOrDefault()?.EncryptedKey
           ?? throw new InvalidDataException("No password key encryptor.");

    public bool VerifyPassword(string password) => PasswordKey.VerifyPassword(password);

    public Stream DecryptPackage(CfbStream cfStream, string password)
    {
        var secretKey = PasswordKey.GetSecretKey(password)
                        ?? throw new CryptographicException("Invalid password.");
        return new ReadOnlyAgileDecryptPackageStream(cfStream, Encryption.KeyData!, secretKey);
    }

    public static AgileEncryptionInfo Load(Stream encryptionInfo)
    {
        // The version (4 bytes) and the reserved field (4 bytes) come before the XML.
        encryptionInfo.Seek(8, SeekOrigin.Begin);
        var serializer = new XmlSerializer(typeof(Xml.Encryption));
        using var xmlReader = XmlReader.Create(encryptionInfo, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
        return new AgileEncryptionInfo((Xml.Encryption)serializer.Deserialize(xmlReader)!);
    }
}
