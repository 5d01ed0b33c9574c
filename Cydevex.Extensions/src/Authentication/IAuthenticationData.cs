using System.Text;

namespace Cydevex.Extensions.Authentication;

/// <summary>
/// 認証結果のインターフェイス
/// </summary>
public interface IAuthenticationData
{
    /// <summary>
    /// 認証に成功したか？
    /// </summary>
    bool Succeed { get; }

    /// <summary>
    /// ユーザGUID
    /// </summary>
    Guid Guid { get; }

    /// <summary>
    /// 認証結果の優先度
    /// </summary>
    int Priority { get; }

    /// <summary>
    /// 認証システム名
    /// </summary>
    string Authenticator { get; }

    /// <summary>
    /// エラー一覧
    /// </summary>
    IReadOnlyList<string> Errors { get; }

    /// <summary>
    /// 製品グレードを取得します
    /// </summary>
    /// <returns>製品グレード</returns>
    IProductGrade? GetGrade();

    /// <summary>
    /// 現在のグレード名を取得します
    /// </summary>
    string GetGradeName();

    /// <summary>
    /// 現在のライセンスの期限を取得します
    /// </summary>
    string GetExpiration();

    /// <summary>
    /// 現在のライセンスの更新日など再確認する日時を取得する。
    /// </summary>
    string GetRetry();

    /// <summary>
    /// 認証状態の文字列協力を取得します
    /// </summary>
    /// <returns>文字列形式の認証状態</returns>
    string GetActiveState()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine(this.Succeed ? "認証成功" : "認証失敗");
        builder.AppendLine($"認証システム: {this.Authenticator}");
        IProductGrade? grade = this.GetGrade();

        // A missing grade only omits the grade line. The result and authenticator lines are always
        // written.
        if (grade is not null)
            builder.AppendLine($"製品グレード: {grade.Name}");

        // Each error goes on its own line after the header lines. An empty Errors list adds
        // nothing.
        foreach (string error in this.Errors)
            builder.AppendLine(error);

        // AppendLine uses Environment.NewLine, so the text ends with a line break.
        return builder.ToString();
    }
}
