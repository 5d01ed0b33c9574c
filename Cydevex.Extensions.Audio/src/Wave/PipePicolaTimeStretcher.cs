/*
 * Streaming form of the PICOLA time stretch: it reads 16-bit samples from a PipeReader and writes
 * the result to an IBufferWriter, finding each period with YinPitchDetector. The window lives in a
 * byte array rented from the shared ArrayPool and returned on every path out of Expand and Shrink.
 * Unlike the array version, SourceToTemp keeps and reports the bytes it did read when the pipe
 * runs short. Expand, Shrink and PointerOperate then write that partial tail out instead of
 * copying leftover input. Ratios that need no change fall back to CopyAll.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO.Pipelines;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Cydevex.Extensions.Audio.Wave;

public static class PipePicolaTimeStretcher
{
    private static readonly int bytesPerSample = 2;
    private static readonly int PitchMinHz = 60;

    private const double OperationThreshold = 0.01;

    /// <summary>
    /// Within 0.01 of 1 the bytes are copied through unchanged; below 1 the audio is lengthened,
    /// above 1 it is shortened.
    /// </summary>
    public static void Stretch(PipeReader pipeReader, IBufferWriter<byte> writer, float fastRatio, int samplingRate)
    {
        if (Math.Abs(fastRatio - 1d) < OperationThreshold)
        {
            CopyAll(pipeReader, writer);
            return;
        }

        if (fastRatio < 1)
        {
            Expand(pipeReader, writer, fastRatio, samplingRate);
            return;
        }

        Shrink(pipeReader, writer, fastRatio, samplingRate);
        return;
    }



    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static void Expand(PipeReader pipeReader, IBufferWriter<byte> writer, float fastRatio, int sampleRate)
    {
        var shrinkRatio = 1d / fastRatio;
        var compRate = CalcCompRate(shrinkRatio);
        if (Math.Abs(compRate) < double.Epsilon)
        {
            CopyAll(pipeReader, writer);
            return;
        }

        var pitchMinFrame = sampleRate / PitchMinHz;
        var poolSize = pitchMinFrame * 2 * bytesPerSample;
        // ArrayPool may hand back a larger array, so only the first poolSize bytes serve as the
        // window. That is two 60 Hz periods, for example 48000/60*2 = 1600 samples.
        var pool = ArrayPool<byte>.Shared.Rent(poolSize);
        var temp = MemoryMarshal.Cast<byte, short>(pool.AsSpan(0, poolSize));

        // If the input is shorter than the window, what was read is written out unchanged.
        if (SourceToTemp(pipeReader, temp, out var firstSize))//一個目はコピーしとく
        {
            // firstSize counts bytes, so it slices the byte view of the window.
            writer.Write(MemoryMarshal.AsBytes(temp).Slice(0, firstSize));
            ArrayPool<byte>.Shared.Return(pool);
            return;
        }

        var err = 0d;//誤差保持
        int lcp;
        int remainSize;
        do
        {
            // Uses the detected index, or pitchMinFrame when none is found. pitchMinFrame is half
            // the window, the largest pitch the blend can take.
            var pitch = YinPitchDetector.GetPitchIndex(temp, 0.1f, 0.1f) ?? pitchMinFrame;
            // The first period is written before the blend overwrites it.
            writer.Write(MemoryMarshal.AsBytes(temp[..pitch]));
            // The blend starts like period two and ends like period one, replacing period one in
            // the window.
            OverlapAdd(pitch, temp[pitch..^0], temp[0..^0]);
            // Lengthens by one period per cycle; with compRate 4 each cycle writes pitch + 4·pitch
            // samples for 4·pitch read.
            lcp = GetLcp(pitch, compRate, ref err);
        } while (!PointerOperate(pipeReader, writer, temp, lcp, out remainSize));

        var span = MemoryMarshal.AsBytes(temp);
        // On loop exit, remainSize counts the valid bytes from the window's beginning, including
        // any retained samples before the last refilled tail.
        writer.Write(span.Slice(0, remainSize));
        ArrayPool<byte>.Shared.Return(pool);
    }

    /// <summary>
    /// Each cycle blends two periods into one, drops the first with PadLeft and refills, then
    /// passes lcp samples through. Output/input = compRate/(1 + compRate), for example 0.8 for
    /// fastRatio 1.25.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static void Shrink(PipeReader pipeReader, IBufferWriter<byte> writer, float fastRatio, int sampleRate)
    {
        var compRatio = 1d / fastRatio;
        var compRate = CalcCompRate(compRatio);
        if (Math.Abs(compRate) < double.Epsilon)
        {
            CopyAll(pipeReader, writer);
            return;
        }

        var pitchMinFrame = sampleRate / PitchMinHz;
        var poolSize = pitchMinFrame * 2 * bytesPerSample;
        var pool = ArrayPool<byte>.Shared.Rent(poolSize);
        var temp = MemoryMarshal.Cast<byte, short>(pool.AsSpan(0, poolSize));

        if (SourceToTemp(pipeReader, temp, out var firstSize))//一個目はコピーしとく
        {
            writer.Write(MemoryMarshal.AsBytes(temp).Slice(0, firstSize));
            ArrayPool<byte>.Shared.Return(pool);
            return;
        }

        var err = 0d;//誤差保持
        int lcp;
        int remainSize;
        do
        {
            var pitch = YinPitchDetector.GetPitchIndex(temp, 0.1f, 0.1f) ?? pitchMinFrame;
            OverlapAdd(pitch, temp.Slice(0, pitch), temp.Slice(pitch, pitch));
            // Shifts the window left by pitch, dropping the first period so the blend sits at the
            // front. Returns the tail, pitch samples long, to refill.
            var tempDeleted = PadLeft(temp, pitch);
            if (SourceToTemp(pipeReader, tempDeleted, out var w))
            {
                // w is a count of bytes read into the tail, so the retained samples before the
                // tail are added to it.
                writer.Write(MemoryMarshal.AsBytes(temp).Slice(0, (temp.Length - pitch) * bytesPerSample + w));
                ArrayPool<byte>.Shared.Return(pool);
                return;//残りのサンプルが足りなかったらとっとと抜けるんや
            }

            lcp = GetLcp(pitch, compRate, ref err);
        } while (!PointerOperate(pipeReader, writer, temp, lcp, out remainSize));

        // remainSize is in bytes, counted from the window's start.
        writer.Write(MemoryMarshal.AsBytes(temp).Slice(0, remainSize));
        ArrayPool<byte>.Shared.Return(pool);
    }

    /// <summary>
    /// Same mapping as the array version: 1.25 gives 4, 0.8 gives 4, and an infinite ratio gives 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static double CalcCompRate(double reverseRatio)
    {
        if (reverseRatio <= 0d)
            return 0;

        // The same 0.01 threshold as the buffer versions.
        if (Math.Abs(reverseRatio - 1d) < OperationThreshold)
            return 0;


        if (reverseRatio > 1)
            return 1d / (reverseRatio - 1);
        if (reverseRatio > 0)
            return reverseRatio / (1 - reverseRatio);
        return 0;
    }

    /// <summary>
    /// Carries the fractional part of pitch*compRate in err and corrects by one sample when it
    /// reaches half a sample. Copy lengths therefore average to pitch*compRate.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int GetLcp(int pitch, double compRate, ref double err)
    {
        var frame = pitch * compRate;
        var floor = (int)frame;
        err += floor - frame;
        if (err >= 0.5)
        {
            err -= 1;
            return floor - 1;
        }
        else if (err <= -0.5)
        {
            err += 1;
            return floor + 1;
        }
        return floor;
    }

    /// <summary>
    /// remainSize is in bytes and, on true, counts the valid bytes from the window's start. On the
    /// full-window path it is just what the refill read, since the whole window was already
    /// written. On the shifted path the kept temp.Length − size samples are added: size 300 of 1600
    /// keeps 1300 samples, so 2600 bytes plus the bytes read. On false it is 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool PointerOperate(PipeReader pipeReader, IBufferWriter<byte> writer, Span<short> temp, int lcp, out int remainSize)
    {
        var size = lcp;
        while (size >= temp.Length)
        {
            writer.Write(MemoryMarshal.AsBytes(temp));
            if (SourceToTemp(pipeReader, temp, out remainSize))
                return true;

            size -= temp.Length;
        }


        writer.Write(MemoryMarshal.AsBytes(temp.Slice(0, size)));
        var tempDeleted = PadLeft(temp, size);
        if (SourceToTemp(pipeReader, tempDeleted, out remainSize))
        {
            remainSize += (temp.Length - size) * bytesPerSample;
            return true; //残りのサンプルが足りなかったらとっとと抜けるんや
        }

        remainSize = 0;
        return false;
    }

    /// <summary>
    /// Linear cross-fade with alpha = i/tp: 0, 0.25, 0.5 and 0.75 for tp 4. The result is truncated
    /// by the cast.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void OverlapAdd(int tp, ReadOnlySpan<short> srcSlice, Span<short> destSlice)
    {
        var rate = 1d / tp; //窓関数での重みつけを計算
        for (var i = 0; i < tp; i++)
        {
            var alpha = rate * i;
            var d1 = srcSlice[i] * (1 - alpha);
            var d2 = destSlice[i] * alpha;
            var result = d1 + d2;
            destSlice[i] = (short)result;
        }
    }


    /// <summary>
    /// Left shift by deleteLength; Span.CopyTo behaves as if through a temporary, so the
    /// overlapping ranges come out intact.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static Span<short> PadLeft(Span<short> temp, int deleteLength)
    {
        var tempSize = temp.Length - deleteLength;
        temp.Slice(deleteLength, tempSize).CopyTo(temp.Slice(0, tempSize));
        return temp[tempSize..^0];
    }




    /// <summary>
    /// ソース→テンポラリに転送を試みる
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool SourceToTemp(PipeReader pipeReader, Span<short> temp, out int writtenByteSize)
    {
        // Reads up to the window's byte length from the pipe. Bytes read stay in the window even
        // when short, and the count lets callers write them.
        var tempAsBytes = MemoryMarshal.AsBytes(temp);
        writtenByteSize = Copy(pipeReader, tempAsBytes, tempAsBytes.Length);
        if (writtenByteSize < tempAsBytes.Length)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Writes every segment of each read to the writer and marks the whole buffer consumed. Stops
    /// when the reader completes or a read is canceled. TryRead is polled, so the loop keeps
    /// retrying while no data is ready.
    /// </summary>
    private static void CopyAll(PipeReader pipeReader, IBufferWriter<byte> writer)
    {
        while (true)
        {
            if (pipeReader.TryRead(out var readResult))
            {
                if (readResult.IsCanceled)
                {
                    break;
                }
                // Process the sequence
                var buffer = readResult.Buffer;
                if (!buffer.IsEmpty)
                {
                    foreach (var memory in buffer)
                    {
                        var span = memory.Span;
                        writer.Write(span);
                    }
                    pipeReader.AdvanceTo(readResult.Buffer.End);
                }

                if (readResult.IsCompleted)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Gathers exactly size bytes into dest across as many reads as needed, unless the reader
    /// completes or a read is canceled first. Returns the bytes copied, polling TryRead like
    /// CopyAll.
    /// </summary>
    private static int Copy(PipeReader pipeReader, Span<byte> dest, int size)
    {
        var ws = 0;
        while (true)
        {
            if (ws > size)
                throw new Exception("over read!!");
            if (ws == size)
            {
                return ws;
            }

            if (pipeReader.TryRead(out var readResult))
            {
                if (readResult.IsCanceled)
                {
                    break;
                }

                var buffer = readResult.Buffer;
                if (!buffer.IsEmpty)
                {
                    // When the buffer holds more than is needed, only the needed part is consumed.
                    // AdvanceTo(s.End) leaves the rest in the pipe for the next read.
                    if (buffer.Length >= size - ws)
                    {
                        var s = buffer.Slice(0, size - ws);
                        s.CopyTo(dest[ws..]);
                        pipeReader.AdvanceTo(s.End);
                        ws = size;
                        return ws;
                    }
                    else
                    {
                        // A shorter buffer is taken whole, and the loop reads again for the
                        // remainder.
                        buffer.CopyTo(dest[ws..]);
                        pipeReader.AdvanceTo(readResult.Buffer.End);
                        ws += (int)buffer.Length;
                    }


                }

                if (readResult.IsCompleted)
                {
                    break;
                }
            }
        }
        return ws;
    }
}
