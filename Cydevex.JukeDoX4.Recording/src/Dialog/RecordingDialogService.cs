/*
 * Shows the recording dialog modally and ties the window's lifetime to its view model. Show builds
 * a model from the given source and container-resolved services, then wraps it in a view model. It
 * wires the window events and sets the view as content, then blocks in ShowDialog. The view model
 * closes the window through RequestClose and can veto closing through CanCloseDialog. After
 * Closed, the handlers are detached and the window's content is cleared.
 */
using Prism.Ioc;
using Prism.Services.Dialogs;
using Cydevex.Extensions.WPF.Prism;
using Cydevex.JukeDoX4.Recording.Setting;
using Cydevex.Voices.Playback;
using System.Windows;

namespace Cydevex.JukeDoX4.Recording.Dialog;

public sealed class RecordingDialogService : IRecordingDialogService
{
    private readonly IContainerExtension _containerExtension;

    public RecordingDialogService(IContainerExtension containerExtension)
    {
        _containerExtension = containerExtension;
    }

    public void Show(IRecordingSource source)
    {
        var dialogWindow = _containerExtension.Resolve<IDialogWindow>();
        var viewModel = new RecordingDialogViewModel(CreateModel(source), _containerExtension.Resolve<RecordingSettingOwner>());

        // Events must be attached before ShowDialog, because Loaded is raised during it.
        ConfigureDialogWindowEvents(dialogWindow, viewModel);
        ConfigureDialogWindowContent(dialogWindow, viewModel);

        dialogWindow.ShowDialog();
    }

    private RecordingModel CreateModel(IRecordingSource source)
    {
        return new RecordingModel(source, 
            _containerExtension.Resolve<Extensions.Processing.ILockProcessService>(),
            _containerExtension.Resolve<RecordingSettingOwner>(),
            _containerExtension.Resolve<EncodeProfiles>(),
            _containerExtension.Resolve<ReadingBuilder>(),
            _containerExtension.Resolve<Extensions.Interaction.IShell>());
    }

    private void ConfigureDialogWindowEvents(IDialogWindow dialogWindow, IDialogAware viewModel)
    {
        dialogWindow.Loaded += OpenDialogWindowCallback;
        dialogWindow.Closing += CloseDialogWindowCallback;
        dialogWindow.Closed += DisposeDialogWindowCallback;

        void RequestCloseCallback(IDialogResult o)
        {
            dialogWindow.Result = o;
            dialogWindow.Close();
        }

        void OpenDialogWindowCallback(object? o, RoutedEventArgs e)
        {
            // Loaded can fire again if the window re-enters the visual tree; unsubscribing keeps
            // RequestClose subscribed once.
            dialogWindow.Loaded -= OpenDialogWindowCallback;
            viewModel.RequestClose += RequestCloseCallback;
        }

        void CloseDialogWindowCallback(object? o, System.ComponentModel.CancelEventArgs e)
        {
            if (!viewModel.CanCloseDialog()) e.Cancel = true;
        }

        void DisposeDialogWindowCallback(object? o, EventArgs e)
        {
            dialogWindow.Closed -= DisposeDialogWindowCallback;
            dialogWindow.Closing -= CloseDialogWindowCallback;

            viewModel.RequestClose -= RequestCloseCallback;
            viewModel.OnDialogClosed();

            // When the window is closed by other means, such as the title bar, Result is still
            // null and gets an empty default.
            dialogWindow.Result ??= new DialogResult();
            // Clearing DataContext and Content drops the bindings to the view and view model.
            dialogWindow.DataContext = null;
            dialogWindow.Content = null;
        }
    }

    private void ConfigureDialogWindowContent(IDialogWindow window, IDialogAware viewModelDialogAware)
    {
        var view = new RecordingDialog { DataContext = viewModelDialogAware };

        // The view model is opened with empty parameters before the window is shown.
        viewModelDialogAware.OnDialogOpened(new DialogParameters());

        var windowStyle = Cydevex.Extensions.WPF.Prism.Dialog.GetWindowStyle(view);

        // A style set on the view replaces the window's style; otherwise the existing one is kept.
        if (windowStyle is not null) window.Style = windowStyle;

        window.Content = view;
        window.DataContext = viewModelDialogAware;
        // An existing owner is kept; otherwise the active window is used, leaving Owner null when
        // none is active.
        window.Owner ??= Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
    }
}
