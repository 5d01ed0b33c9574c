/*
 * Holds the audio player settings: the player type, a device and latency for each output kind, and
 * the volume. The parameterless constructor supplies defaults, so any property not set in an
 * initializer keeps its default; all properties are init-only.
 */
namespace Cydevex.Extensions.Windows.Audio.Player;

public sealed record PlayerOption 
{
    public PlayerOption()
    {
        PlayerType = "Wasapi";
        WasapiDevice = WasapiPlayerDevice.WasapiDefault;
        WasapiLatency = 200;
        // DirectSoundDefault is the name that DirectSoundPlayerDevice.GetDeviceId maps to the
        // default playback device.
        DirectShowDevice = DirectSoundPlayerDevice.DirectSoundDefault;
        DirectShowLatency = 50;
        WaveOutDevice = WaveOutPlayerDevice.WaveOutDefault;
        WaveOutLatency = 50;
        Volume = 1.0f;
    }

    public string PlayerType { get; init; }
    
    /// <summary>
    /// 指定されたデバイスが排除された場合、MMDeviceEnumerator.DefaultDeviceで
    /// 既定のデバイスを再起動時などに選択させること
    /// MMDevice.ID で指定
    /// </summary>
    public string WasapiDevice { get; init; }

    public int WasapiLatency { get; init; }

    public string DirectShowDevice { get; init; }

    public int DirectShowLatency { get; init; }

    /// <summary>
    /// 指定されたデバイスが排除された場合、既定のデバイスで
    /// 既定のデバイスを再起動時などに選択させること
    /// WasapiOuAudioDevices 配下のデバイス
    /// </summary>
    public string WaveOutDevice { get; init; }

    public int WaveOutLatency { get; init; }
    
    /// <summary>
    /// 再生音量 0.0f～1.0f
    /// </summary>
    public float Volume { get; init; }
}
