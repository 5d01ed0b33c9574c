// Stands in for the CsWin32 output: the Windows.Win32.PInvoke members that Cydevex.Extensions.Windows' Volumes calls (kernel32 volume functions).
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32;

/// <summary>
/// Buffers are plain char pointers; the generated PWSTR parameters and Span-based overloads are
/// absent.
/// </summary>
public static unsafe class PInvoke
{
    public static readonly HANDLE INVALID_HANDLE_VALUE = new(-1);

    [DllImport("KERNEL32.dll", EntryPoint = "GetLogicalDriveStringsW", ExactSpelling = true, SetLastError = true)]
    public static extern uint GetLogicalDriveStrings(uint nBufferLength, char* lpBuffer);

    /// <summary>
    /// Takes a string marshalled as UTF-16, where the generated method takes PCWSTR.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "GetVolumeNameForVolumeMountPointW", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode)]
    public static extern BOOL GetVolumeNameForVolumeMountPoint(string lpszVolumeMountPoint, char* lpszVolumeName, uint cchBufferLength);

    [DllImport("KERNEL32.dll", EntryPoint = "QueryDosDeviceW", ExactSpelling = true, SetLastError = true)]
    public static extern uint QueryDosDevice(PCWSTR lpDeviceName, char* lpTargetPath, uint ucchMax);

    [DllImport("KERNEL32.dll", EntryPoint = "FindFirstVolumeW", ExactSpelling = true, SetLastError = true)]
    public static extern HANDLE FindFirstVolume(char* lpszVolumeName, uint cchBufferLength);

    [DllImport("KERNEL32.dll", EntryPoint = "FindNextVolumeW", ExactSpelling = true, SetLastError = true)]
    public static extern BOOL FindNextVolume(HANDLE hFindVolume, char* lpszVolumeName, uint cchBufferLength);

    [DllImport("KERNEL32.dll", EntryPoint = "FindVolumeClose", ExactSpelling = true, SetLastError = true)]
    public static extern BOOL FindVolumeClose(HANDLE hFindVolume);
}
