using ZLogger;

namespace Cydevex.JukeDoX4.Authentication.Types;

using Microsoft.Extensions.Logging;
using MessagePack;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using System;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;

/// <summary>
/// ライセンス情報を保持するレコードです。
/// </summary>
/// <param name="id">ID</param>
/// <param name="serial_code">シリアルコード</param>
/// <param name="media_number">メディア番号</param>
/// <param name="computer_id_hex">コンピュータ ID (16 進数)</param>
/// <param name="grade_uuid_hex">グレード UUID (16 進数)</param>
/// <param name="expiration">有効期限</param>
/// <param name="retry_allowed_at">再試行可能時間</param>
/// <param name="version">バージョン</param>
/// <param name="windows">Windows バージョン</param>
/// <param name="host">ホスト名</param>
/// <param name="windows_user">Windows ユーザー名</param>
/// <param name="name_hex">名前 (16 進数)</param>
/// <param name="company_name_hex">会社名 (16 進数)</param>
/// <param name="company_section_hex">会社部署 (16 進数)</param>
/// <param name="address_hex">住所 (16 進数)</param>
/// <param name="tel_hex">電話番号 (16 進数)</param>
/// <param name="mail_hex">メールアドレス (16 進数)</param>
/// <param name="shop_hex">ショップ (16 進数)</param>
/// <param name="s1_hex">S1 (16 進数)</param>
/// <param name="s2_hex">S2 (16 進数)</param>
/// <param name="s3_hex">S3 (16 進数)</param>
/// <param name="mail_hash_hex">メールアドレスハッシュ (16 進数)</param>
/// <param name="is_disabled">無効フラグ</param>
/// <param name="memo">メモ</param>
/// <param name="created_at">作成日時</param>
/// <param name="updated_at">更新日時</param>
/// <param name="grade">グレード情報</param>
/// <param name="user">ユーザー情報</param>
[MessagePackObject(keyAsPropertyName: true)]
[Logging("StaticLogger", "_logger")]
public sealed partial record License3
{
    /// <summary>
    /// ID
    /// </summary>
    [JsonPropertyName("id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public int Id { get; init; }
    /// <summary>
    /// シリアルコード
    /// </summary>
    [JsonPropertyName("serial_code")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string SerialCode { get; init; } = "";
    /// <summary>
    /// メディア番号
    /// </summary>
    [JsonPropertyName("media_number")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string MediaNumber { get; init; }
    /// <summary>
    /// コンピュータ ID (16 進数)
    /// </summary>
    [JsonPropertyName("computer_id_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string ComputerId { get; init; } = "";
    /// <summary>
    /// グレード UUID (16 進数)
    /// </summary>
    [JsonPropertyName("grade_uuid_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string GradeUuid { get; init; } = "";
    /// <summary>
    /// 有効期限
    /// </summary>
    [JsonPropertyName("expiration")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public DateTimeOffset Expiration { get; init; }
    /// <summary>
    /// 再試行可能時間
    /// </summary>
    [JsonPropertyName("retry_allowed_at")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public DateTimeOffset RetryAllowedAt { get; init; }
    /// <summary>
    /// バージョン
    /// </summary>
    [JsonPropertyName("version")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public Version Version { get; init; }
    /// <summary>
    /// Windows バージョン
    /// </summary>
    [JsonPropertyName("windows")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string WindowsVersion { get; init; }
    /// <summary>
    /// ホスト名
    /// </summary>
    [JsonPropertyName("host")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string Host { get; init; }
    /// <summary>
    /// Windows ユーザー名
    /// </summary>
    [JsonPropertyName("windows_user")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string WindowsUser { get; init; }
    /// <summary>
    /// 名前 (16 進数)
    /// </summary>
    [JsonPropertyName("name_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string Name { get; init; } = "";
    /// <summary>
    /// 会社名 (16 進数)
    /// </summary>
    [JsonPropertyName("company_name_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string CompanyName { get; init; } = "";
    /// <summary>
    /// 会社部署 (16 進数)
    /// </summary>
    [JsonPropertyName("company_section_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string CompanySection { get; init; } = "";
    /// <summary>
    /// 住所 (16 進数)
    /// </summary>
    [JsonPropertyName("address_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string Address { get; init; } = "";
    /// <summary>
    /// 電話番号 (16 進数)
    /// </summary>
    [JsonPropertyName("tel_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string Tel { get; init; } = "";
    /// <summary>
    /// メールアドレス (16 進数)
    /// </summary>
    [JsonPropertyName("mail_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string Mail { get; init; } = "";
    /// <summary>
    /// ショップ (16 進数)
    /// </summary>
    [JsonPropertyName("shop_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string Shop { get; init; } = "";
    /// <summary>
    /// S1 (16 進数)
    /// </summary>
    [JsonPropertyName("s1_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string S1 { get; init; } = "";
    /// <summary>
    /// S2 (16 進数)
    /// </summary>
    [JsonPropertyName("s2_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string S2 { get; init; } = "";
    /// <summary>
    /// S3 (16 進数)
    /// </summary>
    [JsonPropertyName("s3_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string S3 { get; init; } = "";
    /// <summary>
    /// メールアドレスハッシュ (16 進数)
    /// </summary>
    [JsonPropertyName("mail_hash_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string MailHash { get; init; } = "";
    /// <summary>
    /// 無効フラグ
    /// </summary>
    [JsonPropertyName("is_disabled")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public bool IsDisabled { get; init; } = false;
    /// <summary>
    /// メモ
    /// </summary>
    [JsonPropertyName("memo")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string Memo { get; init; }
    /// <summary>
    /// 作成日時
    /// </summary>
    [JsonPropertyName("created_at")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public DateTimeOffset CreatedAt { get; init; }
    /// <summary>
    /// 更新日時
    /// </summary>
    [JsonPropertyName("updated_at")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public DateTimeOffset UpdatedAt { get; init; }
    /// <summary>
    /// グレード情報
    /// </summary>
    [JsonPropertyName("grade")]
    public Grade Grade { get; init; }

    /// <summary>
    /// Excluded from MessagePack and JSON, so decrypted details are never written out. A copy made
    /// with a with-expression carries this cached value across, even if the encrypted fields are
    /// changed in the copy.
    /// </summary>
    [IgnoreMember]
    [JsonIgnore]
    private User _user = default!;
    /// <summary>
    /// ユーザー情報の復号化を行います。
    /// </summary>
    [IgnoreMember]
    [JsonIgnore]
    public User Decrypted
    {
        get
        {
            // Without a lock, racing readers may each run Decrypt, but only one result is kept. If
            // Decrypt throws, nothing is cached and the next read tries again.
            return LazyInitializer.EnsureInitialized(ref _user, Decrypt);
        }
    }

    /// <summary>
    /// グレード名を返します。グレード情報がない場合は空文字を返します。
    /// </summary>
    [IgnoreMember]
    [JsonIgnore]
    public string GradeName => Grade?.Name ?? "";

    /// <summary>
    /// ユーザー情報を復号化します。
    /// </summary>
    private User Decrypt()
    {
        // These conversions sit outside the per-field try. Odd-length or non-hex S1, S2 or S3
        // therefore throws out of the Decrypted getter instead of yielding empty fields.
        var password = Convert.FromHexString(S3);
        var iv = Convert.FromHexString(S2);
        var salt = Convert.FromHexString(S1);
        // Each field is decrypted on its own, so a failure empties only that field.
        User data = new User
        {
            Name = Decrypt(Name, password, iv, salt, "name"),
            CompanyName = Decrypt(CompanyName, password, iv, salt, "company_name"),
            CompanySection = Decrypt(CompanySection, password, iv, salt, "company_section"),
            Address = Decrypt(Address, password, iv, salt, "address"),
            Tel = Decrypt(Tel, password, iv, salt, "tel"),
            Mail = Decrypt(Mail, password, iv, salt, "mail"),
            Shop = Decrypt(Shop, password, iv, salt, "shop")
        };
        return data;
    }

    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(License3));

    /// <summary>
    /// 指定したデータを復号化します。
    /// </summary>
    /// <param name="data">復号化するデータ (16 進数)</param>
    /// <param name="password">パスワード</param>
    /// <param name="ivSrc">初期ベクトル</param>
    /// <param name="salt">ソルト</param>
    /// <param name="dataKey">データキー (復号化時)</param>
    /// <returns>復号化後のデータ</returns>
    internal static string Decrypt(string data, ReadOnlySpan<byte> password, ReadOnlySpan<byte> ivSrc, ReadOnlySpan<byte> salt, string dataKey)
    {
        // Any failure is reduced to an empty string. Callers cannot tell a failed field from one
        // that was empty.
        try
        {
            // The field name is mixed into both key and IV, so each field gets its own key and IV
            // from the same S1, S2 and S3.
            var bytesData = System.Text.Encoding.UTF8.GetBytes(dataKey);
            var key = FixSalt(password, salt, bytesData);
            var iv = FixIv(ivSrc, salt, bytesData);

            // Setting Key afterwards resets KeySize to the key's actual length, so the 256 set
            // here does not constrain anything. AES accepts only 16, 24 or 32 byte keys, and any
            // other length throws into the catch below.
            using var aes = Aes.Create();
            aes.KeySize = 256;
            aes.Mode = CipherMode.CBC;
            aes.Key = key;

            byte[] src = Convert.FromHexString(data);
            byte[] decrypted = aes.DecryptCbc(src, iv, PaddingMode.PKCS7);

            // Invalid UTF-8 does not throw here. It is replaced with U+FFFD.
            return System.Text.Encoding.UTF8.GetString(decrypted);
        }
        catch (Exception ex)
        {
            // The message is empty and the field name is not logged. Only the exception identifies
            // the failure.
            StaticLogger.OnError()?.ZLogError(ex, $"");
            return "";
        }

        // Key bytes are salt, then password, then the UTF-8 field name, in that order. Changing
        // the order or the encoding yields a different key. Example: "name" adds 4 bytes and
        // "company_section" adds 15, so the key length differs per field for the same S1 and S3.
        static byte[] FixSalt(ReadOnlySpan<byte> password, ReadOnlySpan<byte> salt, ReadOnlySpan<byte> letagName)
        {
            var fix = new byte[salt.Length + password.Length + letagName.Length];

            int index = 0;
            foreach (var src in salt)
            {
                fix[index] = src;
                index++;
            }

            foreach (var src in password)
            {
                fix[index] = src;
                index++;
            }

            foreach (var src in letagName)
            {
                fix[index] = src;
                index++;
            }

            return fix;
        }

        // Same layout as the key, but with the S2 bytes in the middle. DecryptCbc needs exactly 16
        // bytes of IV. For example, with "tel" (3 bytes), salt plus S2 must come to 13 bytes, or
        // the call throws.
        static byte[] FixIv(ReadOnlySpan<byte> iv, ReadOnlySpan<byte> salt, ReadOnlySpan<byte> letagName)
        {
            var fix = new byte[salt.Length + iv.Length + letagName.Length];
            var buffer = new Memory<byte>(fix);
            salt.CopyTo(buffer[0..salt.Length].Span);

            var start = salt.Length;
            iv.CopyTo(buffer[start..(start+iv.Length)].Span);
            
            start += iv.Length;
            letagName.CopyTo(buffer[start..(start + letagName.Length)].Span);

            return fix;
        }
    }
}
