/*
 * A named profile over an ICodec yields either an IEncoder that saves a whole provider to a path
 * or a disposable IStreamEncoder that is bound to a path and takes Write calls.
 */
#region

using System;
using NAudio.Wave;

#endregion

namespace Cydevex.Extensions.Audio.Recording;

public interface IEncodeProfile
{
    Guid Guid { get; }
    string Name { get; }
    ICodec Codec { get; }
    string DisplayString { get; }

    IEncoder GetEncoder();
    IStreamEncoder GetStreamEncoder(string path);
}

public interface IEncoder
{
    WaveFormat WaveFormat { get; }
    void Save(string path, IWaveProvider waveProvider);
}

public interface IStreamEncoder : IDisposable
{
    WaveFormat InputFormat { get; }
    void Write(IWaveProvider waveProvider);
}
