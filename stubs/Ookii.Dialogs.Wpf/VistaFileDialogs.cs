// Stand-in for the package Ookii.Dialogs.Wpf (not served here): the Vista file and folder
// dialogs, carried over WPF's own Microsoft.Win32 dialogs.
using System.Windows;

namespace Ookii.Dialogs.Wpf;

public abstract class VistaFileDialog
{
    public string FileName { get; set; } = "";
    public string[] FileNames { get; private set; } = [];
    public string Filter { get; set; } = "";
    public string Title { get; set; } = "";
    public string DefaultExt { get; set; } = "";
    public bool AddExtension { get; set; } = true;
    public string InitialDirectory { get; set; } = "";
    public bool CheckFileExists { get; set; }

    private protected abstract Microsoft.Win32.FileDialog CreateDialog();

    public bool? ShowDialog() => ShowDialog(null);

    public bool? ShowDialog(Window? owner)
    {
        var dialog = CreateDialog();
        dialog.FileName = FileName;
        dialog.Filter = Filter;
        dialog.Title = Title;
        dialog.DefaultExt = DefaultExt;
        dialog.AddExtension = AddExtension;
        dialog.InitialDirectory = InitialDirectory;
        dialog.CheckFileExists = CheckFileExists;

        var result = owner is null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
        if (result == true)
        {
            FileName = dialog.FileName;
            FileNames = dialog.FileNames;
        }

        return result;
    }
}

public class VistaOpenFileDialog : VistaFileDialog
{
    public VistaOpenFileDialog()
    {
        CheckFileExists = true;
    }

    public bool Multiselect { get; set; }

    private protected override Microsoft.Win32.FileDialog CreateDialog() =>
        new Microsoft.Win32.OpenFileDialog { Multiselect = Multiselect };
}

public class VistaSaveFileDialog : VistaFileDialog
{
    public bool CreatePrompt { get; set; }
    public bool OverwritePrompt { get; set; } = true;

    private protected override Microsoft.Win32.FileDialog CreateDialog() =>
        new Microsoft.Win32.SaveFileDialog { CreatePrompt = CreatePrompt, OverwritePrompt = OverwritePrompt };
}

public class VistaFolderBrowserDialog
{
    public string Description { get; set; } = "";
    public string SelectedPath { get; set; } = "";

    /// <summary>
    /// Kept for callers; the shell folder picker always offers a new-folder button.
    /// </summary>
    public bool ShowNewFolderButton { get; set; } = true;

    public bool? ShowDialog() => ShowDialog(null);

    public bool? ShowDialog(Window? owner)
    {
        // Description always becomes the window title here, while Ookii uses it as the title only
        // when UseDescriptionForTitle is set.
        var dialog = new Microsoft.Win32.OpenFolderDialog { Title = Description, FolderName = SelectedPath };
        var result = owner is null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
        if (result == true)
            SelectedPath = dialog.FolderName;
        return result;
    }
}
