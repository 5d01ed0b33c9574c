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
using Cydevex.Voices.HitVoice;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.Symbol;
using Cydevex.Voices.Synthesize;
using ZLogger;

namespace Cydevex.JukeDoX4.Voices.HitVoice;

/// <summary>
/// 法人向け日本語音声の試聴
/// </summary>
[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class HitVoiceTestPlay : IDisposable
{
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(HitVoiceTestPlay));

    private readonly SimpleSynthesizer _simpleSynthesizer;

    public HitVoiceTestPlay(IHitVoiceSynthesizeEngine synthesizeEngine, SimpleSynthesizer simpleSynthesizer)
    {
        _simpleSynthesizer = simpleSynthesizer;
        BusyNotifier = new BusyNotifier();
        CancellationTokenSource = new ReactivePropertySlim<CancellationTokenSource?>().AddTo(_d);
        SampleText = new ReactivePropertySlim<string>("テスト音声です。").AddTo(_d);

        // Play is allowed only while the engine is loaded and nothing is playing; the sample text
        // must not be empty, a symbol string is checked by its caller.
        CanTestPlay = Observables.AllTrue(synthesizeEngine.Available, BusyNotifier.Select(x => !x), SampleText.Select(x => x.Length > 0))
            .ToReadOnlyReactivePropertySlim().AddTo(_d);
        CanTestPlaySymbol = Observables.AllTrue(synthesizeEngine.Available, BusyNotifier.Select(x => !x))
            .ToReadOnlyReactivePropertySlim().AddTo(_d);
        // Cancel is allowed only while playing and while a token source is set.
        CanCancel = Observables.AllTrue(BusyNotifier, CancellationTokenSource.Select(x => x is not null))
            .ToReadOnlyReactivePropertySlim().AddTo(_d);
    }

    private BusyNotifier BusyNotifier { get; }

    private ReactivePropertySlim<CancellationTokenSource?> CancellationTokenSource { get; }

    public IReadOnlyReactiveProperty<bool> CanTestPlay { get; }

    public IReadOnlyReactiveProperty<bool> CanTestPlaySymbol { get; }

    public IReadOnlyReactiveProperty<bool> CanCancel { get; }

    public ReactivePropertySlim<string> SampleText { get; }

    public void TestPlay()
    {
        TestPlayAsync(SampleText.Value, CanTestPlay).FireAndForget();
    }

    /// <summary>
    /// The symbol string is read through the engine's symbol tag. A user dictionary reading is
    /// full-width, so it is made half-width and given a sentence end first.
    /// </summary>
    public void TestPlaySymbol(string symbol)
    {
        TestPlayAsync($"<Sym>{HitVoiceSymbolHelper.EnsureEol(HitVoiceDicStrConv.GetHitVoiceSymHalf(symbol))}</Sym>", CanTestPlaySymbol).FireAndForget();
    }

    public void Cancel()
    {
        // A missing source or a repeated cancel request does nothing.
        if (CancellationTokenSource.Value?.IsCancellationRequested == false)
        {
            CancellationTokenSource.Value?.Cancel();
        }
    }

    private async Task TestPlayAsync(string text, IReadOnlyReactiveProperty<bool> canTestPlay)
    {
        if (!canTestPlay.Value)
        {
            _logger.OnDebug()?.ZLogDebug($"テスト再生不可");
            return;
        }

        try
        {
            _logger.OnDebug()?.ZLogDebug($"テスト再生{text}");
            CancellationTokenSource.Value = new CancellationTokenSource();
            using var _ = BusyNotifier.ProcessStart();
            await _simpleSynthesizer.PlayAsync(text, new SimpleSynthesizerOption(null, HitVoiceInfo.Engine), CancellationTokenSource.Value.Token);
        }
        finally
        {
            // Cleared even when playback throws or is cancelled, so CanCancel returns to false.
            CancellationTokenSource.Value = null;
        }
    }
}
