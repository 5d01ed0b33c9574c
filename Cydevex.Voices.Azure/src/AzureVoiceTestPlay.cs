using System.Reactive.Linq;
using System.Runtime.Serialization;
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

namespace Cydevex.Voices.Azure;

/// <summary>
/// Plays SampleText once with the Azure engine as a voice test and exposes whether playing or
/// cancelling is currently allowed.
/// </summary>
[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class AzureVoiceTestPlay : IDisposable
{
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(AzureVoiceTestPlay));

    private readonly SimpleSynthesizer _simpleSynthesizer;

    public AzureVoiceTestPlay(IAzureFunctionLock functionLock, SimpleSynthesizer simpleSynthesizer)
    {
        _simpleSynthesizer = simpleSynthesizer;
        BusyNotifier = new BusyNotifier();
        CancellationTokenSource = new ReactivePropertySlim<CancellationTokenSource?>().AddTo(_d);
        SampleText = new ReactivePropertySlim<string>("This is a test voice.").AddTo(_d);

        // Play is allowed only while the grade allows Azure, nothing is playing, and the sample
        // text is not empty.
        CanTestPlay = Observables.AllTrue(functionLock.Available, BusyNotifier.Select(x => !x), SampleText.Select(x => x.Length > 0))
            .ToReadOnlyReactivePropertySlim().AddTo(_d);
        // Cancel is allowed only while playing and while a token source is set.
        CanCancel = Observables.AllTrue(BusyNotifier, CancellationTokenSource.Select(x => x is not null))
            .ToReadOnlyReactivePropertySlim().AddTo(_d);
    }

    private BusyNotifier BusyNotifier { get; }

    private ReactivePropertySlim<CancellationTokenSource?> CancellationTokenSource { get; }

    public IReadOnlyReactiveProperty<bool> CanTestPlay { get; }

    public IReadOnlyReactiveProperty<bool> CanCancel { get; }

    public ReactivePropertySlim<string> SampleText { get; }

    public void TestPlay()
    {
        TestPlayAsync().FireAndForget();
    }

    public void Cancel()
    {
        // A missing source or a repeated cancel request does nothing.
        if (CancellationTokenSource.Value?.IsCancellationRequested == false)
        {
            CancellationTokenSource.Value?.Cancel();
        }
    }

    private async Task TestPlayAsync()
    {
        if (!CanTestPlay.Value)
        {
            _logger.OnDebug()?.ZLogDebug($"テスト再生不可");
            return;
        }

        try
        {
            _logger.OnDebug()?.ZLogDebug($"テスト再生{SampleText.Value}");
            CancellationTokenSource.Value = new CancellationTokenSource();
            using var _ = BusyNotifier.ProcessStart();
            await _simpleSynthesizer.PlayAsync(SampleText.Value, new SimpleSynthesizerOption(null, "Azureクラウド音声"), CancellationTokenSource.Value.Token);
        }
        finally
        {
            // Cleared even when playback throws or is cancelled, so CanCancel returns to false.
            CancellationTokenSource.Value = null;
        }
    }
}
