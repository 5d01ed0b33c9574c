using Cydevex.Extensions.Authentication;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Auth.Information;

/// <summary>
///     認証情報一覧のアイテムのデータコンテキスト
/// </summary>
[Disposable("_d")]
public sealed partial class AuthDataViewModel
{
    /// <summary>
    ///     新しいインスタンスを生成する
    /// </summary>
    /// <param name="authenticationData">認証データ</param>
    public AuthDataViewModel(IAuthenticationData authenticationData)
    {
        AuthenticationData = authenticationData;

        Type = authenticationData.Authenticator;
        // Shows 不明 when GetGrade returns null or the grade has no name.
        Grade = AuthenticationData.GetGrade()?.Name ?? "不明";
        // Succeed maps to one of two fixed labels.
        Status = authenticationData.Succeed ? "認証成功" : "認証失敗";
        // Expiration and Retry are strings taken from the data. All values are fixed at
        // construction and do not update later.
        Expiration = authenticationData.GetExpiration();
        Retry = authenticationData.GetRetry();
    }

    /// <summary>
    ///     認証データを取得する
    /// </summary>
    public IAuthenticationData AuthenticationData { get; }

    /// <summary>
    ///     認証種別を取得する
    /// </summary>
    public string Type { get; }

    /// <summary>
    ///     グレードを取得する
    /// </summary>
    public string Grade { get; }

    /// <summary>
    ///     状態を取得する
    /// </summary>
    public string Status { get; }

    /// <summary>
    ///     有効期限を取得する
    /// </summary>
    public string Expiration { get; }

    /// <summary>
    ///     再有効化条件を取得する
    /// </summary>
    public string Retry { get; }
}
