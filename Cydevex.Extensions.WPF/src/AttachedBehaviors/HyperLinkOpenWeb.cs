/*
 * When the attached OpenAuto flag is true on a Hyperlink, the link's navigation request is handed
 * to the operating system shell, which opens the target URI. Setting the flag to false removes
 * that handling.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class HyperLinkOpenWeb
{
    public static readonly DependencyProperty OpenAutoProperty = DependencyProperty.RegisterAttached("OpenAuto", typeof(bool), typeof(HyperLinkOpenWeb), new PropertyMetadata(false, PropertyChangedCallback));

    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is System.Windows.Documents.Hyperlink link)
        {
            // Removing before adding keeps a single subscription even after repeated changes.
            link.RequestNavigate -= LinkOnRequestNavigate;
            if (e.NewValue is bool b && b)
            {
                link.RequestNavigate += LinkOnRequestNavigate;
            }
        }
    }

    private static void LinkOnRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // With UseShellExecute set to true, the shell opens the URI with its registered handler
        // instead of trying to start it as an executable.
        var info = new ProcessStartInfo(e.Uri.ToString())
        {
            UseShellExecute = true,
        };
        Process.Start(info);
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
