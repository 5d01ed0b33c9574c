/*
 * Resolves a WPF window to act on, trying the caller's objects first, then the application's
 * active window, then its main window. Every lookup catches exceptions and returns null instead of
 * throwing.
 */
using System;
using System.Linq;
using System.Windows;

namespace Cydevex.Extensions.WPF;

/// <summary>
/// アクティブなウィンドウを取得するヘルパークラス
/// </summary>
public static class ApplicationWindowHelper
{
    /// <summary>
    /// アクティブなウィンドウを取得
    /// </summary>
    /// <returns>
    /// アクティブなウィンドウ
    /// </returns>
    public static Window? GetActiveWindow(params object[] parameters)
    {
        try
        {
            // An explicit parameter wins over whichever window has focus. If Application.Current
            // is null, the main-window step throws and the catch turns that into null.
            return
                GetWindow(parameters) ??
                GetActiveWindow(Application.Current) ??
                Application.Current.MainWindow;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static Window? GetActiveWindow(this Application application)
    {
        try
        {
            return application.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static Window? GetWindow(params object[] parameters)
    {
        try
        {
            // Only the first parameter decides the result: FirstOrDefault takes the first
            // projected element even when it maps to null. An empty array gives null, and a
            // non-Window DependencyObject resolves to its hosting window.
            return parameters
                .Select(parameter => parameter switch
                {
                    Window window => window,
                    DependencyObject dependencyObject => Window.GetWindow(dependencyObject),
                    _ => null
                })
                .FirstOrDefault();
        }
        catch (Exception)
        {
            return null;
        }
    }
}
