/*
 * Runs a test playback of synthesized speech and exposes reactive flags that say when playing or
 * cancelling is allowed. The constructor combines the mode's availability, the busy state and the
 * sample text into CanTestPlay, CanTestPlayReading and CanCancel. Each play command checks its
 * flag, stores a fresh CancellationTokenSource, marks itself busy while awaiting the synthesizer,
 * then clears the source in finally. Cancel signals whichever source is stored at that moment.
 * Reactive objects are collected in _d and released on Dispose.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Reactive;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.FS.Auth;
using Cydevex.Voices.Synthesize;
using ZLogger;

namespace Cydevex.Voices.FS;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed class FsVoiceTestPlay:IDisposable
{
   public FsVoiceTestPlay(IFsVoiceUseMode mode, SimpleSynthesizer simpleSynthesizer)
   {
      _simpleSynthesizer = simpleSynthesizer;
      // RaiseLatestValueOnSubscribe makes new subscribers, such as the CanCancel combination,
      // receive the current value at once, so combined flags start with a value instead of waiting
      // for a change.
      CancellationTokenSource = new ReactivePropertySlim<CancellationTokenSource?>(mode:
         ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_d);
      // The default sample text is non-empty, so the text-length condition in CanTestPlay starts
      // true.
      SampleText = new ReactivePropertySlim<string>("テスト音声です。", mode: 
         ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_d);
      BusyNotifier = new();
      var 再生可否1=mode.Available;
      // BusyNotifier yields true while a ProcessStart scope is open, so this stream means "not
      // busy".
      var 再生可否2=BusyNotifier.Select(x => !x);
      var 再生可否3=SampleText.Select(x => x.Length > 0);
      var キャンセル可否=CancellationTokenSource.Select(x => x is not null);
      // CombineLatestValuesAreAllTrue yields true only when the latest value of every source is
      // true; for example, available mode and idle state with empty text gives false.
      CanTestPlay=new []{
            再生可否1,//利用モード
            再生可否2,//処理停止中
            再生可否3,//テキスト入力有り
         }.CombineLatestValuesAreAllTrue()
         .ToReadOnlyReactivePropertySlim()
         .AddTo(_d);
      // The text condition is omitted because this play speaks the given reading, not SampleText.
      CanTestPlayReading=new []{
            再生可否1,//利用モード
            再生可否2//処理停止中
         }.CombineLatestValuesAreAllTrue()
         .ToReadOnlyReactivePropertySlim()
         .AddTo(_d);
      // Cancel is offered only while busy and a source is stored.
      CanCancel=new []{BusyNotifier,キャンセル可否}
         .CombineLatestValuesAreAllTrue()
         .ToReadOnlyReactivePropertySlim()
         .AddTo(_d);
   }
#region IDisposable プロパティ
   public IReadOnlyReactiveProperty<bool> CanTestPlay { get; }
   public IReadOnlyReactiveProperty<bool> CanTestPlayReading { get; }
   public IReadOnlyReactiveProperty<bool> CanCancel { get; }
   private BusyNotifier BusyNotifier { get; }
   public ReactivePropertySlim<string> SampleText { get; }
   private ReactivePropertySlim<CancellationTokenSource?> CancellationTokenSource { get; }
#endregion IDisposable プロパティ
#region IDisposable コマンド
   public void TestPlay() => DoTestPlayAsync().FireAndForget();
   public void TestPlayReading(string reading) => DoTestPlayReadingAsync(reading).FireAndForget();
   public void Cancel()
   {
      // The `is false` pattern skips both a null source and one already cancelled, so Cancel does
      // nothing when no play is running.
      if (CancellationTokenSource.Value?.IsCancellationRequested is false)
      {
         CancellationTokenSource.Value?.Cancel();
      }
   }
   #region IDisposableコマンド非公開メソッド
   [IgnoreDataMember]
   private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(FsVoiceTestPlay));
   private async Task DoTestPlayAsync()
   {
      // A second TestPlay during a play returns here, because the busy state has turned the flag
      // false.
      if (CanTestPlay.Value is false)
      {
         _logger.OnDebug()?.ZLogDebugWithPayload(CallerInfo.Here(), "テスト再生不可");
         return;
      }
      try
      {
         _logger.OnDebug()?.ZLogDebugWithPayload(new
         {
            text=SampleText.Value,
            caller=CallerInfo.Here()
         }, "テスト再生");
         // The source is stored before ProcessStart, so when busy turns true CanCancel already
         // sees a non-null source.
         CancellationTokenSource.Value = new CancellationTokenSource();
         using (BusyNotifier.ProcessStart())
         {
            await _simpleSynthesizer.PlayAsync(
               SampleText.Value,
               new SimpleSynthesizerOption(null, "個人向け高品質日本語音声"),
               CancellationTokenSource.Value.Token);
         }
      }
      finally
      {
         // Clearing in finally, whether the play completes, is cancelled or throws, turns
         // CanCancel false again.
         CancellationTokenSource.Value = null;
      }
   }
   private async Task DoTestPlayReadingAsync(string reading)
   {
      if (CanTestPlayReading.Value is false)
      {
         _logger.OnDebug()?.ZLogDebugWithPayload(CallerInfo.Here(), "テスト再生不可");
         return;
      }
      try
      {
         _logger.OnDebug()?.ZLogDebugWithPayload(new
         {
            text=SampleText.Value,
            caller=CallerInfo.Here()
         }, "テスト再生");
         CancellationTokenSource.Value = new CancellationTokenSource();
         using (BusyNotifier.ProcessStart())
         {
            // The reading is wrapped in a fixed bracketed form before it is passed as the text to
            // speak.
            var safeText = $"＜発音：：{reading}＞";
            await _simpleSynthesizer.PlayAsync(
               safeText,
               new SimpleSynthesizerOption(null, "個人向け高品質日本語音声"),
               CancellationTokenSource.Value.Token);
         }
      }
      finally
      {
         CancellationTokenSource.Value = null;
      }
   }
   #endregion IDisposableコマンド非公開メソッド
#endregion IDisposable コマンド
#region IDisposable インスタンスメソッド
   public void Dispose()
   {
      // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
      Dispose(true);
      GC.SuppressFinalize(this);
   }
   private void Dispose(bool disposing)
   {
      // Repeated Dispose calls return here, and the finalizer path skips _d because it passes
      // false.
      if (disposedValue) return;
      if (disposing)
      {
         _d.Dispose();
      }
      disposedValue = true;
   }
   ~FsVoiceTestPlay()
   {
      Dispose(false);
   }
#endregion IDisposable インスタンスメソッド
#region IDisposable インスタンスフィールド
   private readonly SimpleSynthesizer _simpleSynthesizer;
   [IgnoreDataMember]
   private readonly ILogger<FsVoiceTestPlay> _logger = LogManager.CreateLogger<FsVoiceTestPlay>();
   [IgnoreDataMember]
   private readonly CompositeDisposable _d = new CompositeDisposable();
   [IgnoreDataMember]
   private bool disposedValue;
#endregion IDisposable インスタンスフィールド
}
