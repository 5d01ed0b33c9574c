/*
 * Drives a test playback of editable sample text through SimpleSynthesizer and exposes whether
 * playing or cancelling is currently allowed. CanTestPlay is true only while the WinRT function
 * lock is available, no playback is running and the text is non-empty. CanCancel needs a running
 * playback together with a live cancellation source. TestPlay starts the work without awaiting it,
 * and Cancel signals the source created for that run.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Reactive;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Synthesize;
using ZLogger;

namespace Cydevex.Voices.WinRT;

[Disposable(nameof(_d))]
[Logging("StaticLogger", nameof(_logger))]
public sealed partial class WinRtVoiceTestPlay : IDisposable
{
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(WinRtVoiceTestPlay));

    private readonly SimpleSynthesizer _simpleSynthesizer;

    public WinRtVoiceTestPlay(
        IWinRtFunctionLock functionLock,
        SimpleSynthesizer simpleSynthesizer)
    {
        _simpleSynthesizer = simpleSynthesizer;
        BusyNotifier = new BusyNotifier();
        CancellationTokenSource = new ReactivePropertySlim<CancellationTokenSource?>().AddTo(_d);
        SampleText = new ReactivePropertySlim<string>("This is a test voice.").AddTo(_d);

        var available = functionLock.Available;
        var notBusy = BusyNotifier.Select(x => !x);
        var validText = SampleText.Select(x => x.Length > 0);

        var canTestPlay = Observables.AllTrue(available, notBusy, validText);
        CanTestPlay = canTestPlay.ToReadOnlyReactivePropertySlim().AddTo(_d);

        var validCancellationToken = CancellationTokenSource.Select(x => x != null);
        var canCancel = Observables.AllTrue(BusyNotifier, validCancellationToken);
        CanCancel = canCancel.ToReadOnlyReactivePropertySlim().AddTo(_d);
    }

    private BusyNotifier BusyNotifier { get; }

    private ReactivePropertySlim<CancellationTokenSource?> CancellationTokenSource { get; }

    public IReadOnlyReactiveProperty<bool> CanTestPlay { get; }

    public IReadOnlyReactiveProperty<bool> CanCancel { get; }

    public ReactivePropertySlim<string> SampleText { get; }
    public void TestPlay()
    {
        // The task is not awaited, so the caller returns at once; progress shows only through
        // changes in CanTestPlay and CanCancel.
        TestPlayAsync().FireAndForget();
    }

    public void Cancel()
    {
        // The nullable comparison is false when no source exists, so Cancel does nothing outside a
        // run and also after a first cancel.
        if ((CancellationTokenSource.Value?.IsCancellationRequested) == false)
        {
            CancellationTokenSource.Value?.Cancel();
        }
    }

    private async Task TestPlayAsync()
    {
        // The check is repeated here because TestPlay can be called no matter what state any bound
        // command is in.
        if (!CanTestPlay.Value)
        {
            _logger.OnDebug()?.ZLogDebug("テスト再生不可");
            return;
        }

        try
        {
            _logger.OnDebug()?.ZLogDebugWithPayload(new { Text = SampleText.Value }, "テスト再生");
            // The source is stored before the busy scope opens, so when busy turns true CanCancel
            // already sees a non-null source.
            CancellationTokenSource.Value = new CancellationTokenSource();
            using var processScope = BusyNotifier.ProcessStart();

            await _simpleSynthesizer.PlayAsync(
                SampleText.Value,
                new SimpleSynthesizerOption(null, "WinRT音声"),
                CancellationTokenSource.Value.Token);
        }
        finally
        {
            // Runs after the busy scope has been disposed and clears the source whether playback
            // finished, was cancelled or threw.
            CancellationTokenSource.Value = null;
        }
    }
}
