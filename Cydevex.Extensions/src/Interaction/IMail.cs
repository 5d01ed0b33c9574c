namespace Cydevex.Extensions.Interaction;

/// <summary>
/// OSのデフォルトメーラーを<br/>
/// 起動しメールを送信するインターフェイス
/// </summary>
public interface IMail
{
    /// <summary>
    /// メールを送信する
    /// </summary>
    void SendMail(string sendTo, string subject, string body);
}
