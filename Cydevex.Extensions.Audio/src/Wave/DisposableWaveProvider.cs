/*
 * Builds a processing chain by applying factory functions in order, each one wrapping the output
 * of the one before. Every stage is pushed onto a stack, and every stage that implements
 * IDisposable is added to a CompositeDisposable. Dispose therefore releases every stage it
 * recorded in one call. Read and WaveFormat always use the top of the wave stack, which is the
 * last wave stage built. With no factories, the top is the source itself. The second constructor
 * converts to a sample provider, applies the sample functions, and converts back to a wave
 * provider at the end.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Cydevex.Extensions.Audio.Wave;

public class DisposableWaveProvider : IWaveProvider, IDisposable {
    /// <summary>
    /// Owns the disposable stages registered by the constructors; disposing this class disposes
    /// them.
    /// </summary>
    private readonly CompositeDisposable _d = [];
    private readonly Stack<IWaveProvider> waveProviders = new();
    private readonly Stack<ISampleProvider> sampleProviders = new();

    // For just wave transforming
    public DisposableWaveProvider(IWaveProvider source, params Func<IWaveProvider, IWaveProvider>[] factories) {
        waveProviders.Push(source);
        if (source is IDisposable sd) _d.Add(sd);

        var processed = source;
        foreach (var f in factories) {
            processed = f(processed);
            waveProviders.Push(processed);

            if (processed is IDisposable d) _d.Add(d);
        }
    }

    // For mixed wave/sample transforming
    public DisposableWaveProvider(
        IWaveProvider source,
        IEnumerable<Func<IWaveProvider, IWaveProvider>> waveFuncs,
        Func<IWaveProvider, ISampleProvider> toSample,
        IEnumerable<Func<ISampleProvider, ISampleProvider>> sampleFuncs,
        Func<ISampleProvider, IWaveProvider> toWave) {
        waveProviders.Push(source);
        if (source is IDisposable sd) _d.Add(sd);

        var waveProcessed = source;
        foreach (var waveFunc in waveFuncs) {
            waveProcessed = waveFunc(waveProcessed);
            waveProviders.Push(waveProcessed);

            if (waveProcessed is IDisposable d) _d.Add(d);
        }

        // The chain changes from byte-based to float-based here. Each sample function then wraps
        // the result before toWave turns it back into the wave provider that is read.
        var sampleProcessed = toSample(waveProcessed);
        if (sampleProcessed is IDisposable d1) {
            sampleProviders.Push(sampleProcessed);
            _d.Add(d1);
        }

        foreach (var f in sampleFuncs) {
            sampleProcessed = f(sampleProcessed);
            sampleProviders.Push(sampleProcessed);

            if (sampleProcessed is IDisposable d2) _d.Add(d2);
        }

        var waveProcessedFinal = toWave(sampleProcessed);
        waveProviders.Push(waveProcessedFinal);
        if (waveProcessedFinal is IDisposable d3) _d.Add(d3);
    }

    public void Dispose() => _d.Dispose();

    /// <summary>
    /// Peek cannot find an empty stack, because each constructor pushes the source before anything
    /// else.
    /// </summary>
    public int Read(byte[] buffer, int offset, int count) => waveProviders.Peek().Read(buffer, offset, count);

    public WaveFormat WaveFormat => waveProviders.Peek().WaveFormat;
}
