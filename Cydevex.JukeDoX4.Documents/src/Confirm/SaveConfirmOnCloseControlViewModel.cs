/*
 * View model for a dialog that lists unsaved files, each with its own save-or-discard choice taken
 * from Options. Ok and Cancel raise RequestClose with the matching button result. The per-file
 * choices are not collected here; they stay in each UnsavedFile's Option for the caller to read.
 */
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Documents.Confirm;

[Disposable("_d")]
public sealed partial class SaveConfirmOnCloseControlViewModel : IDialogAware, IDisposable
{
    public SaveConfirmOnCloseControlViewModel(IReadOnlyList<UnsavedFile> files)
    {
        Files = files;
        Ok = new ReactiveCommand()
            .WithSubscribe(() => RequestClose?.Invoke(new DialogResult(ButtonResult.OK)))
            .AddTo(_d);
        Cancel = new ReactiveCommand()
            .WithSubscribe(() => RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel)))
            .AddTo(_d);
    }

    public string Title => "未保存のファイル";

    public IReadOnlyList<UnsavedFile> Files { get; }

    /// <summary>
    /// Enum.GetValues gives Save, then Discard, in declaration order.
    /// </summary>
    public IReadOnlyList<FinishSaveOption> Options { get; } = Enum.GetValues<FinishSaveOption>();

    public ReactiveCommand Ok { get; }

    public ReactiveCommand Cancel { get; }

    public event Action<IDialogResult>? RequestClose;

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
    }
}
