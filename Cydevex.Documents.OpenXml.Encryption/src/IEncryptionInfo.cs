using System.IO;
using System.Security.Cryptography;
using OpenMcdf;

namespace Cydevex.Documents.OpenXml.Encryption;

/// <summary>
/// Password check and package decryption over the encryption described in a compound file.
/// </summary>
public interface IEncryptionInfo
{
    /// <summary>
    /// verify if the specified password is valid
    /// </summary>
    public bool VerifyPassword(string password);

    /// <summary>
    /// decrypt stream data with a password
    /// </summary>
    public Stream? DecryptPackage(CfbStream cfStream, string password);
}
