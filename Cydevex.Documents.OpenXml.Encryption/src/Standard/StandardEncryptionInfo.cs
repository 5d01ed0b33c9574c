/*
 * Parses the Standard-encryption info stream of an encrypted OpenXml compound file. It derives an
 * AES key from a password with iterated SHA-1, checks that key against the stored verifier, and
 * wraps the package stream in a decrypting stream. Load reads a 12-byte version/flags/size prefix,
 * then the header and the verifier. When a step fails it returns an instance with IsValid false
 * instead of throwing. GetKey, ValidateKey and GetDecryptor throw unless IsValid is true, so
 * callers should check it first.
 */
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using OpenMcdf;
using Cydevex.Documents.OpenXml.Encryption.Common;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using ZLogger;


namespace Cydevex.Documents.OpenXml.Encryption.Standard;

[Logging("StaticLogger", "_logger")]
public sealed partial record StandardEncryptionInfo : IEncryptionInfo
{
    /// <summary>
    /// Positional-style constructor; the logger is created here per instance, since it is not one
    /// of the parameters.
    /// </summary>
    public StandardEncryptionInfo(
        bool IsValid,
        short MajorVersion,
        short MinerVersion,
        int HeaderFlag,
        int HeaderSize,
        EncryptionHeader? Header,
        EncryptionVerifier? Verifier )
    {
        this.IsValid = IsValid;
        this.MajorVersion = MajorVersion;
        this.MinerVersion = MinerVersion;
        this.HeaderFlag = HeaderFlag;
        this.HeaderSize = HeaderSize;
        this.Header = Header;
        this.Verifier = Verifier;

        this._logger = Cydevex.Extensions.Logging.LogManager.CreateLogger<StandardEncryptionInfo>();
    }

    /// <summary>
    /// When IsValid is true the compiler treats Header and Verifier as non-null, which lets GetKey
    /// and ValidateKey dereference them after their IsValid guard.
    /// </summary>
    [MemberNotNullWhen( true, nameof( Header ), nameof( Verifier ) )]
    public bool IsValid { get; init; }
    
    // Header
    public short MajorVersion { get; init; }
    public short MinerVersion { get; init; }
    public int HeaderFlag { get; init; }
    public int HeaderSize { get; init; }

    public EncryptionHeader? Header { get; init; }
    public EncryptionVerifier? Verifier { get; init; }
    

    /// <summary>
    /// Kept out of data-contract serialization so only the parsed values are serialized.
    /// </summary>
    [IgnoreDataMember]
    private readonly Microsoft.Extensions.Logging.ILogger<StandardEncryptionInfo> _logger;

    /// <summary>
    /// Mirrors the constructor's parameter order so instances can be deconstructed positionally.
    /// </summary>
    public void Deconstruct(
        out bool IsValid,
        out short MajorVersion,
        out short MinerVersion,
        out int HeaderFlag,
        out int HeaderSize,
        out EncryptionHeader? Header,
        out EncryptionVerifier? Verifier )
    {
        IsValid = this.IsValid;
        MajorVersion = this.MajorVersion;
        MinerVersion = this.MinerVersion;
        HeaderFlag = this.HeaderFlag;
        HeaderSize = this.HeaderSize;
        Header = this.Header;
        Verifier = this.Verifier;
    }
    
    /// <summary>
    /// Runs the full key derivation and then the verifier check; it throws rather than returning
    /// false when this instance is not valid.
    /// </summary>
    public bool VerifyPassword( string password )
    {
        var key = this.GetKey( password );
        return ValidateKey( key );
    }

    public Stream DecryptPackage( CfbStream cfStream, string password )
    {
        return new ReadOnlyStandardDecryptPackageStream( cfStream, this, password );
    }

    public static StandardEncryptionInfo Load( RootStorage file )
    {
        // The encryption-info stream is disposed as soon as parsing returns, so the returned
        // record keeps no reference to it.
        using var stream = EncryptedOpenXml.OpenEncryptionInfo( file );

        return Load( stream );
    }

    public static StandardEncryptionInfo Load( Stream encryptionInfo )
    {
        // The fixed prefix is 2+2+4+4 bytes; anything shorter yields an invalid record with every
        // field zero.
        if ( encryptionInfo.Length < 12 )
        {
            StaticLogger.OnError()?.ZLogError( $"Too short data. {CallerInfo.Here()}" );
            return new StandardEncryptionInfo(
                false,
                0,
                0,
                0,
                0,
                null,
                null );
        }
        encryptionInfo.Seek( 0, SeekOrigin.Begin );
        Span<byte> buffer = stackalloc byte[12];
        encryptionInfo.ReadExactly( buffer );
        var majorVersion = MemoryMarshal.Read<short>( buffer[..2] );
        var minorVersion = MemoryMarshal.Read<short>( buffer[2..4] );
        // && binds tighter than ||, so this rejects a major version outside 2–4 or any minor
        // version other than 2. For example, 4.2 passes, while 4.4 and 1.2 are rejected.
        if ( majorVersion != 2
             && majorVersion != 3
             && majorVersion != 4
             || minorVersion != 2 )
        {
            StaticLogger.OnError()?.ZLogError( $"Old Version. {CallerInfo.Here()}" );
            return new StandardEncryptionInfo(
                false,
                majorVersion,
                minorVersion,
                0,
                0,
                null,
                null );
        }

        var headerFlags = MemoryMarshal.Read<int>( buffer[4..8] );
        var headerSize = MemoryMarshal.Read<int>( buffer[8..12] );

        EncryptionHeader header;
        try
        {
            // Seeks back to offset 8, the header-size field read above, so ReadHeader starts there
            // rather than after the 12-byte prefix.
            encryptionInfo.Seek( 8, SeekOrigin.Begin );
            header = EncryptionHeader.ReadHeader( encryptionInfo );
        }
        catch ( Exception ex )
        {
            StaticLogger.OnError()?.ZLogError( ex, $"Can not read header. {CallerInfo.Here()}" );
            return new StandardEncryptionInfo(
                false,
                majorVersion,
                minorVersion,
                headerFlags,
                headerSize,
                null,
                null );
        }

        EncryptionVerifier verifier;
        try
        {
            // Reads from wherever ReadHeader left the stream position, so the verifier must
            // directly follow the header.
            verifier = EncryptionVerifier.ReadVerifier( encryptionInfo );
        }
        catch ( Exception ex )
        {
            StaticLogger.OnError()?.ZLogError( ex, $"Verify failed. {CallerInfo.Here()}" );
            return new StandardEncryptionInfo(
                false,
                majorVersion,
                minorVersion,
                headerFlags,
                headerSize,
                header,
                null);
        }
        
        // Only this path sets IsValid true, and both Header and Verifier are non-null here,
        // matching the MemberNotNullWhen contract.
        return new StandardEncryptionInfo(
            true,
            majorVersion,
            minorVersion,
            headerFlags,
            headerSize,
            header,
            verifier );
    }

    /// <summary>
    ///  CryptDerivePasswordAndOrIV
    /// </summary>
    public byte[] GetKey( string password )
    {
        if ( ! this.IsValid )
            throw new Exception();

        // One SHA-1 instance serves every step below; each helper calls Initialize before hashing,
        // so the steps do not leak state into each other.
        var hashAlgorithm = this.GetHashAlgorithm();
        var salt = this.Verifier.Salt;
        var rgbPwd = this.GetInitialHash( salt, password, hashAlgorithm );
        byte[] finalHash;
        // Each round hashes the 4-byte form of the counter i followed by the previous digest, for
        // 50000 rounds numbered 0 to 49999.
        for ( int i = 0; i < 50000; i++ )
            rgbPwd = this.IterateHash( rgbPwd, i, hashAlgorithm );
        // The block key is the 4-byte encoding of zero, appended after the iterated digest.
        finalHash = this.GetFinalHash( rgbPwd, BitConverter.GetBytes( 0 ), hashAlgorithm );
        return this.GetKey( finalHash, hashAlgorithm );
    }

    public bool ValidateKey( byte[] key )
    {
        if ( ! this.IsValid )
            throw new Exception();
        var decryptor = this.GetDecryptor( key );
        var encryptedVerifier = this.Verifier.EncryptedVerifier;
        var decryptedVerifier =
            decryptor.TransformFinalBlock(
                encryptedVerifier,
                0,
                encryptedVerifier.Length );
        var encryptedVerifierHash = this.Verifier.EncryptedVerifierHash;
        var decryptedVerifierHash =
            decryptor.TransformFinalBlock(
                encryptedVerifierHash,
                0,
                encryptedVerifier.Length );
        // Only the first 16 bytes of the 20-byte SHA-1 digest are compared.
        var hash =
            this.GetHashAlgorithm()
                .ComputeHash( decryptedVerifier )
                .Take( 16 );
        var verifierHash = decryptedVerifierHash.ToArray();
        // SequenceEqual needs equal lengths as well as equal bytes, so the decrypted hash must
        // also be exactly 16 bytes long to match.
        return hash.SequenceEqual( verifierHash );
    }

    private HashAlgorithm GetHashAlgorithm()
    {
        // A new SHA-1 instance is returned on each call.
        return SHA1.Create();
    }

    /// <summary>
    ///  RgbInitialHash(salt || password)
    /// </summary>
    private byte[] GetInitialHash(
        byte[] salt,
        string password,
        HashAlgorithm hashAlgorithm )
    {
        hashAlgorithm.Initialize();

        hashAlgorithm.TransformBlock(
            salt,
            0,
            salt.Length,
            null,
            0 );

        // Encoding.Unicode gives UTF-16 little-endian bytes, two per character for BMP text, with
        // no terminator or byte-order mark.
        var passwordBytes = Encoding.Unicode.GetBytes( password );

        hashAlgorithm.TransformFinalBlock(
            passwordBytes,
            0,
            passwordBytes.Length );

        return hashAlgorithm.Hash ?? throw new Exception();
    }

    private byte[] IterateHash( byte[] hash, int i, HashAlgorithm hashAlgorithm )
    {
        hashAlgorithm.Initialize();
        var bytes = BitConverter.GetBytes( i );
        hashAlgorithm.TransformBlock(
            bytes,
            0,
            bytes.Length,
            null,
            0 );

        hashAlgorithm.TransformFinalBlock(
            hash,
            0,
            hash.Length );

        return hashAlgorithm.Hash ?? throw new Exception();
    }

    private byte[] GetFinalHash(
        byte[] hash,
        byte[] blockKey,
        HashAlgorithm hashAlgorithm )
    {
        hashAlgorithm.Initialize();
        hashAlgorithm.TransformBlock(
            hash,
            0,
            hash.Length,
            null,
            0 );

        hashAlgorithm.TransformFinalBlock(
            blockKey,
            0,
            blockKey.Length );

        return hashAlgorithm.Hash ?? throw new Exception();
    }
    
    private byte[] GetKey( byte[] finalHash, HashAlgorithm hashAlgorithm )
    {
        if ( ! this.IsValid )
            throw new Exception();
        // With a 128-bit key size, 128/8 = 16 bytes are kept. With 256 bits, 32 bytes are kept.
        // Anything larger is capped at the 40 bytes the two 20-byte halves provide.
        var length = uint.Min( ( Header!.KeySize / 8u ), 40u );
            // should be 'Min( ( m_hpList[0].KeySize_NoFlags / 8 ), ALGID_MAXKEYSIZE )'
            // KeySize_NoFlags == 128; ALGID_MAXKEYSZIE == 40
        var firstHalf = 
            GetValueX( 0x36, finalHash, hashAlgorithm )
                .ToArray();

        var secondHalf =
            GetValueX( 0x5c, finalHash, hashAlgorithm )
                .ToArray();
        
        // The two SHA-1 digests give 20 + 20 = 40 bytes, and the key is a prefix of that
        // concatenation.
        var bytes = 
            firstHalf.Concat( secondHalf )
                .ToArray()
                .Take( (int) length )
                .ToArray();
        return bytes;
    }

    private byte[] GetValueX(byte constValue, byte[] finalHash, HashAlgorithm hashAlgorithm )
    {
        // The digest is XORed into a 64-byte block, and the positions past its length (20 to 63
        // for SHA-1) hold the constant itself, as if XORed with zero.
        var buffer = new byte[64];
        // 64bytes
        for ( var i = 0; i < 64; i++ )
        {
            if ( i < finalHash.Length )
                buffer[i] = (byte)( finalHash[i] ^ constValue );
            else
                buffer[i] = constValue;
        }
        
        hashAlgorithm.Initialize();
        hashAlgorithm.TransformFinalBlock(
            buffer,
            0,
            buffer.Length );
        return hashAlgorithm.Hash ?? throw new Exception();
    }

    public ICryptoTransform GetDecryptor( byte[] key )
    {
        if ( ! this.IsValid )
            throw new Exception();
        var size = this.Header!.KeySize;
        var cipher = Aes.Create();
        cipher.KeySize = (int) size;
        // ECB with no padding decrypts each 16-byte block on its own, so the input lengths passed
        // to TransformFinalBlock must be multiples of 16.
        cipher.Mode = CipherMode.ECB;
        cipher.Padding = PaddingMode.None;;
        
        // ECB uses no IV, hence null. The key length must match the KeySize set above, or Aes
        // rejects it.
        return cipher.CreateDecryptor(
            key,
            null );

    }
}
