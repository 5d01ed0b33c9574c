/*
 * Builds an NAudio output player from a PlayerOption by matching PlayerType against the three
 * backend names, and reports the latency for the same choice. Any other PlayerType, including
 * null, falls back to shared-mode WASAPI with its latency, so CreatePlayer and GetLatency agree on
 * every input.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace Cydevex.Extensions.Windows.Audio.Player;

public static class WavePlayerFactory
{
    public static string Wasapi => nameof(Wasapi);
    public static string DirectShow => nameof(DirectShow);
    public static string Wave => nameof(Wave);

    /// <summary>
    /// 利用可能なオーディオ出力
    /// </summary>
    public static string[] AudioDevices => [Wasapi, DirectShow, Wave];

    /// <summary>
    /// プレイヤーを生成する
    /// </summary>
    /// <param name="option"></param>
    /// <returns></returns>
    public static IWavePlayer CreatePlayer(PlayerOption option)
    {
        if (option.PlayerType == Wasapi)
        {
            // Shared mode with event-driven sync; the device name is resolved through
            // WasapiPlayerDevice, which falls back to the default endpoint.
            return new WasapiOut(WasapiPlayerDevice.GetDevice(option.WasapiDevice), AudioClientShareMode.Shared, true,
                option.WasapiLatency);
        }

        if (option.PlayerType == DirectShow)
        {
            return new DirectSoundOut(DirectSoundPlayerDevice.GetDeviceId(option.DirectShowDevice),
                option.DirectShowLatency);
        }

        if (option.PlayerType == Wave)
        {
            // A device number of -1 selects the default device when the name is the sentinel or
            // unknown.
            return new WaveOutEvent()
            {
                DeviceNumber = WaveOutPlayerDevice.GetDeviceNumber(option.WaveOutDevice),
                DesiredLatency = option.WaveOutLatency
            };
        }

        return new WasapiOut(WasapiPlayerDevice.GetDevice(option.WasapiDevice), AudioClientShareMode.Shared, true,
            option.WasapiLatency);
    }

    public static int GetLatency(PlayerOption option)
    {
        if (option.PlayerType == Wasapi)
        {
            return option.WasapiLatency;
        }

        if (option.PlayerType == DirectShow)
        {
            return option.DirectShowLatency;
        }

        if (option.PlayerType == Wave)
        {
            return option.WaveOutLatency;
        }

        return option.WasapiLatency;
    }
}
