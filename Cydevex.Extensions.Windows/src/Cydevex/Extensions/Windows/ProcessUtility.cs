/*
 * Finds a main window by process name and brings a window to the front, restoring it first if it
 * is minimized.
 */
extern alias PInvokeUser32;
using PInvokeUser32::PInvoke;

using System.Diagnostics;

using static PInvokeUser32::PInvoke.User32;

namespace Cydevex.Extensions.Windows;

public static class ProcessUtility
{
	public static void WakeupWindow(nint hWnd)
	{
		if (hWnd is not 0)
		{
			if (IsIconic(hWnd))
			{
				_ = ShowWindow(hWnd, WindowShowStyle.SW_RESTORE);
			}
			_ = SetForegroundWindow(hWnd);
		}
	}

	public static nint GetMainWindowHandle(string processName)
	{
		// Zero or one matching process returns 0; otherwise the second entry's handle is used
		// unless it is 0.
		if (Process.GetProcessesByName(processName) is { Length: >1 } processes)
		{
			if (processes[1].MainWindowHandle is 0)
			{
				return processes[0].MainWindowHandle;
			}
			return processes[1].MainWindowHandle;
		}
		else
		{
			return 0;
		}
	}
}
