using System.Runtime.InteropServices;
using OpenMcdf;
using Cydevex.Documents.OpenXml.Encryption.Agile;
using Cydevex.Documents.OpenXml.Encryption.Extensible;
using Cydevex.Documents.OpenXml.Encryption.Standard;

namespace Cydevex.Documents.OpenXml.Encryption;

/// <summary>
/// The streams of an encrypted OOXML document kept in a compound file (MS-OFFCRYPTO 2.3.4).
/// </summary>
public static class EncryptedOpenXml
{
    public const string EncryptionInfoStreamName = "EncryptionInfo";

    public const string EncryptedPackageStreamName = "EncryptedPackage";

    public static CfbStream OpenEncryptionInfo(RootStorage file) => file.OpenStream(EncryptionInfoStreamName);

    public static CfbStream OpenEncryptedPackage(RootStorage file) => file.OpenStream(EncryptedPackageStreamName);

    /// <summary>
    /// Loads the encryption information by its version: 2.2/3.2/4.2 standard, 4.4 agile and
    /// 3.3/4.3 extensible.
    /// </summary>
    public static IEncryptionInfo LoadEncryptionInfo(RootStorage file)
    {
        using var stream = OpenEncryptionInfo(file);
        Span<byte> buffer = stackalloc byte[4];
        stream.ReadExactly(buffer);
        var majorVersion = MemoryMarshal.Read<short>(buffer[..2]);
        var minorVersion = MemoryMarshal.Read<short>(buffer[2..]);
        return (majorVersion, minorVersion) switch
        {
            (2 or 3 or 4, 2) => StandardEncryptionInfo.Load(stream),
            (4, 4) => AgileEncryptionInfo.Load(stream),
            (3 or 4, 3) => ExtensibleEncryptionInfo.Load(stream),
            _ => throw new NotSupportedException($"Encryption version {majorVersion}.{minorVersion}"),
        };
    }
}
