/*
 * Asks with a Yes/No/Cancel message box how to reload a document whose edits were saved to a
 * separate file. It maps the answer to a ReloadOption.
 */
using System.Windows;
using Cydevex.Extensions.IO;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX4.Documents.FileList;

/// <summary>
/// 編集したファイルがある文書を読み直すときの確認ダイアログ
/// </summary>
public sealed class DocumentReloadDialog : IDocumentReloadDialog
{
    /// <inheritdoc />
    public ReloadOption Confirm(DocumentOrigin documentOrigin, FilePath savePath)
    {
        var message = $"{documentOrigin.FileName} には編集したファイル {savePath.FullPath} があります。\r\n\r\n"
                      + "はい: 編集したファイルを別の項目として開いてから、元のファイルを読み直します。\r\n"
                      + "いいえ: 編集したファイルを使わずに、元のファイルを読み直します。\r\n"
                      + "キャンセル: 読み直しません。";
        // Closing the box without choosing returns Cancel. That falls to the default arm, as any
        // other unexpected result would.
        return MessageBox.Show(message, "再読み込み", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) switch
        {
            MessageBoxResult.Yes => ReloadOption.SaveAndReload,
            MessageBoxResult.No => ReloadOption.Reload,
            _ => ReloadOption.Cancel,
        };
    }
}
