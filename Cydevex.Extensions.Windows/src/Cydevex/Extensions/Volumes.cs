/*
 * Maps a volume GUID to a drive string by rebuilding the volume's path and walking the
 * null-separated drive list from GetLogicalDriveStrings. Each drive's QueryDosDevice result is
 * compared with that path, and each per-drive Alloc buffer is freed before the comparison.
 * GetMountPoint returns the name reported for the GUID path.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace Cydevex.Extensions;

public static partial class Volumes
{
    private const int ErrorInsufficientBuffer = 0x7A;

    /// <summary>
    ///     Maps a volume ID to a device name.
    /// </summary>
    /// <param name="volumeId">The volume id</param>
    /// <returns>The device name</returns>
    public static unsafe string? GetDeviceName(Guid volumeId)
    {
        var szLogicalDrives = stackalloc char[261];
        var deviceId = stackalloc char[50];

        if (PInvoke.GetLogicalDriveStrings(261, szLogicalDrives) == 0)
        {
            return null;
        }

        if (PInvoke.GetVolumeNameForVolumeMountPoint($@"\\?\Volume{volumeId:B}\", deviceId, 50u) != true)
        {
            return null;
        }

        var uniqueDeviceId = $"\\{new PCWSTR(deviceId)}";

        // Prefixing a backslash and dropping the trailing one turns \\?\Volume{g}\ into
        // \\\?\Volume{g}, the form that is compared with QueryDosDevice output.
        uniqueDeviceId = uniqueDeviceId.Substring(0, uniqueDeviceId.Length - 1);

        char* szBufferAddress = szLogicalDrives;

        // The list ends with an empty entry, so a null at an entry's start stops the walk.
        while (*szBufferAddress != 0)
        {
            var pwDeviceName = default(PWSTR);
            ulong bufferLen = Alloc<char>(out pwDeviceName, 1024);

            // A too-small buffer skips the drive; any other failure leaves the zeroed buffer as an
            // empty string, which never matches.
            if (PInvoke.QueryDosDevice(new PCWSTR(szBufferAddress), pwDeviceName, 1024u) == 0 &&
                Marshal.GetLastPInvokeError() == ErrorInsufficientBuffer)
            {
                Free(pwDeviceName);
                szBufferAddress += new PCWSTR(szBufferAddress).Length + 1;
                continue;
            }

            var str = new PCWSTR(pwDeviceName);
            string deviceName = $"{str}";
            Free(pwDeviceName);

            if (uniqueDeviceId == deviceName)
            {
                return new PCWSTR(szBufferAddress).ToString();
            }

            // Steps past this entry and its null to reach the next drive string.
            while (*szBufferAddress != 0)
            {
                szBufferAddress++;
            }

            szBufferAddress++;
        }

        return null;
    }

    public static unsafe string? GetMountPoint(Guid volumeId)
    {
        char* szBufferAddress = stackalloc char[1024];

        if (PInvoke.GetVolumeNameForVolumeMountPoint($@"\\?\Volume{volumeId:B}\", szBufferAddress, 1024) != true)
        {
            return null;
        }

        return new PCWSTR(szBufferAddress).ToString();
    }
}
