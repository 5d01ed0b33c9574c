using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX.FileList;

/// <summary>
/// 編集したファイルがある文書を読み直すときの確認ダイアログを表します。
/// </summary>
public interface IDocumentReloadDialog
{
    /// <summary>
    /// 読み直し方を確認します。
    /// </summary>
    ReloadOption Confirm(DocumentOrigin documentOrigin, FilePath savePath);
}

/// <summary>
/// 読み直し方を表します。
/// </summary>
public enum ReloadOption
{
    /// <summary>読み直しません。</summary>
    Cancel,
    /// <summary>編集したファイルを破棄して読み直します。</summary>
    Reload,
    /// <summary>編集したファイルを別の項目として開き、元のファイルを読み直します。</summary>
    SaveAndReload,
}
