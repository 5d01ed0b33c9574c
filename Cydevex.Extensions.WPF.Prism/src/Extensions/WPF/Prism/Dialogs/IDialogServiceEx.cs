/*
 * Contract for showing a named dialog, or activating it when it is already open.
 */
using Prism.Services.Dialogs;

namespace Cydevex.Extensions.WPF.Prism.Dialogs;

public interface IDialogServiceEx
{
    void ShowOrActivate(string name, IDialogParameters? parameters = null, Action<IDialogResult>? callback = null,
        string? windowName = null);
}
