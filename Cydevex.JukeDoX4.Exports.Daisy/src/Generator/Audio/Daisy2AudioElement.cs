/*
 * Streams a set of audio sources one after another and records the time span they cover. Each
 * WaveStream fetched adds its TotalTime to Length, and End is then set to Begin plus Length, so
 * End marks where the latest stream finishes.
 */
using CommunityToolkit.Diagnostics;
using NAudio.Wave;

using Cydevex.Voices.TokenHandlers;

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Cydevex.JukeDoX4.Exports.Daisy.Generator.Audio;

public sealed record Daisy2AudioElement(IAudioData[] audioData) {
    public IAudioData[] AudioData { get; } = audioData;

    public bool Initialized { get; private set; }
    public TimeSpan Length { get; private set; }

    public TimeSpan Begin { get; private set; }
    public TimeSpan End { get; private set; }

    public async IAsyncEnumerable<WaveStream> GetAudio(TimeSpan begin, [EnumeratorCancellation] CancellationToken cancellationToken) {
        Begin = begin;

        foreach (var auido in AudioData) {
            cancellationToken.ThrowIfCancellationRequested();

            var stream = await auido.GetWaveStream(cancellationToken);

            // Example: with begin at 10s and streams of 2s and 3s, End becomes 12s and then 15s.
            Length += stream.TotalTime;
            End = Begin + Length;

            cancellationToken.ThrowIfCancellationRequested();

            yield return stream;
        }

        // Reached only if the caller enumerates every stream without cancelling or stopping early.
        Initialized = true;
    }
}
