using System;
using System.CodeDom.Compiler;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Cydevex.Documents.OpenXml.Encryption.Agile.Xml;

[Serializable]
[XmlType(Namespace = "http://schemas.microsoft.com/office/2006/encryption")]
[GeneratedCode("xsd", "4.8.3928.0")]
public sealed class KeyData
{
    /// <summary>
    /// Specifies the size, in byte, of the salt value for the encrypted key. The salt must be 16 bytes.
    /// The salt must be 16 bytes.
    /// </summary>
    /// <remarks>saltSize</remarks>
    [XmlAttribute(AttributeName = "saltSize")]
    public uint SaltSize { get; set; }

    /// <summary>
    /// Represents as much of the block that is written out to the file.
    /// </summary>
    /// <remarks>blockSize</remarks>
    [XmlAttribute(AttributeName = "blockSize")]
    public uint BlockSize { get; set; }

    /// <summary>
    /// Given a hashing algorithm, key Bits can only be a fixed set of values.
    /// </summary>
    /// <remarks>keyBits</remarks>
    [XmlAttribute(AttributeName = "keyBits")]
    public uint KeyBits { get; set; }

    /// <summary>
    /// Specifies the length of the hash data, in bytes.
    /// </summary>
    /// <remarks>hashSize</remarks>
    [XmlAttribute(AttributeName = "hashSize")]
    public uint HashSize { get; set; }

    /// <summary>
    /// Any other values are invalid. 
    /// </summary>
    /// <remarks>cipherAlgorithm</remarks>
    [XmlAttribute(AttributeName = "cipherAlgorithm")]
    public string? CipherAlgorithm { get; set; }

    /// <summary>
    /// Specifies the algorithm that is used to chain blocks when using a block cipher to encrypt the document.
    /// </summary>
    /// <remarks>cipherChaining</remarks>
    [XmlAttribute(AttributeName = "cipherChaining")]
    public string? CipherChaining { get; set; }

    /// <summary>
    /// Specifies the hashing algorithm that is used to encrypt the data. 
    /// </summary>
    /// <remarks>hashAlgorithm </remarks>
    [XmlAttribute(AttributeName = "hashAlgorithm")]
    public string? HashAlgorithm { get; set; }

    /// <summary>
    /// Specifies the salt value which was used to encrypt the key value with the user password.
    /// </summary>
    /// <remarks>saltValue</remarks>
    [XmlAttribute(AttributeName = "saltValue")]
    public string? SaltValue { get; set; }

    [XmlIgnore] public uint CypherBlockBits => BlockSize * 8;

    [XmlIgnore] public uint HashBits => HashSize * 8;

    [XmlIgnore] public byte[] SaltBytes => SaltValue != null ? Convert.FromBase64String(SaltValue) : Array.Empty<byte>();

    [XmlIgnore] public bool IsValidSaltSize => SaltSize == SaltBytes.Length;

    public ICryptoTransform CreateDecryptor(byte[] secretKey, byte[] blockKey)
    {
        var iv = GetIv(blockKey);

        using var cipher = GetCipher();
        InitCipher(cipher);
        var decryptor = cipher.CreateDecryptor(secretKey, iv);
        return decryptor;
    }

    private byte[] GetIv(byte[] blockKey)
    {
        using var algorithm = GetAlgorithm();
        if (algorithm.HashSize != HashBits)
            throw new ArgumentException("", nameof(HashBits));

        algorithm.Initialize();
        algorithm.TransformBlock(SaltBytes, 0, SaltBytes.Length, null, 0);
        algorithm.TransformFinalBlock(blockKey, 0, blockKey.Length);
        var buffer = new byte[BlockSize];
        algorithm.Hash!.AsSpan(0, (int)BlockSize).CopyTo(buffer.AsSpan(0, (int)BlockSize));
        return buffer;
    }

    private HashAlgorithm GetAlgorithm()
    {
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
        algorithm.BlockSize = (int)CypherBlockBits;
        algorithm.KeySize = (int)KeyBits;
        algorithm.Padding = PaddingMode.None;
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
