/*
 * Returns a window's Win32 handle, creating it if needed without showing the window.
 */
using System.Windows;
using System.Windows.Interop;

namespace Cydevex.Extensions.WPF.Windows;

public static class WindowExtensions
{
    public static IntPtr EnsureHandle(this Window window) => new WindowInteropHelper(window).EnsureHandle();
}
