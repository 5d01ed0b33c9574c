/*
 * Decodes a 24-character Base64 serial code into an 18-byte record and reports whether its 8-byte
 * check field matches a SHA-256 hash of the fields that follow it.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using CommunityToolkit.Diagnostics;

namespace Cydevex.JukeDoX4.Authentication;

/// <summary>
/// シリアルコード
/// </summary>
public sealed record SerialCode(byte Ver, bool HashMatch, byte GradeId, int Random, short RawTime, DateTime Time,
    byte Reserved, byte Reserved2)
{
    /// <summary>
    /// Built from the raw grade byte; for example, grade 3 gives 製品ID3.
    /// </summary>
    public string GradeName => $"製品ID{GradeId}";

    /// <summary>
    /// シリアルコード文字列からインスタンスを生成します。
    /// </summary>
    /// <param name="serialCodeBase64">シリアルコード文字列</param>
    public static SerialCode FromBase64(string serialCodeBase64)
    {
        // Null or wrong-length input throws an ArgumentException before the try, so it is not
        // wrapped like the decoding errors below. Twenty-four Base64 characters without padding
        // decode to 18 bytes, covering offsets 0 to 17 read below.
        if (serialCodeBase64 is not { Length: 24 })
            ThrowHelper.ThrowArgumentException(nameof(serialCodeBase64), "シリアルコードの形式が正しくありません。");
        try
        {
            var bin = Convert.FromBase64String(serialCodeBase64);
            var mVer = MemoryMarshal.Read<byte>(bin.AsSpan(0, 1));
            var mSerial = bin.AsSpan(1, 8);
            var mGrade = MemoryMarshal.Read<byte>(bin.AsSpan(9, 1));
            var mRand = MemoryMarshal.Read<int>(bin.AsSpan(10, 4));
            // Multi-byte integers are read in the machine's byte order. RawTime counts days from
            // the base date on the next line, so 365 gives the same day one year later and a
            // negative value gives a day before the base.
            var mRawTime = MemoryMarshal.Read<short>(bin.AsSpan(14, 2));
            var mTime = new DateTime(2001, 1, 1, 0, 0, 0).AddDays(mRawTime);
            var mReserved = MemoryMarshal.Read<byte>(bin.AsSpan(16, 1));
            var mReserved2 = MemoryMarshal.Read<byte>(bin.AsSpan(17, 1));

            // Bytes 9 to 16 (grade, random, time and the first reserved byte) are hashed, and the
            // first 8 hash bytes are compared with bytes 1 to 8; Reserved2 lies outside the hash.
            // A mismatch only sets HashMatch to false and does not throw.
            var hash = SHA256.HashData(bin.AsSpan(9, 8));
            var mHashMatch = mSerial.SequenceEqual(hash.AsSpan(0, 8));
            return new SerialCode(mVer, mHashMatch, mGrade, mRand, mRawTime, mTime, mReserved, mReserved2);
        }
        catch (Exception ex)
        {
            // Any decoding failure, such as invalid Base64 or a padded code that decodes to only
            // 16 bytes, is rethrown here with the original exception kept as the inner exception.
            throw new Exception("シリアルコードの解析に失敗しました。", ex);
        }
    }
}
