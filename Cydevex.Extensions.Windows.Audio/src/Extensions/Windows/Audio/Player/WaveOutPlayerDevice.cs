/*
 * Maps waveOut device product names to device numbers and lists those names for selection,
 * starting with the WaveOutDefault sentinel. The list is captured once at type initialization.
 * GetDeviceNumber scans the devices by index on each call and returns -1 for the sentinel, an
 * empty name or no match, which NAudio treats as the default wave mapper device.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NAudio;
using Microsoft.Extensions.Logging;
using NAudio.Wave;
using Cydevex.Extensions.Logging;

namespace Cydevex.Extensions.Windows.Audio.Player;

public static class WaveOutPlayerDevice
{
    public const string WaveOutDefault = "既定のWaveOut出力デバイス";
    private static readonly ILogger _logger = LogManager.CreateLogger(nameof(WaveOutPlayerDevice));

    public static IReadOnlyList<string> WaveOutDeviceNames { get; } = GetDeviceNames().ToList().AsReadOnly();

    public static int GetDeviceNumber(string waveDeviceName)
    {
        if (string.IsNullOrEmpty(waveDeviceName))
        {
            _logger.OnDebug()?.LogDebug("waveDeviceName == null");
            return -1;
        }

        if (waveDeviceName == WaveOutDefault)
        {
            _logger.OnDebug()?.LogDebug("waveDeviceName == WaveOutDefault");
            return -1;
        }

        int waveCount = WaveInterop.waveOutGetNumDevs();
        for (int index = 0; index < waveCount; index++)
        {
            // The first index whose product name equals the name exactly wins, so duplicate
            // product names always resolve to the lower index.
            if (GetCapabilities(index).ProductName == waveDeviceName)
            {
                _logger.OnDebug()?.LogDebug($"{nameof(waveDeviceName)}  => {index}");
                return index;
            }
        }

        _logger.OnDebug()?.LogDebug("waveDeviceName  => -1");
        return -1;
    }

    private static WaveOutCapabilities GetCapabilities(int index)
    {
        // MmException.Try throws if the call returns an error code, so a failing device query
        // surfaces as an exception rather than as empty capabilities.
        MmException.Try(WaveInterop.waveOutGetDevCaps((IntPtr)index, out var capabilities, Marshal.SizeOf<WaveOutCapabilities>()), "waveOutGetDevCaps");
        return capabilities;
    }

    private static IEnumerable<string> GetDeviceNames()
    {
        try
        {
            yield return WaveOutDefault;

            for (int index = 0; index < WaveInterop.waveOutGetNumDevs(); index++)
            {
                var device = GetCapabilities(index);
                _logger.OnDebug()?.LogDebug($"WaveOutデバイス: Name={device.ProductName}, Index={index}");
                yield return device.ProductName;
            }
        }
        finally
        {
            _logger.OnTrace()?.LogTrace("WaveOut音声出力デバイス初期化完了");
        }
    }
}
