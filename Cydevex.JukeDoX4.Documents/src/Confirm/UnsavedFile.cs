/*
 * Pairs one file list item with a reactive save-or-discard choice.
 * SaveConfirmOnCloseControlViewModel exposes a list of these as Files.
 */
using Reactive.Bindings;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX4.Documents.Confirm;

/// <summary>
/// 終了時の確認で一覧に出す未保存のファイルを表します。既定では保存します。
/// </summary>
public sealed class UnsavedFile
{
    public UnsavedFile(FileListItem fileListItem)
    {
        FileListItem = fileListItem;
        Option = new ReactivePropertySlim<FinishSaveOption>(FinishSaveOption.Save);
    }

    public FileListItem FileListItem { get; }

    public ReactivePropertySlim<FinishSaveOption> Option { get; }
}
