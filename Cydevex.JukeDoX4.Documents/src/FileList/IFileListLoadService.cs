namespace Cydevex.JukeDoX4.Documents.FileList;

/// <summary>
/// 保存したファイルの一覧を開く機能を表します。
/// </summary>
public interface IFileListLoadService
{
    /// <summary>
    /// 既定のプレイリストに保存したファイルを開きます。
    /// </summary>
    Task LoadAsync(CancellationToken cancellationToken);
}
