// Stands in for Prism 8.1 (Prism.Services.Dialogs.IDialogService, DialogService and
// IDialogServiceExtensions): shows the dialog registered under a name (RegisterDialog) in an
// IDialogWindow, wires the view model's RequestClose/CanCloseDialog/OnDialogClosed to the window and
// hands the result to the callback.
using System.ComponentModel;
using System.Windows;
using Prism.Ioc;

namespace Prism.Services.Dialogs;

/// <summary>
/// Only the non-modal Show exists; Prism's ShowDialog and its window-name overloads are absent.
/// </summary>
public interface IDialogService
{
    void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);
}

public static class IDialogServiceExtensions
{
    public static void Show(this IDialogService dialogService, string name) => dialogService.Show(name, null!, null!);
}

public class DialogService : IDialogService
{
    private readonly IContainerExtension _containerExtension;

    public DialogService(IContainerExtension containerExtension)
    {
        _containerExtension = containerExtension;
    }

    public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
    {
        parameters ??= new DialogParameters();
        // No window name reaches this call, so the default IDialogWindow is always used, unlike
        // Prism, whose Show can take one.
        var dialogWindow = CreateDialogWindow(null!);
        ConfigureDialogWindowEvents(dialogWindow, callback);
        ConfigureDialogWindowContent(name, dialogWindow, parameters);
        ShowDialogWindow(dialogWindow, false);
    }

    protected virtual void ShowDialogWindow(IDialogWindow dialogWindow, bool isModal)
    {
        if (isModal) dialogWindow.ShowDialog();
        else dialogWindow.Show();
    }

    /// <summary>
    /// A window name picks a window registered under that name; no name takes the default window.
    /// </summary>
    protected virtual IDialogWindow CreateDialogWindow(string name) =>
        string.IsNullOrWhiteSpace(name)
            ? (IDialogWindow)_containerExtension.Resolve(typeof(IDialogWindow))
            : (IDialogWindow)_containerExtension.Resolve(typeof(IDialogWindow), name);

    protected virtual void ConfigureDialogWindowContent(string dialogName, IDialogWindow window, IDialogParameters parameters)
    {
        if (_containerExtension.Resolve(typeof(object), dialogName) is not FrameworkElement dialogContent)
            throw new InvalidOperationException("A dialog's content must be a FrameworkElement");
        if (dialogContent.DataContext is null && IContainerRegistryExtensions.DialogViewModels.TryGetValue(dialogContent.GetType(), out var viewModelType))
            dialogContent.DataContext = _containerExtension.Resolve(viewModelType);
        if (dialogContent.DataContext is not IDialogAware viewModel)
            throw new InvalidOperationException("A dialog's ViewModel must implement the IDialogAware interface");

        window.Content = dialogContent;
        // The window and the dialog share one data context.
        window.DataContext = viewModel;
        // Only the owner is set here; Prism's Dialog.WindowStyle is not applied to the window.
        window.Owner ??= Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
        viewModel.OnDialogOpened(parameters);
    }

    protected virtual void ConfigureDialogWindowEvents(IDialogWindow dialogWindow, Action<IDialogResult> callback)
    {
        void RequestClose(IDialogResult result)
        {
            dialogWindow.Result = result;
            dialogWindow.Close();
        }

        void Loaded(object sender, RoutedEventArgs e)
        {
            dialogWindow.Loaded -= Loaded;
            ((IDialogAware)dialogWindow.DataContext).RequestClose += RequestClose;
        }

        void Closing(object? sender, CancelEventArgs e)
        {
            if (!((IDialogAware)dialogWindow.DataContext).CanCloseDialog()) e.Cancel = true;
        }

        void Closed(object? sender, EventArgs e)
        {
            dialogWindow.Closed -= Closed;
            dialogWindow.Closing -= Closing;
            var viewModel = (IDialogAware)dialogWindow.DataContext;
            viewModel.RequestClose -= RequestClose;
            viewModel.OnDialogClosed();
            dialogWindow.Result ??= new DialogResult();
            callback?.Invoke(dialogWindow.Result);
            dialogWindow.DataContext = null!;
            dialogWindow.Content = null!;
        }

        dialogWindow.Loaded += Loaded;
        dialogWindow.Closing += Closing;
        dialogWindow.Closed += Closed;
    }
}
