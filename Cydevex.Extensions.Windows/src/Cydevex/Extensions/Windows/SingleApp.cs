using System.Diagnostics;

namespace Cydevex.Extensions.Windows;

/// <summary>
/// A simple utility class to emulate single application on the Windows platform.
/// With the option that the existing app window is brought in the foreground.
/// <para></para>
/// Use SingleApp as in this example:
/// <code>
/// class Program
/// {
/// 	static int Main(string[] args)
/// 	{
/// 		using var singleApp = new SingleApp("MyUniqueMutex");
///
/// 	    if (singleApp.AlreadyRunning)
/// 		{
/// 	        SingleApp.WakeupWindow();
/// 	        return 0;
/// 	    }
///
/// 		... your app
///
/// 		return 0;
/// 	}
/// }
/// </code>
/// </summary>
public sealed record SingleApp : IDisposable
{
    private readonly Mutex _mutex;
    private readonly bool _mutexHandle;

    public SingleApp(string mutexName)
    {
        // Not initially owned; WaitMutex takes ownership.
        _mutex = new Mutex(false, mutexName);
        _mutexHandle = WaitMutex(_mutex);
    }

    public bool AlreadyRunning => !_mutexHandle;

    public void Dispose()
    {
        try
        {
            // ReleaseMutex throws unless this thread owns the mutex.
            if (_mutexHandle)
            {
                _mutex.ReleaseMutex();
            }
            _mutex.Dispose();
        }
        catch
        {
        }
    }

    public static void WakeupWindow()
    {
        ProcessUtility.WakeupWindow(GetHwnd());
    }

	public static nint GetHwnd()
	{
		return ProcessUtility.GetMainWindowHandle(Process.GetCurrentProcess().ProcessName);
	}

    private static bool WaitMutex(Mutex mutex)
    {
        // An abandoned mutex is still acquired by this thread, so it counts as owned.
        try
        {
            // Waits up to one second, so an exiting instance can release it first.
            return mutex.WaitOne(1000, false);
        }
        catch (AbandonedMutexException)
        {
            /// Returns true
            return true;
        }
    }
}
