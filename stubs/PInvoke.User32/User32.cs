// Stands in for PInvoke.User32: PInvoke.User32.IsIconic, ShowWindow, SetForegroundWindow and WindowShowStyle.
using System.Runtime.InteropServices;

namespace PInvoke;

public static class User32
{
    /// <summary>
    /// Only SW_RESTORE is defined in this stub, while the PInvoke enum names every show command.
    /// </summary>
    public enum WindowShowStyle : uint
    {
        SW_RESTORE = 9,
    }

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool IsIconic(nint hWnd);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool ShowWindow(nint hWnd, WindowShowStyle nCmdShow);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool SetForegroundWindow(nint hWnd);
}
