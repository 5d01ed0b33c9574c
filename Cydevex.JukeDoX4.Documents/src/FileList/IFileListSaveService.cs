namespace Cydevex.JukeDoX4.Documents.FileList;

/// <summary>
/// 開いているファイルの一覧を保存する機能を表します。
/// </summary>
public interface IFileListSaveService
{
    /// <summary>
    /// 開いているファイルの一覧を既定のプレイリストに保存します。
    /// </summary>
    void Save();
}
