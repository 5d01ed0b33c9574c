/*
 * Holds one verified offline licence response with a Guid that names its cache entry, and converts
 * it to and from an encrypted MessagePack blob tied to a computer id. Encrypt serializes the whole
 * record and encrypts it with a key and IV derived from the computer id. Decrypt reverses this
 * with the same derivation and then checks the stored response source again. Validate turns the
 * failed checks into an OfflineAuthenticationData, and IsOverWritable decides whether a newer
 * entry may replace this one.
 */
using JetBrains.Annotations;
using MessagePack;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Cryptography;
using Cydevex.Extensions.Diagnostics;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.JukeDoX4.Authentication.Offline;

[Logging("StaticLogger", "_logger")]
[MessagePackObject]
public sealed partial record OfflineCachedAuthenticationData
{
    /// <summary>
    /// A new entry gets a fresh Guid, while the serialization constructor keeps the stored one, so
    /// an entry keeps its identity across a save and load.
    /// </summary>
    public OfflineCachedAuthenticationData(OfflineAuthResponse response) : this(response, Guid.NewGuid())
    {
    }

    [SerializationConstructor]
    public OfflineCachedAuthenticationData(OfflineAuthResponse response, Guid guid)
    {
        Response = response;
        Guid = guid;
    }

    [Key(0)]
    public OfflineAuthResponse Response { get; }
    [Key(1)]
    public Guid Guid { get; }

    /// <summary>
    /// 認証情報を検証する。
    /// </summary>
    /// <param name="computerId">コンピューターID</param>
    /// <returns>オフラインライセンス認証リザルト</returns>
    [PublicAPI]
    public OfflineAuthenticationData Validate(string? computerId)
    {
        // GetErrors is lazy, so ToArray runs each check once and the success flag and the message
        // list come from the same pass.
        var errors = GetErrors(computerId).ToArray();
        return new(this, errors.Length == 0, errors);
    }

    public byte[] Encrypt(string? computerId)
    {
        try
        {
            // Decrypt must use these same arguments. Changing them in only one place makes every
            // existing cache unreadable.
            var pass = Secret.GetPass(computerId, 10_010).ToArray();
            var iv = Secret.GetIv(computerId, 5_005).ToArray();
            return Secret.Encrypt(MessagePackSerializer.Serialize(this), pass, iv);
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"オフライン認証情報暗号エラー");
            // The error is rethrown after logging, so a failed save reaches the caller, unlike
            // Decrypt, which returns null.
            throw;
        }
    }

    public string GetDescription()
    {
        return $"オフライン認証 {Response.License.Grade.Name} {Response.License.Expiration.LocalDateTime:yyyy年MM月dd日}まで有効";
    }

    /// <summary>
    /// The response inside the cache is verified again as when it was first read, so a cache
    /// entry never holds more than a verified response.
    /// </summary>
    public static OfflineCachedAuthenticationData? Decrypt(byte[] encrypted, string? computerId)
    {
        try
        {
            var pass = Secret.GetPass(computerId, 10_010).ToArray();
            var iv = Secret.GetIv(computerId, 5_005).ToArray();
            // A blob made for another computer id gets a different key and IV, so it fails here
            // and the catch returns null.
            var cached = MessagePackSerializer.Deserialize<OfflineCachedAuthenticationData>(Secret.Decrypt(encrypted, pass, iv));
            return OfflineAuthResponse.Decrypt(cached.Response.Source, computerId) is { } response
                ? new(response, cached.Guid)
                : null;
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"オフライン認証情報復号エラー");
            return null;
        }
    }

    private IEnumerable<string> GetErrors(string? computerId)
    {
        var license = Response.License;

        // バージョンチェック
        var current = ApplicationInfo.MainAssemblyVersion;
        // Only major and minor are compared. For example, a licence for 4.2 passes on 4.2.7 but
        // fails on 4.3. A licence with no version skips this check.
        if (license.Version is { } version &&
            (current is null || version.Major != current.Major || version.Minor != current.Minor))
            yield return $"この認証情報はバージョン{version}用に設定されています。現在のバージョンは{current}です。";

        // コンピューターIDチェック
        if (!string.Equals(license.ComputerId, computerId, StringComparison.InvariantCultureIgnoreCase))
            yield return $"この認証情報はコンピューターID{license.ComputerId}用に設定されています。現在のコンピューターIDは{computerId}です。";

        // 期限チェック
        var now = DateTimeOffset.Now;
        // Local calendar dates are compared, so a licence expiring on the 5th still passes at
        // 23:00 on the 5th.
        if (license.Expiration.LocalDateTime.Date < now.Date)
            yield return $"このライセンスは{license.Expiration.LocalDateTime.Date:yy年MM月dd日}まで有効に設定されています。現在の日付は{now.Date:yy年MM月dd日}です。";
    }

    public bool IsOverWritable(OfflineCachedAuthenticationData newData)
    {
        var license = Response.License;
        var newLicense = newData.Response.License;
        bool equalsSerial = license.SerialCode.Equals(newLicense.SerialCode, StringComparison.InvariantCultureIgnoreCase);
        bool equalsComputerId = license.ComputerId.Equals(newLicense.ComputerId, StringComparison.InvariantCultureIgnoreCase);
        // A current licence with no version is never overwritable.
        bool equalsVersion = license.Version?.Equals(newLicense.Version) ?? false;

        // Despite its name, isExpired is true when the new expiry is the same as or later than the
        // current one.
        bool isExpired = license.Expiration <= newLicense.Expiration;
        return equalsSerial && equalsVersion && equalsComputerId && isExpired;
    }
}
