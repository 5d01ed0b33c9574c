/*
 * A MessagePack-serializable record that holds a cached online license registration and a Guid. It
 * can be encrypted to bytes and decrypted back with a pass and IV derived from the computer ID.
 * Validate runs the version, computer-ID and expiration checks through GetErrors and folds them
 * into an OnlineAuthenticationData with a validity flag and the collected messages. IsOverWritable
 * decides whether another record may replace this one. Encryption failures are logged and
 * rethrown, while decryption failures are logged and return null.
 */
using JetBrains.Annotations;
using MessagePack;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Cryptography;
using Cydevex.Extensions.Diagnostics;
using Cydevex.Extensions.Logging;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.SourceGenerators.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZLogger;

namespace Cydevex.JukeDoX4.Authentication.Online;

[Logging("StaticLogger", "_logger")]
[MessagePackObject]
public sealed partial record OnlineCachedAuthenticationData
{
    /// <summary>
    /// MessagePack builds instances through this constructor, matching its parameters to the Key(0)
    /// and Key(1) members.
    /// </summary>
    [SerializationConstructor]
    public OnlineCachedAuthenticationData(License3 registration, Guid guid)
    { 
        Registration = registration;
        Guid = guid;
    }
    [Key(0)]
    public License3 Registration { get; }
    [Key(1)]
    public Guid Guid { get; }

    /// <summary>
    /// 認証情報を検証する。
    /// </summary>
    /// <param name="computerId">コンピューターID</param>
    /// <returns>オンラインライセンス認証リザルト</returns>
    [PublicAPI]
    public OnlineAuthenticationData Validate(string? computerId)
    {
        // ToArray runs the lazy checks once, so All and Select read the same results and
        // DateTimeOffset.Now is taken only once.
        var results = GetErrors(computerId).ToArray();

        // Valid only when no check fails. For example, if only the expiration check fails, valid
        // is false and errors holds one message.
        bool valid = results.All(static x => !x.invalid);
        var errors = results.Select(static x => x.error).OfType<string>().ToArray();

        return new(this, valid, errors); 
    }

    public byte[] Encrypt(string? computerId)
    {
        try
        {
            // Decrypt derives its pass and IV with the same arguments, so both methods must change
            // together or stored bytes stop decrypting.
            var pass = Secret.GetPass(computerId, 10_010).ToArray();
            var iv = Secret.GetIv(computerId, 5_005).ToArray();
            return Secret.Encrypt(MessagePackSerializer.Serialize(this), pass, iv);
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"オンライン認証情報暗号エラー");
            // After logging, the exception is rethrown, unlike Decrypt, which swallows it.
            throw;
        }
    }

    public string GetDescription()
    {
        return $"オンライン認証 {Registration.Grade.Name} {Registration.Expiration.LocalDateTime:yyyy年MM月dd日}まで有効";
    }

    public static OnlineCachedAuthenticationData? Decrypt(byte[] encrypted, string? computerId)
    {
        try
        {
            var pass = Secret.GetPass(computerId, 10_010).ToArray();
            var iv = Secret.GetIv(computerId, 5_005).ToArray();
            return MessagePackSerializer.Deserialize<OnlineCachedAuthenticationData>(Secret.Decrypt(encrypted, pass, iv));
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"オンライン認証情報復号エラー");
            // Any exception from key derivation, decryption or deserialization is reported to the
            // caller as null.
            return null;
        }
    }

    private IEnumerable<(bool invalid, string? error)> GetErrors(string? computerId)
    {
        // バージョンチェック
        var version = HasInvalidVersion(ApplicationInfo.MainAssemblyVersion, out string? versionError);
        yield return (version, versionError);

        // コンピューターIDチェック
        var id = HasInvalidComputerId(computerId, out string? idError);
        yield return (id, idError);

        // 期限チェック
        var expiration = HasInvalidExpiration(DateTimeOffset.Now, out string? expirationError);
        yield return (expiration, expirationError);
    }

    [SuppressMessage("ReSharper", "RedundantIfElseBlock", Justification = "明確化のために入れておきたい")]
    public bool HasInvalidVersion(Version environmentVersion, [NotNullWhen(true)] out string? error)
    {
        var version = Registration.Version;
        // A registration without a version passes this check for any application version.
        if (version is null)
        {
            error = null;
            return false;
        }
        else
        {
            // Only major and minor are compared. A registration for 4.2 passes on 4.2.7 but fails
            // on 4.3.0.
            if (version.Major != environmentVersion.Major || version.Minor != environmentVersion.Minor)
            {
                error = $"この認証情報はバージョン{Registration.Version}用に設定されています。現在のバージョンは{environmentVersion}です。";
                return true;
            }
            else
            {
                error = null;
                return false;
            }
        }
    }


    [SuppressMessage("ReSharper", "RedundantIfElseBlock", Justification = "明確化のために入れておきたい")]
    public bool HasInvalidComputerId(string? computerId, [NotNullWhen(true)] out string? error)
    {
        // The comparison ignores case, and two null IDs count as equal, while a null ID against a
        // non-null one fails.
        if (!string.Equals(Registration.ComputerId, computerId, StringComparison.InvariantCultureIgnoreCase))
        {
            error = $"この認証情報はコンピューターID{Registration?.ComputerId}用に設定されています。現在のコンピューターIDは{computerId}です。";
            return true;
        }
        else
        {
            error = null;
            return false;
        }
    }

    [SuppressMessage("ReSharper", "RedundantIfElseBlock", Justification = "明確化のために入れておきたい")]
    public bool HasInvalidExpiration(DateTimeOffset current, [NotNullWhen(true)] out string? error)
    {
        // Only calendar dates are compared, the expiration in local time against the date of
        // current. A license expiring on the 10th still passes on the 10th and fails on the 11th.
        if (Registration.Expiration.LocalDateTime.Date < current.Date)
        {
            error = $"このライセンスは{Registration.Expiration.LocalDateTime.Date:yy年MM月dd日}まで有効に設定されています。現在の日付は{current.Date:yy年MM月dd日}です。";
            return true;
        }
        else
        {
            error = null;
            return false;
        }
    }

    public bool IsOverWritable(OnlineCachedAuthenticationData newData)
    {
        bool equalsSerial = Registration.SerialCode.Equals(newData.Registration.SerialCode, StringComparison.InvariantCultureIgnoreCase);
        bool equalsComputerId = Registration.ComputerId.Equals(newData.Registration.ComputerId, StringComparison.InvariantCultureIgnoreCase);
        // If this record has no version, the result is false, so such a record is never
        // overwritable.
        bool equalsVersion = Registration.Version?.Equals(newData.Registration.Version) ?? false;

        // True when the new expiration is the same as or later than this one.
        bool isExpired = Registration.Expiration <= newData.Registration.Expiration;
        return equalsSerial && equalsVersion && equalsComputerId && isExpired;
    }
}
