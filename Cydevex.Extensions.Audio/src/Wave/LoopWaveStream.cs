using System;
using System.IO;
using System.Threading;
using NAudio.Wave;

namespace Cydevex.Extensions.Audio.Wave;

/// <summary>
/// Plays a seekable wave stream over and over. When the inner stream returns no data, it rewinds to
/// the start and reads again, until the token is cancelled.
/// </summary>
public sealed class LoopWaveStream : WaveStream {
    private readonly CancellationToken _token;
    private readonly WaveStream _waveStream;

    public LoopWaveStream(WaveStream waveStream, CancellationToken token) {
        // Rewinding needs Seek, so a stream that cannot seek is rejected when the object is built.
        if (!waveStream.CanSeek) throw new ArgumentException("", nameof(waveStream));
        _waveStream = waveStream;
        _token = token;
    }

    public override WaveFormat WaveFormat => _waveStream.WaveFormat;

    public override long Length => _waveStream.Length;

    public override long Position { get => _waveStream.Position; set => _waveStream.Position = value; }

    public override int Read(byte[] buffer, int offset, int count) {
        if (_token.IsCancellationRequested) return 0;
        var readSize = _waveStream.Read(buffer, offset, count);

        if (readSize > 0) return readSize;

        // Only one retry per call, so an inner stream with no data still returns 0 and ends
        // playback.
        _waveStream.Seek(0, SeekOrigin.Begin);
        readSize = _waveStream.Read(buffer, offset, count);

        return readSize;
    }
}
