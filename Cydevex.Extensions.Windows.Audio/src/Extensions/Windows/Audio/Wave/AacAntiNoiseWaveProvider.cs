/*
 * Wraps a 16-bit PCM source and, after each read, overwrites every zero sample in the returned
 * bytes with a small random non-negative value scaled by Options.Factor. All other samples, the
 * format and the byte count pass through unchanged.
 */
#pragma warning disable CA1834 // MemoryExtensions.Span<T>(T[]) の代わりに StringBuilder.Append(char) を使用してください

using NAudio.Wave;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Cydevex.Extensions.Windows.Audio.Wave;

/// <summary>
/// AAC エンコーダによってサンプルが 0 の部分に生じる歪みから生じるノイズを軽減するための処理を実装する。
/// </summary>
/// <param name="inputWaveProvider"></param>
/// <param name="options"></param>
public sealed class AacAntiNoiseWaveProvider(IWaveProvider inputWaveProvider, AacAntiNoiseWaveProvider.Options? options = default) : IWaveProvider
{
    private readonly IWaveProvider _inputWaveProvider = inputWaveProvider.WaveFormat.Encoding == WaveFormatEncoding.Pcm ? inputWaveProvider : throw new ArgumentException();
    private readonly Options _options = options ?? new();

    public sealed record Options(int Factor = 6);

    public int Read(byte[] buffer, int offset, int count)
    {
        var read = this._inputWaveProvider.Read(buffer, offset, count);
        var data = buffer.AsSpan(offset, read);

        if (this._inputWaveProvider.WaveFormat.BitsPerSample == 16)
        {
            return this.AddNoise(data);
        }

        // Input that is not 16-bit throws only here, after the inner read has already filled the
        // buffer.
        throw new ArgumentOutOfRangeException();
    }

    public WaveFormat WaveFormat => this._inputWaveProvider.WaveFormat;

    private int AddNoise(Span<byte> span)
    {
        var data = MemoryMarshal.Cast<byte, short>(span);
        var f = this._options.Factor;

        for (var index = 0; index < data.Length; index++)
        {
            if (data[index] == 0)
            {
                // NextSingle is in [0, 1), so with the default Factor of 6 the value lies in [0,
                // 6). Convert.ToInt16 rounds to nearest, so 2.7 becomes 3 and values of 0.5 or
                // less stay 0.
                var value = Random.Shared.NextSingle() * f;
                data[index] = Convert.ToInt16(value);
            }
        }

        return span.Length;
    }
}
