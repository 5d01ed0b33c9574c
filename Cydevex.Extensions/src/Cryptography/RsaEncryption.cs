/*
 * Encrypts and decrypts short byte arrays with RSA and OAEP SHA-1 padding, loading the key from
 * its XML form on each call.
 */
using System.Security.Cryptography;

namespace Cydevex.Extensions.Cryptography
{
    public static class RsaEncryption
    {
        /// <summary>
        /// 暗号化
        /// </summary>
        public static byte[] Encrypt(byte[] bytes, string publicXmlKey)
        {
            using var rsa = RSA.Create();
            rsa.FromXmlString(publicXmlKey);
            // Input is limited to the key size in bytes minus 42, for example 214 bytes for a
            // 2048-bit key; longer input throws.
            return rsa.Encrypt(bytes, RSAEncryptionPadding.OaepSHA1);
        }

        /// <summary>
        /// 復号
        /// </summary>
        public static byte[] Decrypt(byte[] encrypted, string privateXmlKey)
        {
            using var rsa = RSA.Create();
            rsa.FromXmlString(privateXmlKey);
            return rsa.Decrypt(encrypted, RSAEncryptionPadding.OaepSHA1);
        }
    }
}
