/*
 * Encrypts and decrypts byte arrays with AES through a CryptoStream, using the platform's default
 * AES mode and padding. Before use, the key is forced to 32 bytes and the IV to 16 bytes, so
 * inputs of any length are accepted, and both methods need the same key and IV to round-trip.
 */
using System.Security.Cryptography;

namespace Cydevex.Extensions.Cryptography
{
    /// <summary>
    /// AES暗号に関する操作を提供する
    /// </summary>
    public static class AesEncryption
    {
        /// <summary>
        /// バイナリを暗号化する
        /// </summary>
        public static byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
        {
            // Array.Resize cuts longer arrays and pads shorter ones with zero bytes; for example,
            // a 20-byte key gains 12 trailing zeros. The caller's own arrays are not changed.
            Array.Resize(ref key, 32);
            Array.Resize(ref iv, 16);

            var aes = Aes.Create();
            aes.Key = key;
            aes.IV = iv;

            var encryptor = aes.CreateEncryptor(key, iv);
            using var ms = new MemoryStream();
            using var cryptoStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(data);
            // This writes the last padded block, which would otherwise be missing from ms.
            cryptoStream.FlushFinalBlock();

            return ms.ToArray();
        }

        /// <summary>
        /// バイナリを復号する
        /// </summary>
        public static byte[] Decrypt(byte[] data, byte[] key, byte[] iv)
        {
            Array.Resize(ref key, 32);
            Array.Resize(ref iv, 16);

            var aes = Aes.Create();
            aes.Key = key;
            aes.IV = iv;

            var encryptor = aes.CreateDecryptor(key, iv);
            using var ms = new MemoryStream(data);
            ms.Seek(0, SeekOrigin.Begin);
            using var cryptoStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Read);
            using var decryptedStream = new MemoryStream();
            cryptoStream.CopyTo(decryptedStream);
            return decryptedStream.ToArray();
        }
    }
}
