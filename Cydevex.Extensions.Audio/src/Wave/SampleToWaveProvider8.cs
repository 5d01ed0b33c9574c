using NAudio.Wave;

namespace Cydevex.Extensions.Audio.Wave;

/// <summary>
/// Converts from an ISampleProvider (IEEE float) to an 8 bit PCM IWaveProvider
/// </summary>
internal class SampleToWaveProvider8 : IWaveProvider
{
    private readonly ISampleProvider _sampleProvider;


    /// <summary>
    /// Initializes a new instance of the <see cref="SampleToWaveProvider8"/> class.
    /// </summary>
    /// <param name="sampleProvider">Source sample provider</param>
    public SampleToWaveProvider8(ISampleProvider sampleProvider)
    {
        _sampleProvider = sampleProvider;
        // The output reports 8-bit with the same sample rate and channel count, so a request for
        // count bytes maps to count float samples.
        WaveFormat = new WaveFormat(sampleProvider.WaveFormat.SampleRate, 8, sampleProvider.WaveFormat.Channels);
    }


    /// <summary>
    /// Reads bytes from this wave stream
    /// </summary>
    /// <param name="buffer">The destination buffer</param>
    /// <param name="offset">Offset into the destination buffer</param>
    /// <param name="count">Number of bytes to read.</param>
    /// <returns>Number of bytes read.</returns>
    public int Read(byte[] buffer, int offset, int count)
    {
        var sampleBuffer = new float[count];
        var samplesRead = _sampleProvider.Read(sampleBuffer, 0, count);

        for (var n = 0; n < samplesRead; n++)
        {
            buffer[offset + n] = SampleTo8BitPcm(sampleBuffer[n]);
        }
        return samplesRead;
    }


    /// <summary>
    /// WaveFormat of this provider
    /// </summary>
    public WaveFormat WaveFormat { get; }


    /// <summary>
    /// Maps [-1,1] to [1,255]; for example, 0.5 gives 63, which becomes 191.
    /// </summary>
    private static byte SampleTo8BitPcm(float f) => (byte)(128 + (int)(f * 127f));

}
