/*
 * Adds a counted ComputeHash overload to HashAlgorithm, which Secret uses to derive key and IV
 * bytes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace Cydevex.Extensions.Cryptography
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public static class HashAlgorithmExtension
    {
        public static byte[] ComputeHash(this HashAlgorithm hashAlgorithm, byte[] bytes, int time)
        {
            var currentHash = bytes;
            // For time 0 or less the loop is skipped and the input array itself is returned.
            for (var i = 0; i < time; i++)
            {
                currentHash = hashAlgorithm.ComputeHash(bytes);
            }

            return currentHash;
        }
    }
}
