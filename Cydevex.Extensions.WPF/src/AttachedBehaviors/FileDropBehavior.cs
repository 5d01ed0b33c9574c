/*
 * Lets any FrameworkElement accept dropped files and directories and hand their paths to a bound
 * command. Setting FileDropCommand enables dropping and hooks DragOver and Drop; FileType, if set,
 * narrows which drags show a move cursor. DragOver only sets the feedback effect, while Drop
 * passes the whole path array to the command if CanExecute agrees.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;
using Cydevex.Extensions.IO;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class FileDropBehavior
{
    //File Drop
    public static readonly DependencyProperty FileDropCommandProperty =
        DependencyProperty.RegisterAttached("FileDropCommand", typeof(ICommand), typeof(FileDropBehavior),
            new PropertyMetadata(null, OnFileDropCommandChanged));

    public static void SetFileDropCommand(DependencyObject element, ICommand value)
    {
        element.SetValue(FileDropCommandProperty, value);
    }

    public static ICommand GetFileDropCommand(DependencyObject element)
    {
        return (ICommand)element.GetValue(FileDropCommandProperty);
    }

    public static readonly DependencyProperty FileTypeProperty =
        DependencyProperty.RegisterAttached("FileType", typeof(FileType), typeof(FileDropBehavior),
            new PropertyMetadata(null));

    public static void SetFileType(DependencyObject element, FileType value)
    {
        element.SetValue(FileTypeProperty, value);
    }

    public static FileType? GetFileType(DependencyObject element)
    {
        return element.GetValue(FileTypeProperty) as FileType;
    }

    private static void OnFileDropCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // A single pair of drag and drop handlers is kept per element; they read the current command
        // and file type when they run.
        if (d is FrameworkElement element)
        {
            // Removing first keeps a single subscription when the command is set again, and
            // clearing the command leaves the handlers removed.
            element.DragOver -= OnDragOver;
            element.Drop -= OnDrop;
            if (e.NewValue is ICommand)
            {
                element.AllowDrop = true;
                element.DragOver += OnDragOver;
                element.Drop += OnDrop;
            }
        }
    }

    private static void OnDragOver(object sender, DragEventArgs e)
    {
        if (e.Handled)
        {
            return;
        }

        // Starts from no effect so drags without file paths, or with none that match, show the
        // no-drop cursor.
        e.Effects = DragDropEffects.None;

        if (e.Data.GetDataPresent(DataFormats.FileDrop, true) &&
            e.Data.GetData(DataFormats.FileDrop) is string[] fileNames)
        {
            var fileType = GetFileType((DependencyObject)sender);
            if (fileType is not null)
            {
                // One matching path is enough: dragging an unsupported file together with an
                // existing folder still accepts the drag, because the folder passes
                // Directory.Exists.
                if (fileNames.Any(x => fileType.IsSupported(x) || Directory.Exists(x)))
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                }
            }
            else
            {
                // Without a FileType, any file drop is accepted.
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
            }
        }
    }

    private static void OnDrop(object sender, DragEventArgs e)
    {
        if (e.Handled)
        {
            return;
        }

        // Paths are not checked against FileType here; the command receives every dropped path,
        // folders included.
        if (e.Data.GetData(DataFormats.FileDrop) is string[] fileNames &&
            GetFileDropCommand((DependencyObject)sender) is ICommand command &&
            command.CanExecute(fileNames))
        {
            command.Execute(fileNames);
        }
    }
}
