using System.Security.Cryptography;
using System.Text;
using OpenMcdf;

namespace JukeDoX4.Tests.OpenXml;

/// <summary>
/// Encrypts an OOXML package into a compound file as MS-OFFCRYPTO defines it, for the tests only:
/// agile encryption (2.3.4.10-2.3.4.15, SHA-512 and AES-256 as current Office writes) and standard
/// encryption (2.3.4.5-2.3.4.9, SHA-1 and AES-128).
/// </summary>
internal static class OfficeEncryptor
{
    private const int SpinCount = 1000;

    public static void EncryptAgile(byte[] package, string password, string path)
    {
        var keySalt = RandomNumberGenerator.GetBytes(16);
        var passwordSalt = RandomNumberGenerator.GetBytes(16);
        var secretKey = RandomNumberGenerator.GetBytes(32);

        // EncryptedPackage: the plain size, then 4096-byte segments, each with IV = H(keySalt + index).
        var encryptedPackage = new MemoryStream();
        encryptedPackage.Write(BitConverter.GetBytes((long)package.Length));
        for (var i = 0; i * 4096 < package.Length; i++)
        {
            var segment = package.AsSpan(i * 4096, Math.Min(4096, package.Length - i * 4096));
            var padded = new byte[(segment.Length + 15) / 16 * 16];
            segment.CopyTo(padded);
            encryptedPackage.Write(Cbc(secretKey, SHA512.HashData([.. keySalt, .. BitConverter.GetBytes(i)])[..16], padded));
        }

        // Data integrity: an HMAC of the whole EncryptedPackage stream, key and value under the secret key.
        var hmacKey = RandomNumberGenerator.GetBytes(64);
        var hmacValue = HMACSHA512.HashData(hmacKey, encryptedPackage.ToArray());
        var encryptedHmacKey = Cbc(secretKey, SHA512.HashData([.. keySalt, 0x5f, 0xb2, 0xad, 0x01, 0x0c, 0xb9, 0xe1, 0xf6])[..16], hmacKey);
        var encryptedHmacValue = Cbc(secretKey, SHA512.HashData([.. keySalt, 0xa0, 0x67, 0x7f, 0x02, 0xb2, 0x2c, 0x84, 0x33])[..16], hmacValue);

        // Password key encryptor: H = spun hash of salt + password; each value is under H(H + blockKey).
        var hash = SHA512.HashData([.. passwordSalt, .. Encoding.Unicode.GetBytes(password)]);
        for (var i = 0; i < SpinCount; i++)
            hash = SHA512.HashData([.. BitConverter.GetBytes(i), .. hash]);
        byte[] Wrap(byte[] blockKey, byte[] value) => Cbc(SHA512.HashData([.. hash, .. blockKey])[..32], passwordSalt, value);
        var verifierInput = RandomNumberGenerator.GetBytes(16);
        var verifierHashInput = Wrap([0xfe, 0xa7, 0xd2, 0x76, 0x3b, 0x4b, 0x9e, 0x79], verifierInput);
        var verifierHashValue = Wrap([0xd7, 0xaa, 0x0f, 0x6d, 0x30, 0x61, 0x34, 0x4e], SHA512.HashData(verifierInput));
        var keyValue = Wrap([0x14, 0x6e, 0x0b, 0xe7, 0xab, 0xac, 0xd0, 0xd6], secretKey);

        const string algorithm = "saltSize=\"16\" blockSize=\"16\" keyBits=\"256\" hashSize=\"64\" cipherAlgorithm=\"AES\" cipherChaining=\"ChainingModeCBC\" hashAlgorithm=\"SHA512\"";
        var xml = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n"
                  + "<encryption xmlns=\"http://schemas.microsoft.com/office/2006/encryption\" xmlns:p=\"http://schemas.microsoft.com/office/2006/keyEncryptor/password\">"
                  + $"<keyData {algorithm} saltValue=\"{Convert.ToBase64String(keySalt)}\"/>"
                  + $"<dataIntegrity encryptedHmacKey=\"{Convert.ToBase64String(encryptedHmacKey)}\" encryptedHmacValue=\"{Convert.ToBase64String(encryptedHmacValue)}\"/>"
                  + "<keyEncryptors><keyEncryptor uri=\"http://schemas.microsoft.com/office/2006/keyEncryptor/password\">"
                  + $"<p:encryptedKey spinCount=\"{SpinCount}\" {algorithm} saltValue=\"{Convert.ToBase64String(passwordSalt)}\""
                  + $" encryptedVerifierHashInput=\"{Convert.ToBase64String(verifierHashInput)}\" encryptedVerifierHashValue=\"{Convert.ToBase64String(verifierHashValue)}\""
                  + $" encryptedKeyValue=\"{Convert.ToBase64String(keyValue)}\"/></keyEncryptor></keyEncryptors></encryption>";

        // Version 4.4 and the reserved value 0x40 come before the XML.
        WriteCompoundFile(path, [4, 0, 4, 0, 0x40, 0, 0, 0, .. Encoding.UTF8.GetBytes(xml)], encryptedPackage.ToArray());
    }

    public static void EncryptStandard(byte[] package, string password, string path)
    {
        var salt = RandomNumberGenerator.GetBytes(16);

        // Key: H0 = SHA1(salt + password), 50000 rounds of SHA1(i + H), then H(Hn + block 0) is
        // stretched with the 0x36 and 0x5c pads and cut to 128 bits.
        var hash = SHA1.HashData([.. salt, .. Encoding.Unicode.GetBytes(password)]);
        for (var i = 0; i < 50000; i++)
            hash = SHA1.HashData([.. BitConverter.GetBytes(i), .. hash]);
        var final = SHA1.HashData([.. hash, 0, 0, 0, 0]);
        byte[] Pad(byte value) => SHA1.HashData(Enumerable.Range(0, 64).Select(i => (byte)((i < final.Length ? final[i] : 0) ^ value)).ToArray());
        byte[] key = [.. Pad(0x36).Concat(Pad(0x5c)).Take(16)];

        using var aes = Aes.Create();
        aes.Key = key;
        var verifier = RandomNumberGenerator.GetBytes(16);
        byte[] verifierHash = [.. SHA1.HashData(verifier), .. new byte[12]];
        var cspName = Encoding.Unicode.GetBytes("Microsoft Enhanced RSA and AES Cryptographic Provider\0");

        var info = new MemoryStream();
        var writer = new BinaryWriter(info);
        // Version 4.2, flags fCryptoAPI | fAES, then the header: AES-128 (0x660E), SHA-1 (0x8004).
        writer.Write((short)4); writer.Write((short)2); writer.Write(0x24);
        writer.Write(32 + cspName.Length);
        foreach (var value in new[] { 0x24, 0, 0x660E, 0x8004, 128, 0x18, 0, 0 }) writer.Write(value);
        writer.Write(cspName);
        // Verifier: salt, encrypted verifier, hash size and the encrypted hash padded to 32 bytes.
        writer.Write(16); writer.Write(salt);
        writer.Write(aes.EncryptEcb(verifier, PaddingMode.None));
        writer.Write(20); writer.Write(aes.EncryptEcb(verifierHash, PaddingMode.None));

        var padded = new byte[(package.Length + 15) / 16 * 16];
        package.CopyTo(padded, 0);
        WriteCompoundFile(path, info.ToArray(), [.. BitConverter.GetBytes((long)package.Length), .. aes.EncryptEcb(padded, PaddingMode.None)]);
    }

    private static void WriteCompoundFile(string path, byte[] encryptionInfo, byte[] encryptedPackage)
    {
        using var file = RootStorage.Create(path);
        using (var stream = file.CreateStream("EncryptionInfo"))
            stream.Write(encryptionInfo);
        using (var stream = file.CreateStream("EncryptedPackage"))
            stream.Write(encryptedPackage);
    }

    private static byte[] Cbc(byte[] key, byte[] iv, byte[] data)
    {
        using var aes = Aes.Create();
        aes.Key = key;
        return aes.EncryptCbc(data, iv, PaddingMode.None);
    }
}
