/*
 * Distinguishes the active window from the main window, with ActiveWindow as the zero default.
 */
namespace Cydevex.Extensions.WPF.Windows;

public enum ParentWindow
{
    ActiveWindow = 0,
    MainWindow
}
