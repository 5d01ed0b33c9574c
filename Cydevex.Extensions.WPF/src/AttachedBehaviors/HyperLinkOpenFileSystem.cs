/*
 * Opens a local file or folder when a Hyperlink is clicked. The attached OpenAuto flag subscribes
 * the click handler. The attached LocalPath supplies the target, which is read only at click time,
 * so it can be set or changed before or after OpenAuto.
 */
using System.IO;
using System.Windows;
using Cydevex.Extensions.IO;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class HyperLinkOpenFileSystem
{
    public static readonly DependencyProperty OpenAutoProperty = DependencyProperty.RegisterAttached("OpenAuto", typeof(bool), typeof(HyperLinkOpenFileSystem), new PropertyMetadata(false, PropertyChangedCallback));

    /// <summary>
    /// Subscribes Click when OpenAuto becomes true on a Hyperlink and unsubscribes it when false;
    /// other elements are ignored.
    /// </summary>
    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is System.Windows.Documents.Hyperlink link)
        {
            // Unsubscribing first leaves at most one handler on the link, even when the property
            // is set to true more than once.
            link.Click -= HyperLinkClicked;
            if (e.NewValue is bool b && b)
            {
                link.Click += HyperLinkClicked;
            }
        }
    }

    /// <summary>
    /// Has no change callback; changing the path only matters for the next click.
    /// </summary>
    public static readonly DependencyProperty LocalPathProperty = DependencyProperty.RegisterAttached("LocalPath", typeof(string), typeof(HyperLinkOpenFileSystem), new PropertyMetadata(null));

    public static void SetLocalPath(DependencyObject element, string value)
    {
        element.SetValue(LocalPathProperty, value);
    }

    public static string GetLocalPath(DependencyObject element)
    {
        return (string)element.GetValue(LocalPathProperty);
    }

    private static void HyperLinkClicked(object sender, RoutedEventArgs e)
    {
        if (sender is System.Windows.Documents.Hyperlink link)
        {
            // A null LocalPath makes the click do nothing.
            if (GetLocalPath(link) is {} path)
            {
                // The file and directory checks are independent. A path that is neither an
                // existing file nor an existing directory opens nothing.
                if (File.Exists(path))
                {
                    // The string is converted explicitly to the FilePath type that the Explorer
                    // helper takes; the folder branch below does the same with DirectoryPath.
                    Extensions.Windows.Explorer.OpenFile((FilePath)path);
                }

                if (Directory.Exists(path))
                {
                    Extensions.Windows.Explorer.OpenFolder((DirectoryPath)path);
                }
            }
        }
    }


    public static void SetOpenAuto(DependencyObject element, bool value)
    {
        element.SetValue(OpenAutoProperty, value);
    }

    public static bool GetOpenAuto(DependencyObject element)
    {
        return (bool)element.GetValue(OpenAutoProperty);
    }
}
