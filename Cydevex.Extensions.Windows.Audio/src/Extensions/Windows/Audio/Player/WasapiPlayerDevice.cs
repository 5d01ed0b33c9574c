/*
 * Resolves WASAPI render endpoints by friendly name and lists those names for selection. The name
 * list starts with the WasapiDefault sentinel and is built once when the type initializes, so
 * devices attached afterwards do not appear in it. GetDevice maps the sentinel, an empty name or
 * an unmatched name to the default console render endpoint.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using NAudio.CoreAudioApi;
using Cydevex.Extensions.Logging;

namespace Cydevex.Extensions.Windows.Audio.Player;

public static class WasapiPlayerDevice
{
    public const string WasapiDefault = "既定のWasapi出力デバイス";
    private static readonly ILogger _logger = LogManager.CreateLogger(nameof(WasapiPlayerDevice));

    /// <summary>
    /// ToList forces the iterator to run to completion, so its finally block logs once, here.
    /// </summary>
    public static IReadOnlyList<string> WasapiDeviceNames { get; } = GetDeviceNames().ToList().AsReadOnly();

    public static MMDevice GetDevice(string wasapiDeviceName)
    {
        using (MMDeviceEnumerator devEnum = new MMDeviceEnumerator())
        {
            if (string.IsNullOrEmpty(wasapiDeviceName))
            {
                _logger.OnDebug()?.LogDebug("wasapiDeviceName == null");
                return devEnum.GetDefaultAudioEndpoint(DataFlow.Render, Role.Console);
            }

            if (wasapiDeviceName == WasapiDefault)
            {
                _logger.OnDebug()?.LogDebug("wasapiDeviceName == WasapiDefault");
                return devEnum.GetDefaultAudioEndpoint(DataFlow.Render, Role.Console);
            }

            // Only active endpoints are searched, and the first exact, case-sensitive match wins
            // if two devices share a friendly name.
            var wasapiDevice = devEnum.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active)
                .FirstOrDefault(e => e.DeviceFriendlyName == wasapiDeviceName);
            if (wasapiDevice != null)
            {
                _logger.OnDebug()?.LogDebug($"wasapiDeviceName => {wasapiDevice.DeviceFriendlyName}");
                return wasapiDevice;
            }

            _logger.OnDebug()?.LogDebug("wasapiDeviceName => GetDefaultAudioEndpoint(DataFlow.Render, Role.Console)");
            // An unknown or disconnected device name falls back to the default endpoint instead of
            // failing.
            return devEnum.GetDefaultAudioEndpoint(DataFlow.Render, Role.Console);
        }
    }

    private static IEnumerable<string> GetDeviceNames()
    {
        try
        {
            // The sentinel is yielded first so it sits at index zero, ahead of the real devices.
            yield return WasapiDefault;

            using (MMDeviceEnumerator devEnum = new MMDeviceEnumerator())
            {
                foreach (var device in devEnum.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
                {
                    _logger.OnDebug()?.LogDebug($"Wasapiデバイス: Name={device.DeviceFriendlyName}");
                    yield return device.DeviceFriendlyName;
                }
            }
        }
        finally
        {
            _logger.OnTrace()?.LogTrace("WasapiOut音声出力デバイス初期化完了");
        }
    }
}
