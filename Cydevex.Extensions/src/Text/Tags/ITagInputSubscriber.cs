namespace Cydevex.Extensions.Text.Tags;

/// <summary>
/// タグの入力イベントを受け取るイベントを発行するインターフェイス
/// </summary>
public interface ITagInputSubscriber
{
    /// <summary>
    /// 入力イベント
    /// </summary>
    event EventHandler<TagInputEventArgs>? TagInput;
}
