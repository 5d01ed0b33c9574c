/*
 * Publishes the DirectSound output device names for selection and resolves a chosen name back to
 * the device GUID. The name list is built once, when the type is first initialized, with the
 * default-device entry first and then each enumerated device description. GetDeviceId maps such a
 * name to a GUID and falls back to the default playback device.
 */
using Microsoft.Extensions.Logging;
using NAudio.Wave;
using Cydevex.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Extensions.Windows.Audio.Player;

public static class DirectSoundPlayerDevice
{
    /// <summary>
    /// Declared before DirectSoundDeviceNames because static initializers run in textual order, and
    /// GetDeviceNames logs through this field.
    /// </summary>
    private static readonly ILogger _logger = LogManager.CreateLogger(nameof(DirectSoundPlayerDevice));

    /// <summary>
    /// ToList runs the whole enumeration during type initialization, so this list is a snapshot and
    /// devices attached later do not appear in it.
    /// </summary>
    public static IReadOnlyList<string> DirectSoundDeviceNames { get; } = GetDeviceNames().ToList().AsReadOnly();

    public const string DirectSoundDefault = "既定のDirectSound出力デバイス";

    public static Guid GetDeviceId(string directSoundDeviceName)
    {
        if (string.IsNullOrEmpty(directSoundDeviceName))
        {
            _logger.OnDebug()?.LogDebug("directSoundDeviceName == null");
            return DirectSoundOut.DSDEVID_DefaultPlayback;
        }

        if (directSoundDeviceName == DirectSoundDefault)
        {
            _logger.OnDebug()?.LogDebug("directSoundDeviceName == DirectSoundDefault");
            return DirectSoundOut.DSDEVID_DefaultPlayback;
        }

        var dsoDeviceInfo = DirectSoundOut.Devices.FirstOrDefault(e => e.Description == directSoundDeviceName);
        if (dsoDeviceInfo is not null)
        {
            _logger.OnDebug()?.LogDebug(nameof(directSoundDeviceName) + " == " + dsoDeviceInfo.Guid);
            return dsoDeviceInfo.Guid;
        }

        _logger.OnDebug()?.LogDebug("directSoundDeviceName == DSDEVID_DefaultPlayback");
        return DirectSoundOut.DSDEVID_DefaultPlayback;
    }

    private static IEnumerable<string> GetDeviceNames()
    {
        yield return DirectSoundDefault;

        foreach (var dsoDeviceInfo in DirectSoundOut.Devices)
        {
            _logger.OnDebug()?.LogDebug(
                $"DirectSoundデバイス: Description={dsoDeviceInfo.Description}, GUID={dsoDeviceInfo.Guid}");
            yield return dsoDeviceInfo.Description;
        }

        _logger.OnTrace()?.LogTrace("DirectSound音声出力デバイス初期化完了");
    }
}
