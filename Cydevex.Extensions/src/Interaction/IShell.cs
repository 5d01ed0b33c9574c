using Cydevex.Extensions.IO;

namespace Cydevex.Extensions.Interaction;

/// <summary>
/// OSのシェル操作を提供する責務
/// </summary>
public interface IShell
{
    /// <summary>
    /// ディレクトリパスを開く
    /// </summary>
    /// <param name="directoryPath">ディレクトリパス</param>
    void OpenFolder(DirectoryPath directoryPath);
    
    /// <summary>
    /// ファイルパス(ファイル名付き)を開く
    /// </summary>
    /// <param name="filePath">ファイルパス</param>
    void OpenFile(FilePath filePath);
}
