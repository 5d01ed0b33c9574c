/*
 * Pads the end of a wave provider's data with zero bytes worth playerLatency milliseconds before
 * it signals end of stream. Each short read fills the rest of the request with zeros, taken from a
 * byte budget shared across calls. A full read resets the budget, and once the budget is spent a
 * short read returns 0.
 */
using NAudio.Wave;

namespace Cydevex.Extensions.Audio.Wave;

public class WasapiOutLatencyFixWaveProvider : IWaveProvider
{
    readonly IWaveProvider _waveProvider;

    readonly int _latencyLength;
    int _remainLatencySampleLength;

    public WasapiOutLatencyFixWaveProvider(IWaveProvider waveProvider, int playerLatency)
    {
        _waveProvider = waveProvider;
        // NAudio converts milliseconds to bytes from the format's byte rate. For example, 100 ms
        // of 16-bit stereo at 44100 Hz is 17640 bytes.
        _latencyLength = _waveProvider.WaveFormat.ConvertLatencyToByteSize(playerLatency);
        _remainLatencySampleLength = _latencyLength;
    }

    public int Read(byte[] buffer, int offset, int count)
    {
        if (count <= 0)
        {
            return 0;
        }

        if (buffer.Length == 0)
        {
            return 0;
        }

        int readBytes = _waveProvider.Read(buffer, offset, count);
        // A full read means the source still has data, so the padding budget starts over for the
        // next time it runs short.
        if (readBytes >= count)
        {
            _remainLatencySampleLength = _latencyLength;
            return readBytes;
        }

        if (_remainLatencySampleLength <= 0)
        {
            // no more latency remain.
            _remainLatencySampleLength = 0;
            return 0;
        }

        int latencyWriteOffset = offset + readBytes;
        int latencyWriteCount = count - readBytes;
        // Example: with a budget of 1000, a request of 4096 and 100 bytes read, 1000 zeros follow
        // those bytes and 1100 is returned, leaving the budget at 0.
        if (_remainLatencySampleLength <= latencyWriteCount)
        {
            var fillCountTemp = _remainLatencySampleLength;
            _remainLatencySampleLength = 0;
            var fillSpan = buffer.AsSpan(latencyWriteOffset, fillCountTemp);
            fillSpan.Fill(0);
            return readBytes + fillCountTemp;
        }
        else
        {
            _remainLatencySampleLength -= latencyWriteCount;

            var fillSpan = buffer.AsSpan(latencyWriteOffset, latencyWriteCount);
            fillSpan.Fill(0);
            return readBytes + latencyWriteCount;
        }
    }

    public WaveFormat WaveFormat => _waveProvider.WaveFormat;
}
