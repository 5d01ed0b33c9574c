using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX.FileList;

/// <summary>
/// 文書を保存するファイルを選ぶダイアログを表します。
/// </summary>
public interface IDocumentSaveFileDialog
{
    /// <summary>
    /// 保存するファイルを選びます。キャンセルされた場合は null を返します。
    /// </summary>
    FilePath? GetSaveFile(DirectoryPath directory, string fileName);
}
