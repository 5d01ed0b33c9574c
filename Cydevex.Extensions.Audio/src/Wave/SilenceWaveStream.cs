/*
 * Produces PCM silence of a fixed duration and format. Length is fixed at construction from the
 * duration, and each Read fills the caller's buffer with the silent value for the bit depth and
 * advances Position until Length is reached.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using NAudio.Wave;

namespace Cydevex.Extensions.Audio.Wave;

public sealed class SilenceWaveStream(TimeSpan timeSpan, WaveFormat waveFormat) : WaveStream
{
    private readonly TimeSpan _timeSpan = timeSpan;

    /// <summary>
    /// Only PCM is accepted; for other encodings the throw happens during construction.
    /// </summary>
    public override WaveFormat WaveFormat { get; } = waveFormat.Encoding is WaveFormatEncoding.Pcm
        ? waveFormat
        : throw new ArgumentException("waveFormat", nameof(waveFormat));

    /// <summary>
    /// The duration is rounded to whole milliseconds before conversion to bytes; negative durations
    /// or bit depths other than 8, 16 or 32 throw during construction.
    /// </summary>
    public override long Length { get; } = timeSpan.TotalMilliseconds < 0
        ? throw new ArgumentException("timeSpan", nameof(timeSpan))
        : waveFormat.BitsPerSample is 8 or 16 or 32
        ? waveFormat.ConvertLatencyToByteSize(Convert.ToInt32(timeSpan.TotalMilliseconds))
        : throw new ArgumentException("waveFormat", nameof(waveFormat));

    public override long Position { get; set; } = 0;

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (Position >= Length)
        {
            return 0;
        }

        // Clipped to the bytes left, so the final read may return fewer than count.
        var bytesToRead = (int)Math.Min(Length - Position, count);
        switch (WaveFormat.BitsPerSample)
        {
            case 8:
                // 8-bit PCM is unsigned, so 0x80 is silence, not zero.
                buffer.AsSpan(offset, bytesToRead).Fill(0x80); break;
            case 16:
                // Signed 16-bit and 32-bit PCM use zero for silence.
                buffer.AsSpan(offset, bytesToRead).Clear();
                break;
            case 32:
                buffer.AsSpan(offset, bytesToRead).Clear();
                break;
            default:
                throw new ArgumentException("WaveFormat", nameof(WaveFormat));
        }
        Position += bytesToRead;
        return bytesToRead;
    }
}
