using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Cydevex.Documents.OpenXml.Encryption.Agile.Xml;

/// <summary>
/// Password key encryptor read from the encryption XML; it checks a password and unwraps the
/// package secret key using the hash and cipher named in its own attributes.
/// </summary>
[Serializable]
[XmlType(Namespace = "http://schemas.microsoft.com/office/2006/keyEncryptor/password")]
public sealed class EncryptedKey
{
    /// <summary>
    /// The block key used when decrypting the verifier hash input
    /// </summary>
    [XmlIgnore]
    private static readonly byte[] HashInputBlockKey = { 0xfe, 0xa7, 0xd2, 0x76, 0x3b, 0x4b, 0x9e, 0x79 };

    /// <summary>
    /// The block key used when encrypting the verifier hash value
    /// </summary>
    [XmlIgnore]
    private static readonly byte[] HashValueBlockKey = { 0xd7, 0xaa, 0x0f, 0x6d, 0x30, 0x61, 0x34, 0x4e };

    /// <summary>
    /// The block key used when decrypting data 
    /// </summary>
    [XmlIgnore]
    private static readonly byte[] SecretKeyBlockKey = { 0x14, 0x6e, 0x0b, 0xe7, 0xab, 0xac, 0xd0, 0xd6 };

    /// <summary>
    /// The largest spin count allowed by the agile encryption format
    /// </summary>
    private const uint MaxSpinCount = 10_000_000;

    /// <summary>
    /// Specifies the number of times to iterate the hashing of the intermediate hash value in the hash base password.
    /// </summary>
    /// <remarks>spinCount</remarks>
    [XmlAttribute("spinCount")] public uint SpinCount { get; set; }

    /// <summary>
    /// Specifies the size, in byte, of the salt value for the encrypted key. The salt must be 16 bytes.
    /// The salt must be 16 bytes.
    /// </summary>
    /// <remarks>saltSize</remarks>
    [XmlAttribute("saltSize")] public uint SaltSize { get; set; }

    /// <summary>
    /// Represents as much of the block that is written out to the file.
    /// </summary>
    /// <remarks>blockSize</remarks>
    [XmlAttribute("blockSize")] public uint BlockSize { get; set; }

    /// <summary>
    /// Given a hashing algorithm, key Bits can only be a fixed set of values.
    /// </summary>
    /// <remarks>keyBits</remarks>
    [XmlAttribute("keyBits")] public uint KeyBits { get; set; }

    /// <summary>
    /// Specifies the length of the hash data, in bytes.
    /// </summary>
    /// <remarks>hashSize</remarks>
    [XmlAttribute("hashSize")] public uint HashSize { get; set; }

    /// <summary>
    /// Any other values are invalid. 
    /// </summary>
    /// <remarks>cipherAlgorithm</remarks>
    [XmlAttribute("cipherAlgorithm")] public string CipherAlgorithm { get; set; }

    /// <summary>
    /// Specifies the algorithm that is used to chain blocks when using a block cipher to encrypt the document.
    /// </summary>
    /// <remarks>cipherChaining</remarks>
    [XmlAttribute("cipherChaining")] public string CipherChaining { get; set; }

    /// <summary>
    /// Specifies the hashing algorithm that is used to encrypt the data. 
    /// </summary>
    /// <remarks>hashAlgorithm </remarks>
    [XmlAttribute("hashAlgorithm")] public string HashAlgorithm { get; set; }

    /// <summary>
    /// Specifies the salt value which was used to encrypt the key value with the user password.
    /// </summary>
    /// <remarks>saltValue</remarks>
    [XmlAttribute("saltValue")] public string SaltValue { get; set; }

    /// <summary>
    /// Contains the encrypted salt value concatenated with itself, encrypted using user password.
    /// </summary>
    /// <remarks>encryptedVerifierHashInput, base64 string</remarks>
    [XmlAttribute("encryptedVerifierHashInput")]
    public string EncryptedVerifierHashInput { get; set; }

    /// <summary>
    /// encryptedVerifierHashValue The hash of the verifier hash input, encrypted using the user password.
    /// </summary>
    /// <remarks>encryptedVerifierHashValue, base64</remarks>
    [XmlAttribute("encryptedVerifierHashValue")]
    public string EncryptedVerifierHashValue { get; set; }

    /// <summary>
    /// Contains the encrypted key value, encrypted using the user password. 
    /// </summary>
    /// <remarks>encryptedKeyValue, base64</remarks>
    [XmlAttribute("encryptedKeyValue")] public string EncryptedKeyValue { get; set; }

    [XmlIgnore] public uint BlockBits => BlockSize * 8;

    [XmlIgnore] public uint HashBits => HashSize * 8;

    /// <summary>
    /// An absent attribute gives an empty array, while invalid base64 throws FormatException on
    /// every read.
    /// </summary>
    [XmlIgnore] public byte[] SaltBytes => SaltValue != null ? Convert.FromBase64String(SaltValue) : Array.Empty<byte>();

    /// <summary>
    /// True only when the declared salt size matches the decoded salt length.
    /// </summary>
    [XmlIgnore] public bool IsValidSaltSize => SaltSize == SaltBytes.Length;

    [XmlIgnore] public byte[] EncryptedVerifierHashInputBytes => EncryptedVerifierHashInput != null ? Convert.FromBase64String(EncryptedVerifierHashInput) : Array.Empty<byte>();

    [XmlIgnore] public byte[] EncryptedVerifierHashValueBytes => EncryptedVerifierHashValue != null ? Convert.FromBase64String(EncryptedVerifierHashValue) : Array.Empty<byte>();

    [XmlIgnore] public byte[] EncryptedKeyValueBytes => EncryptedKeyValue != null ? Convert.FromBase64String(EncryptedKeyValue) : Array.Empty<byte>();

    /// <summary>
    /// verify if the specified password is valid
    /// </summary>
    public bool VerifyPassword(string password)
    {
        // A wrong password returns false, but malformed attributes or unsupported algorithms still
        // throw.
        var passwordHash = GetPasswordHash(password);
        return VerifyPasswordHash(passwordHash);
    }

    /// <summary>
    ///  decipher the encrypted key value with a password, 
    ///  get the secret Key which is then used to decrypt the package.
    /// </summary>
    public byte[]? GetSecretKey(string password)
    {
        // The password hash is computed once and used for both the check and the key unwrap.
        var passwordHash = GetPasswordHash(password);
        if (VerifyPasswordHash(passwordHash))
            return DecryptSecretKey(passwordHash);

        // A wrong password gives null rather than an exception.
        return null;
    }

    /// <summary>
    /// Get password hash
    /// </summary>
    public byte[] GetPasswordHash(string password)
    {
        // Caps the hashing loop so a crafted file cannot make password derivation run without
        // bound.
        if (SpinCount > MaxSpinCount)
            throw new ArgumentOutOfRangeException(nameof(SpinCount), SpinCount, null);

        using var algorithm = GetAlgorithm();
        // The declared hash size must match the algorithm's real output, since key and buffer
        // sizes below are derived from it.
        if (algorithm.HashSize != HashBits)
            throw new ArgumentException(nameof(HashBits));

        algorithm.Initialize();
        // The salt is hashed before the password, and the password is UTF-16LE through
        // Encoding.Unicode; changing either order or encoding gives a different hash.
        algorithm.TransformBlock(SaltBytes, 0, SaltBytes.Length, null, 0);

        var passwordBytes = Encoding.Unicode.GetBytes(password);
        algorithm.TransformFinalBlock(passwordBytes, 0, passwordBytes.Length);
        if (algorithm.Hash == null) throw new Exception("");
        var hashBytes = algorithm.Hash;
        // Each round hashes the 4-byte little-endian counter followed by the previous hash, so
        // with a spin count of 100000 the hash is taken 100001 times in total.
        for (var i = 0; i < SpinCount; i++)
        {
            var data = BitConverter.GetBytes(i);
            algorithm.Initialize();
            algorithm.TransformBlock(data, 0, data.Length, null, 0);
            algorithm.TransformFinalBlock(hashBytes, 0, hashBytes.Length);
            hashBytes = algorithm.Hash!;
        }

        return hashBytes;
    }

    /// <summary>
    /// verify if a password hash is valid
    /// </summary>
    public bool VerifyPasswordHash(byte[] passwordHash)
    {
        // The password is correct only when the decrypted input, once hashed and encrypted again,
        // equals the stored encrypted hash value byte for byte.
        var input = DecryptVerifierHashInput(passwordHash);
        var inputHash = GetVerifierInputHash(input);
        var encryptedInputHash = EncryptVerifierInputHash(passwordHash, inputHash);
        return EncryptedVerifierHashValueBytes.SequenceEqual(encryptedInputHash);
    }

    private byte[] DecryptSecretKey(byte[] passwordHash)
    {
        using var decryptor = CreateDecryptor(passwordHash, SecretKeyBlockKey);
        return decryptor.TransformFinalBlock(EncryptedKeyValueBytes, 0, EncryptedKeyValueBytes.Length);
    }

    private byte[] DecryptVerifierHashInput(byte[] passwordHash)
    {
        using var decryptor = CreateDecryptor(passwordHash, HashInputBlockKey);
        return decryptor.TransformFinalBlock(EncryptedVerifierHashInputBytes, 0, EncryptedVerifierHashInputBytes.Length);
    }

    private byte[] GetVerifierInputHash(byte[] decryptedVerifierHashInput)
    {
        using var algorithm = GetAlgorithm();
        if (algorithm.HashSize != HashBits)
            throw new ArgumentException(nameof(HashBits));

        algorithm.Initialize();

        // Rounds the hash size up to a whole number of cipher blocks, e.g. a 20-byte hash with
        // 16-byte blocks gives 32, so the no-padding encryptor accepts it; the extra bytes stay
        // zero.
        var blockSize = (HashSize + BlockSize - 1) / BlockSize * BlockSize;
        algorithm.TransformFinalBlock(decryptedVerifierHashInput, 0, decryptedVerifierHashInput.Length);
        if (algorithm.Hash == null) throw new Exception();
        var buffer = new byte[blockSize];
        algorithm.Hash.CopyTo(buffer.AsSpan(0, algorithm.Hash.Length));
        return buffer;
    }

    private byte[] EncryptVerifierInputHash(byte[] passwordHash, byte[] verifierInputHash)
    {
        using var encryptor = CreateEncryptor(passwordHash, HashValueBlockKey);
        return encryptor.TransformFinalBlock(verifierInputHash, 0, verifierInputHash.Length);
    }

    private ICryptoTransform CreateDecryptor(byte[] passwordHash, byte[] blockKey)
    {
        using var algorithm = GetAlgorithm();
        if (algorithm.HashSize != HashBits)
            throw new ArgumentException(nameof(HashBits));

        algorithm.Initialize();
        algorithm.TransformBlock(passwordHash, 0, passwordHash.Length, null, 0);
        algorithm.TransformFinalBlock(blockKey, 0, blockKey.Length);
        // The key is the first KeyBits/8 bytes of hash(passwordHash + blockKey); KeyBits larger
        // than the hash output makes the slice throw.
        var key = algorithm.Hash!.AsSpan(0, (int)(KeyBits / 8)).ToArray();
        // The IV is the salt cut to one block, so the salt must be at least BlockSize bytes or the
        // slice throws.
        var iv = SaltBytes.AsSpan(0, (int)BlockSize).ToArray();

        var cipher = GetCipher();
        InitCipher(cipher);
        return cipher.CreateDecryptor(key, iv);
    }

    private ICryptoTransform CreateEncryptor(byte[] passwordHash, byte[] blockKey)
    {
        using var algorithm = GetAlgorithm();
        if (algorithm.HashSize != HashBits)
            throw new ArgumentException(nameof(HashBits));

        algorithm.Initialize();
        algorithm.TransformBlock(passwordHash, 0, passwordHash.Length, null, 0);
        algorithm.TransformFinalBlock(blockKey, 0, blockKey.Length);
        var key = algorithm.Hash!.AsSpan(0, (int)(KeyBits / 8)).ToArray();
        var iv = SaltBytes.AsSpan(0, (int)BlockSize).ToArray();

        var cipher = GetCipher();
        InitCipher(cipher);
        return cipher.CreateEncryptor(key, iv);
    }

    private HashAlgorithm GetAlgorithm()
    {
        // Only the hashes .NET provides are mapped; names it cannot build throw
        // NotSupportedException, and unknown names throw ArgumentOutOfRangeException.
        return HashAlgorithm switch
        {
            "SHA-1" => SHA1.Create(),
            "SHA256" => SHA256.Create(),
            "SHA384" => SHA384.Create(),
            "SHA512" => SHA512.Create(),
            "MD5" => MD5.Create(),
            "MD4" => throw new NotSupportedException(HashAlgorithm),
            "MD2" => throw new NotSupportedException(HashAlgorithm),
            "RIPEMD-128" => throw new NotSupportedException(HashAlgorithm),
            "RIPEMD-160" => throw new NotSupportedException(HashAlgorithm),
            "WHIRLPOOL" => throw new NotSupportedException(HashAlgorithm),
            _ => throw new ArgumentOutOfRangeException(nameof(HashAlgorithm), HashAlgorithm),
        };
    }

    private SymmetricAlgorithm GetCipher()
    {
        return CipherAlgorithm switch
        {
            "AES" => Aes.Create(),
            "DES" => DES.Create(),
            "3DES" => TripleDES.Create(),
            "RC2" => RC2.Create(),
            "RC4" => throw new NotSupportedException(CipherAlgorithm),
            "DESX" => throw new NotSupportedException(CipherAlgorithm),
            "3DES_112" => throw new NotSupportedException(CipherAlgorithm),
            _ => throw new ArgumentOutOfRangeException(nameof(CipherAlgorithm), CipherAlgorithm),
        };
    }

    private void InitCipher(SymmetricAlgorithm algorithm)
    {
        algorithm.BlockSize = (int)BlockBits;
        algorithm.KeySize = (int)KeyBits;
        // Padding is off, so every input must already be a whole number of blocks or the transform
        // fails.
        algorithm.Padding = PaddingMode.None;
        // Only CBC and CFB are accepted; every other chaining value, including a null one, throws.
        algorithm.Mode = CipherChaining switch
        {
            "ChainingModeCBC" => CipherMode.CBC,
            "ChainingModeCFB" => CipherMode.CFB,
            "ChainingModeECB" => throw new ArgumentOutOfRangeException(nameof(CipherChaining), CipherChaining),
            "ChainingModeOFB" => throw new ArgumentOutOfRangeException(nameof(CipherChaining), CipherChaining),
            "ChainingModeCTS" => throw new ArgumentOutOfRangeException(nameof(CipherChaining), CipherChaining),
            _ => throw new ArgumentOutOfRangeException(nameof(CipherChaining), CipherChaining),
        };
    }
}
