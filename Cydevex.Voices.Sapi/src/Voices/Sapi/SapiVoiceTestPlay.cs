/*
 * Backs a voice test-play control with editable sample text, CanTestPlay and CanCancel flags, and
 * commands to start or cancel playback through SimpleSynthesizer. The flags are combined
 * reactively from an external function lock, a busy notifier, the sample text and the current
 * cancellation source. TestPlayAsync sets and clears the busy state and the source, so the flags
 * follow each run. The reactive members are added to _d and released together on Dispose.
 */
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Reactive;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Synthesize;
using System;
using System.Buffers;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using System.Reactive.Linq;
using Cydevex.Extensions.Languages;
using ZLogger;

namespace Cydevex.Voices.Sapi;

[Disposable]
[Logging]
public sealed class SapiVoiceTestPlay : IDisposable
{
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger("SapiVoiceTestPlay");

    private readonly SimpleSynthesizer _simpleSynthesizer;

    [IgnoreDataMember]
    private readonly ILogger<SapiVoiceTestPlay> _logger;

    [IgnoreDataMember]
    private bool disposedValue;

    [IgnoreDataMember]
    private readonly CompositeDisposable _d;

    public SapiVoiceTestPlay(ISapiFunctionLock functionLock, SimpleSynthesizer simpleSynthesizer)
    {
        _logger = LogManager.CreateLogger<SapiVoiceTestPlay>();
        _d = new CompositeDisposable();
        _simpleSynthesizer = simpleSynthesizer;
        BusyNotifier = new BusyNotifier();
        CancellationTokenSource = new ReactivePropertySlim<CancellationTokenSource?>().AddTo(_d);
        SampleText = new ReactivePropertySlim<string>("This is a test voice.").AddTo(_d);

        var functionLockProperty = functionLock.Available;
        var functionLockSource = BusyNotifier.Select(x => !x);
        var functionLockSampleText = SampleText.Select(x => x.Length > 0);
        var functionLockCancellationToken = CancellationTokenSource.Select(x => x is not null);

        // This is true only while the external lock is available, nothing is playing, and the
        // sample text is non-empty.
        CanTestPlay = new[] { functionLockProperty, functionLockSource, functionLockSampleText }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(_d);
        // This is true only while a run is busy and a cancellation source exists.
        CanCancel = new[] { BusyNotifier, functionLockCancellationToken }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(_d);

    }

    private BusyNotifier BusyNotifier { get; }
    private ReactivePropertySlim<CancellationTokenSource?> CancellationTokenSource { get; }

    public IReadOnlyReactiveProperty<bool> CanTestPlay { get; }
    public IReadOnlyReactiveProperty<bool> CanCancel { get; }


    public ReactivePropertySlim<string> SampleText { get; }


    public void TestPlay()
    {
        // The call returns at once; the run continues without the caller awaiting it.
        TestPlayAsync().FireAndForget();
    }

    public void Cancel()
    {
        // Nothing happens when no run is active or when cancellation was already requested.
        if (CancellationTokenSource.Value?.IsCancellationRequested == false)
        {
            CancellationTokenSource.Value?.Cancel();
        }
    }

    private async Task TestPlayAsync()
    {
        // The flag is checked again here because TestPlay itself calls without checking it.
        if (!CanTestPlay.Value)
        {
            _logger.OnDebug()?.ZLogDebug("テスト再生不可");
            return;
        }

        try
        {
            _logger.OnDebug()?.ZLogDebug("テスト再生{0}", SampleText.Value);
            CancellationTokenSource.Value = new CancellationTokenSource();
            // Busy is set before the first await, so a second call on the same thread already sees
            // CanTestPlay as false; the scope ends with the try block, so busy is cleared before
            // the finally runs.
            using var _ = BusyNotifier.ProcessStart();
            await _simpleSynthesizer.PlayAsync(SampleText.Value, new SimpleSynthesizerOption(null, "SAPI音声"), CancellationTokenSource.Value.Token);
        }
        finally
        {
            // The source is reset even when playback throws or is cancelled, so CanCancel goes
            // false and the next run starts fresh.
            CancellationTokenSource.Value = null;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // Repeated calls do nothing.
        if (disposedValue)
        {
            return;
        }

        // When called from the finalizer, disposing is false and _d is left untouched.
        if (disposing)
        {
            _d.Dispose();
        }

        disposedValue = true;
    }

    ~SapiVoiceTestPlay()
    {
        Dispose(false);
    }

}
