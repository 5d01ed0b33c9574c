using Cydevex.Extensions.Authentication;

namespace Cydevex.JukeDoX4.Authentication.Offline;

/// <summary>
/// オフライン認証の検証結果
/// </summary>
public sealed class OfflineAuthenticationData : IAuthenticationData
{
    public OfflineAuthenticationData(OfflineCachedAuthenticationData data, bool succeed, IReadOnlyList<string> errors)
    {
        Authenticator = "JukeDoX4オフライン認証";
        CachedAuthenticationData = data;
        Succeed = succeed;
        Errors = errors;
    }

    public string Authenticator { get; }
    public OfflineCachedAuthenticationData CachedAuthenticationData { get; }
    public bool Succeed { get; }
    public IReadOnlyList<string> Errors { get; }
    public int Priority => 0;
    public Guid Guid => CachedAuthenticationData.Guid;

    /// <summary>
    /// A grade is returned only for a successful validation.
    /// </summary>
    public IProductGrade? GetGrade() => Succeed ? CachedAuthenticationData.Response.License.Grade : null;
    public string GetGradeName() => CachedAuthenticationData.Response.License.Grade?.Name ?? "不明";
    public string GetExpiration() => $"{CachedAuthenticationData.Response.License.Expiration.LocalDateTime:yyyy年 MM 月 dd日 HH時 mm分}";
    public string GetRetry() => $"{CachedAuthenticationData.Response.License.RetryAllowedAt.LocalDateTime:yyyy年 MM 月 dd日 HH時 mm分}";

    /// <summary>
    /// Same rule as the online result: same serial code, computer id and version, and an expiry
    /// not earlier than the current one.
    /// </summary>
    public bool IsOverWritable(OfflineAuthenticationData newData) => CachedAuthenticationData.IsOverWritable(newData.CachedAuthenticationData);
}
