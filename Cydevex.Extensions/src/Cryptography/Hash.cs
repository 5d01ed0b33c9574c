/*
 * Hashes byte arrays with an algorithm the caller supplies, or with a SHA-256 instance created and
 * disposed per call when none is given. The counted overload feeds each digest back in as the next
 * input.
 */
using System.Security.Cryptography;

namespace Cydevex.Extensions.Cryptography
{
    public static class Hash
    {
        /// <summary>
        /// ハッシュを計算
        /// </summary>
        public static byte[] GetHash(byte[] bytes, HashAlgorithm? hashAlgorithm = null)
        {
            // A supplied algorithm is used but not disposed here, so the caller keeps ownership of
            // it.
            if (hashAlgorithm is not null)
            {
                // 指定があるのでそのまま使う
                return hashAlgorithm.ComputeHash(bytes);
            }

            using var sha256 = SHA256.Create();
            return sha256.ComputeHash(bytes);
        }

        /// <summary>
        /// ハッシュを計算を再帰的に行いハッシュを計算
        /// </summary>
        public static byte[] GetHash(byte[] bytes, int time, HashAlgorithm? hashAlgorithm = null)
        {
            // ハッシュを再帰計算する
            static byte[] ComputeHash(byte[] bytes, int time, HashAlgorithm hashAlgorithm)
            {
                var currentHashed = bytes;
                // Each round hashes the previous digest, so time 2 gives SHA-256 of the SHA-256 of
                // bytes; time 0 or less returns the input array itself.
                for (var i = 0; i < time; i++)
                {
                    currentHashed = GetHash(currentHashed, hashAlgorithm);
                }

                return currentHashed;
            }

            if (hashAlgorithm is not null)
            {
                // 指定があるのでそのまま使う
                return ComputeHash(bytes, time, hashAlgorithm);
            }

            using var sha256 = SHA256.Create();
            return ComputeHash(bytes, time, sha256);
        }
    }
}
