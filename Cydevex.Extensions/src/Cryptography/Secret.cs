/*
 * Derives an AES key and an IV from strings by SHA-512 hashing and slicing, and runs one-shot AES
 * transforms over whole arrays.
 */
using System.Security.Cryptography;
using System.Text;

namespace Cydevex.Extensions.Cryptography
{
    public static class Secret
    {
        public static Memory<byte> GetPass(string passSource, int hashCount = 10000)
        {
            using var sha512 = SHA512.Create();
            var pass = sha512.ComputeHash(Encoding.UTF8.GetBytes(passSource), hashCount)
                .AsMemory();

            // SHA-512 gives 64 bytes; this keeps bytes 16 to 47, a 32-byte view over the same
            // array.
            pass = pass.Slice(16, 32);
            return pass;
        }

        public static Memory<byte> GetIv(string ivKey, int hashCount = 1000)
        {
            using var sha512 = SHA512.Create();
            var iv = sha512
                .ComputeHash(Encoding.UTF8.GetBytes(ivKey), hashCount)
                .AsMemory();

            // Keeps bytes 24 to 39, the 16 bytes an AES IV needs.
            iv = iv.Slice(24, 16);
            return iv;
        }

        public static byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
        {
            using var aes = Aes.Create();
            // Key and IV are used as given, so their lengths must be valid for AES or
            // CreateEncryptor throws.
            return aes
                .CreateEncryptor(key, iv)
                .TransformFinalBlock(data, 0, data.Length);
        }

        public static byte[] Decrypt(byte[] data, byte[] key, byte[] iv)
        {
            using var aes = Aes.Create();
            return aes
                .CreateDecryptor(key, iv)
                .TransformFinalBlock(data, 0, data.Length);
        }
    }
}
