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
        // The drag and drop handlers are attached only on the first assignment; later changes of
        // the command are not picked up.
        if (d is FrameworkElement element &&
            e is { OldValue: null, NewValue: ICommand command })
        {
            // The file type is read once here, so it must be set before the command for the filter
            // to apply.
            FileType? fileType = GetFileType(d);
            Initialize(element, command, fileType);
        }
    }

    private static void Initialize(FrameworkElement element, ICommand command, FileType? fileType)
    {
        element.AllowDrop = true;

        // A drop is allowed if at least one path is a supported file or an existing directory;
        // without a file type every file drop is allowed.
        element.DragOver += (sender, e) =>
        {
            if (e.Handled)
            {
                return;
            }

            // Reset first so that anything not matching below is refused.
            e.Effects = DragDropEffects.None;

            if (e.Data.GetDataPresent(DataFormats.FileDrop, true) &&
                e.Data.GetData(DataFormats.FileDrop) is string[] fileNames)
            {
                if (fileType is not null)
                {
                    if (fileNames.Any(x => fileType.IsSupported(x) || Directory.Exists(x)))
                    {
                        e.Effects = DragDropEffects.Move;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                }
            }
        };

        element.Drop += (sender, e) =>
        {
            if (e.Handled)
            {
                return;
            }

            // The Drop handler does not check the file type again; all dropped paths are passed as
            // one string array to the command.
            if (e.Data.GetData(DataFormats.FileDrop) is string[] fileNames &&
                command.CanExecute(fileNames))
            {
                command.Execute(fileNames);
            }
        };
    }
}
