/*
 * Runs one test reading at a time through SimpleSynthesizer and exposes reactive flags for
 * enabling play and cancel. TestPlay starts TestPlayAsync without awaiting it. That method stores
 * a new CancellationTokenSource in a reactive property and holds the BusyNotifier busy for the
 * run, which turns CanTestPlay off and, with a source present, CanCancel on. Cancel signals the
 * stored source, and the finally block clears it so both flags return to their idle values however
 * playback ends.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Reactive;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Setting;

namespace Cydevex.Voices.Synthesize;

/// <summary>
/// テスト読み上げ。一度に一つだけ再生する
/// </summary>
[Disposable("_d")]
public sealed partial class VoiceTestPlay : IDisposable
{
    /// <summary>
    /// Owns the reactive properties created in the constructor and is the field named by the
    /// Disposable attribute.
    /// </summary>
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    private readonly SimpleSynthesizer _simpleSynthesizer;
    private readonly IOptionsMonitor<VoiceOption> _setting;

    public VoiceTestPlay(SimpleSynthesizer simpleSynthesizer, IOptionsMonitor<VoiceOption> setting)
    {
        _simpleSynthesizer = simpleSynthesizer;
        _setting = setting;
        BusyNotifier = new BusyNotifier();
        // Starts with a null value, so CanCancel is false until the first run.
        CancellationTokenSource = new ReactivePropertySlim<CancellationTokenSource?>().AddTo(_d);

        // Test play is enabled while nothing is playing; cancel only during a run that has
        // created a token source.
        CanTestPlay = BusyNotifier.Select(x => !x).ToReadOnlyReactivePropertySlim(true).AddTo(_d);
        CanCancel = Observables.AllTrue(BusyNotifier, CancellationTokenSource.Select(x => x != null))
            .ToReadOnlyReactivePropertySlim().AddTo(_d);
    }

    private BusyNotifier BusyNotifier { get; }

    private ReactivePropertySlim<CancellationTokenSource?> CancellationTokenSource { get; }

    public IReadOnlyReactiveProperty<bool> CanTestPlay { get; }

    public IReadOnlyReactiveProperty<bool> CanCancel { get; }

    /// <summary>
    /// 設定のテスト読み上げテキストを、設定のテスト読み上げ言語で再生する
    /// </summary>
    public void TestPlay()
    {
        // CurrentValue is read on every call, so a changed setting applies to the next test play
        // without rebuilding this object.
        var setting = _setting.CurrentValue;
        TestPlay(setting.TestPlayText, new SimpleSynthesizerOption(setting.TestPlayLanguageTag));
    }

    public void TestPlay(string text, SimpleSynthesizerOption option)
    {
        // Returns before playback has finished, or even started.
        TestPlayAsync(text, option).FireAndForget();
    }

    public void Cancel()
    {
        // Comparing with false skips both a missing source and one that is already cancelled.
        if ((CancellationTokenSource.Value?.IsCancellationRequested) == false)
        {
            CancellationTokenSource.Value?.Cancel();
        }
    }

    private async Task TestPlayAsync(string text, SimpleSynthesizerOption option)
    {
        // Checked again because TestPlay can be called while the command is disabled.
        if (!CanTestPlay.Value) return;

        try
        {
            CancellationTokenSource.Value = new CancellationTokenSource();
            using var processScope = BusyNotifier.ProcessStart();
            await _simpleSynthesizer.PlayAsync(text, option, CancellationTokenSource.Value.Token);
        }
        finally
        {
            // The using scope has already ended here, so busy turns false before the source is
            // cleared, whether playback finished, threw or was cancelled.
            CancellationTokenSource.Value = null;
        }
    }
}
