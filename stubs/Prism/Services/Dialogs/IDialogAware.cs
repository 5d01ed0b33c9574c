// Stands in for Prism 8.1 (Prism.Services.Dialogs.IDialogAware): the view model of a dialog.
namespace Prism.Services.Dialogs;

public interface IDialogAware
{
    bool CanCloseDialog();

    void OnDialogClosed();

    void OnDialogOpened(IDialogParameters parameters);

    string Title { get; }

    event Action<IDialogResult> RequestClose;
}
