/*
 * Static helpers over the Ookii Vista dialogs. Each file or folder picker creates a dialog and
 * lets the caller's init delegate configure it. It then shows the dialog owned by the active
 * application window and returns the chosen path or paths, or null when the user cancels. Each
 * task dialog helper shows an information, warning or error message with one Close button and a
 * default window title.
 */
using System.Collections.Generic;
using Ookii.Dialogs.Wpf;

namespace Cydevex.Extensions.WPF.Dialogs;

public static class WpfFileDialog
{
    public static string? ShowOpenFileDialog(Action<VistaOpenFileDialog> init)
    {
        var dialog = new VistaOpenFileDialog { Multiselect = false };
        // init runs after Multiselect is set, so it can add filters, titles or initial paths, and
        // it can also override Multiselect.
        init(dialog);

        // Passing the active window as owner makes the dialog modal to that window.
        var owner = ApplicationWindowHelper.GetActiveWindow();
        return dialog.ShowDialog(owner) == true
            ? dialog.FileName
            : null;
    }

    public static IReadOnlyList<string>? ShowOpenFilesDialog(Action<VistaOpenFileDialog> init)
    {
        var dialog = new VistaOpenFileDialog { Multiselect = true };
        init(dialog);

        var owner = ApplicationWindowHelper.GetActiveWindow();
        // FileNames holds every selected path. A cancel returns null rather than an empty list.
        return dialog.ShowDialog(owner) == true
            ? dialog.FileNames
            : null;
    }

    public static string? ShowSaveFileDialog(Action<VistaSaveFileDialog> init)
    {
        var dialog = new VistaSaveFileDialog();
        init(dialog);

        var owner = ApplicationWindowHelper.GetActiveWindow();
        return dialog.ShowDialog(owner) == true
            ? dialog.FileName
            : null;
    }

    public static string? ShowSelectFolderDialog(Action<VistaFolderBrowserDialog> init)
    {
        var dialog = new VistaFolderBrowserDialog();
        init(dialog);

        var owner = ApplicationWindowHelper.GetActiveWindow();
        return dialog.ShowDialog(owner) == true
            ? dialog.SelectedPath
            : null;
    }

    /// <summary>
    /// The windowTitle default is the Japanese word for information; the warning and error helpers
    /// use the matching words.
    /// </summary>
    public static void ShowInformationTaskDialog(string informationSummary, string informationDetail,
        string windowTitle = "情報")
    {
        var taskDialog = new TaskDialog
        {
            WindowTitle = windowTitle,
            MainIcon = TaskDialogIcon.Information,
            MainInstruction = informationSummary,
            Content = informationDetail,
        };

        taskDialog.Buttons.Add(new TaskDialogButton(ButtonType.Close));
        // Unlike the pickers above, this dialog is shown with no owner window passed.
        taskDialog.ShowDialog();
    }

    public static void ShowWarningTaskDialog(string warningSummary, string warningDetail, string windowTitle = "警告")
    {
        var taskDialog = new TaskDialog
        {
            WindowTitle = windowTitle,
            MainIcon = TaskDialogIcon.Warning,
            MainInstruction = warningSummary,
            Content = warningDetail,
        };

        taskDialog.Buttons.Add(new TaskDialogButton(ButtonType.Close));
        taskDialog.ShowDialog();
    }

    public static void ShowErrorTaskDialog(string errorSummary, string errorDetail, string windowTitle = "エラー")
    {
        var taskDialog = new TaskDialog
        {
            WindowTitle = windowTitle,
            MainIcon = TaskDialogIcon.Error,
            MainInstruction = errorSummary,
            Content = errorDetail,
        };

        taskDialog.Buttons.Add(new TaskDialogButton(ButtonType.Close));
        taskDialog.ShowDialog();
    }
}
