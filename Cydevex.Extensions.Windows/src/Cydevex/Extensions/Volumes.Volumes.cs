/*
 * Lists the system's volumes by walking FindFirstVolume and FindNextVolume with one reused stack
 * buffer, pairing each volume's GUID with its full path, then closing the search handle. Alloc and
 * Free give out and release the zeroed CoTaskMem buffers that GetDeviceName uses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace Cydevex.Extensions;

public static partial class Volumes
{
    /// <summary>
    /// Get a list of volumes available on this Windows system.
    /// </summary>
    /// <returns>A list of mounted volumes.</returns>
    public static unsafe List<(Guid id, string name)> GetVolumes()
    {
        var list = new List<(Guid id, string name)>();

        // A volume path is 49 characters (an 11-character prefix, a 36-character GUID, then a
        // closing brace and backslash) plus the terminating null.
        const int maxBufferSize = 50;

        var bufferAddress = stackalloc char[maxBufferSize];

        var volumeHandle = PInvoke.FindFirstVolume(bufferAddress, maxBufferSize);

        if (volumeHandle == PInvoke.INVALID_HANDLE_VALUE)
        {
            Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
        }

        do
        {
            // Skipping the 10-character prefix leaves the braced GUID and its trailing backslash;
            // trimming the backslash lets Guid.Parse read it.
            list.Add((Guid.Parse(new PCWSTR(bufferAddress + 10).ToString().TrimEnd('\\')), $"{new PCWSTR(bufferAddress)}"));
        } while (PInvoke.FindNextVolume(volumeHandle, bufferAddress, maxBufferSize));

        PInvoke.FindVolumeClose(volumeHandle);

        return list;
    }

    private static unsafe ulong Alloc<T>(out PWSTR size, uint length) where T : unmanaged
    {
        ulong num = (ulong)sizeof(T);
        void* ptr = (void*)Marshal.AllocCoTaskMem((int)((ulong)length * num));
        if (ptr != null)
        {
            new Span<byte>(ptr, (int)((ulong)length * num)).Clear();
        }

        size = (char*)ptr;
        return (ulong)length * num;
    }

    private static unsafe void Free(PWSTR pointer)
    {
        Marshal.FreeCoTaskMem((nint)pointer.Value);
    }
}
