namespace Cydevex.JukeDoX.Auth;

/// <summary>
/// ユーザー認証の設定画面を表示するサービスを表します。
/// </summary>
public interface IUserAuthDialog
{
    /// <summary>
    /// 指定した画面を開いた状態で設定画面を表示します。
    /// </summary>
    void ShowUserAuthDialog(string navigateTarget);
}
