/*
 * Presents several wave streams as one seekable stream whose Length is the sum of their lengths,
 * and resamples any stream whose format differs from the target. Setting Position re-seeks every
 * part: the part holding that offset goes to its local offset, earlier parts go to their end and
 * later parts to their start. Read then reads from the part that holds Position.
 */
using NAudio.Wave;

using Cydevex.Extensions.Audio.Wave;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Cydevex.Extensions.Windows.Audio.Wave;

public sealed class PlayerSourceWaveStream : WaveStream
{
    private readonly WaveProviderStack[] _stacks;

    private long _position;

    public PlayerSourceWaveStream(IEnumerable<WaveStream> streams, WaveFormat waveFormat)
    {
        this.WaveFormat = waveFormat;
        this._stacks = streams.Select(stream => CreateWaveStream(stream, waveFormat)).ToArray();
        this.Length = this._stacks.Sum(x => x.Length);
    }

    public override WaveFormat WaveFormat { get; }

    public override long Length { get; }

    public override long Position
    {
        get => this._position;

        set
        {
            value = Math.Min(value, this.Length);
            this.FixPosition(value);
            this._position = value;
        }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        // A call reads from one part only, so near a part boundary it may return fewer bytes than
        // count.
        var index = this.GetIndex(this.Position);

        if (index is -1)
        {
            return 0;
        }

        var v = this._stacks[index].Read(buffer, offset, count);
        this._position += v;
        return v;
    }

    private void FixPosition(long position)
    {
        var p = position;

        foreach (var provider in this._stacks)
        {
            if (p > 0)
            {
                if (p < provider.Length)
                {
                    provider.Seek(p, SeekOrigin.Begin);
                    p = 0;
                }
                else
                {
                    // Example: with lengths 100 and 200 and position 150, the first part seeks to
                    // its end, p becomes 50, and the second part seeks to 50.
                    p -= provider.Length;
                    provider.Seek(0, SeekOrigin.End);
                }
            }
            else
            {
                provider.Seek(0, SeekOrigin.Begin);
            }
        }
    }

    private int GetIndex(long position)
    {
        var p = position;

        for (var index = 0; index < this._stacks.Length; index++)
        {
            // Zero-length parts are skipped. A position at or past the total gives -1, which Read
            // turns into 0 bytes.
            if (this._stacks[index].Length > 0)
            {
                if (this._stacks[index].Length > p)
                {
                    return index;
                }

                p -= this._stacks[index].Length;
            }
        }

        return -1;
    }

    internal static WaveProviderStack CreateWaveStream(WaveStream stream, WaveFormat format)
    {
        var reader = new WaveProviderStack(stream);

        if (object.Equals(reader.WaveFormat, format))
        {
            return reader;
        }

        return reader.Push(provider => new MediaFoundationResampler(provider, format));
    }
}
