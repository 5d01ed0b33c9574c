using Cydevex.JukeDoX4.Authentication.Types;

namespace Cydevex.JukeDoX4.Authentication.Online;

/// <summary>
/// オンライン認証の検証結果
/// </summary>
public sealed partial class OnlineAuthenticationData
{
    /// <summary>
    /// 認証システム名
    /// </summary>
    public string Authenticator { get; }

    /// <summary>
    /// 検証した認証キャッシュ
    /// </summary>
    public OnlineCachedAuthenticationData CachedAuthenticationData { get; }

    /// <summary>
    /// 認証サーバーが発行したライセンス
    /// </summary>
    public License3 Registration { get; }

    /// <summary>
    /// True only when the version, computer id and expiry checks all passed.
    /// </summary>
    public bool Succeed { get; }

    /// <summary>
    /// One message per failed check.
    /// </summary>
    public IReadOnlyList<string> Errors { get; }

    /// <inheritdoc cref="Cydevex.Extensions.Authentication.IAuthenticationData.Priority"/>
    public int Priority => 0;
}
