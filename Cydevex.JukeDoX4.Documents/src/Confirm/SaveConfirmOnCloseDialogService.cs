using Prism.Ioc;
using Prism.Services.Dialogs;
using Cydevex.Extensions.WPF.Prism.Dialogs;

namespace Cydevex.JukeDoX4.Documents.Confirm;

/// <summary>
/// 終了時に未保存のファイルを保存するかどうかを確認するダイアログを表示します。
/// </summary>
public sealed class SaveConfirmOnCloseDialogService : DialogServiceBase<SaveConfirmOnCloseControl, SaveConfirmOnCloseControlViewModel>
{
    public SaveConfirmOnCloseDialogService(IContainerExtension containerExtension)
        : base(containerExtension)
    {
    }

    /// <summary>
    /// Shows the dialog modally. True means closing goes ahead with each file's chosen option;
    /// false means the user cancelled.
    /// </summary>
    public bool Show(UnsavedFile[] files)
    {
        var window = CreateDialogWindow();
        var content = CreateDialogContent();
        var viewModel = new SaveConfirmOnCloseControlViewModel(files);
        Initialize(window, content, viewModel);
        window.ShowDialog();

        return window.Result.Result == ButtonResult.OK;
    }
}
