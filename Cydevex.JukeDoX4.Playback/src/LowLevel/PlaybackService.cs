/*
 * Manages one playback session and the playlist loaded into it. Start takes a lock process from
 * the lock service, and RegisterPlayback then installs an IPlay. Each call returns a disposable
 * that undoes it: ending the session also unregisters the playlist. The public reactive properties
 * are derived from the held lock and the current IPlay. Every transport and navigation command
 * goes to whichever IPlay is current, and that is the EmptyPlay placeholder when nothing is
 * registered. Every object the service creates is added to _d.
 */
#region

using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions;
using Cydevex.Extensions.Processing;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Playback;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading;

#endregion

namespace Cydevex.JukeDoX4.Playback.LowLevel;

[Disposable("_d")]
public sealed partial class PlaybackService : IDisposable
{
  private readonly ILockProcessService _lockProcessService;
  [IgnoreDataMember] private readonly CompositeDisposable _d = new();
  private readonly ReactivePropertySlim<ILockProcess?> _lock;
  private readonly ReactivePropertySlim<IPlay> _playBack;
  private readonly ReactivePropertySlim<bool> _canGoTo;
  private readonly ReactivePropertySlim<bool> _canDocumentMove;
  private readonly ReactivePropertySlim<bool> _canChapterMove;
  private readonly ReactivePropertySlim<bool> _canTableMove;

  public PlaybackService(ILockProcessService lockProcessService)
  {
    // EmptyPlay must exist before _playBack, because it is the initial value and the "nothing
    // loaded" marker that later checks test against.
    EmptyPlay = new EmptyPlay().AddTo(_d);
    _lockProcessService = lockProcessService;
    _lock = new ReactivePropertySlim<ILockProcess?>().AddTo(_d);
    _playBack = new ReactivePropertySlim<IPlay>(EmptyPlay).AddTo(_d);
    // True exactly while Start has stored a lock and End has not yet cleared it.
    IsPlaying = _lock
      .Select(x => x is not null)
      .ToReadOnlyReactivePropertySlim()
      .AddTo(_d);
    // The test is by type, so any IPlay that is not EmptyPlay counts as loaded.
    IsPlaybackLoaded = _playBack
      .Select(x => x is not LowLevel.EmptyPlay)
      .ToReadOnlyReactivePropertySlim()
      .AddTo(_d);
    // CanGoTo is read once each time the IPlay is swapped, so a later change inside the same IPlay
    // is not reflected here.
    CanSeek = _playBack
      .Select(x => x.CanGoTo)
      .ToReadOnlyReactivePropertySlim()
      .AddTo(_d);
    // Switch drops the previous IPlay's stream whenever a new one is installed, so values from an
    // unregistered playlist stop arriving and the placeholder's stream takes over.
    ReadingCount = _playBack
      .Select(x => x.ReadingCount)
      .Switch()
      .ToReadOnlyReactivePropertySlim()
      .AddTo(_d);
    ReadingIndex = _playBack
      .Select(x => x.ReadingPosition)
      .Switch()
      .ToReadOnlyReactivePropertySlim()
      .AddTo(_d);
    AudioLength = _playBack
      .Select(x => x.AudioLength)
      .Switch()
      .ToReadOnlyReactivePropertySlim()
      .AddTo(_d);
    AudioPosition = _playBack
      .Select(x => x.AudioPosition)
      .Switch()
      .ToReadOnlyReactivePropertySlim()
      .AddTo(_d);
    // Starts as "" so subscribers see an empty string rather than null before the first text
    // arrives.
    CurrentText = _playBack
      .Select(x => x.CurrentText)
      .Switch()
      .ToReadOnlyReactivePropertySlim("")
      .AddTo(_d);
    TotalText = _playBack
      .Select(x => x.TotalText)
      .Switch()
      .ToReadOnlyReactivePropertySlim("")
      .AddTo(_d);
    // These flags start false and change only through the Enable methods, independently of which
    // IPlay is loaded.
    _canGoTo = new ReactivePropertySlim<bool>().AddTo(_d);
    _canDocumentMove = new ReactivePropertySlim<bool>().AddTo(_d);
    _canChapterMove = new ReactivePropertySlim<bool>().AddTo(_d);
    _canTableMove = new ReactivePropertySlim<bool>().AddTo(_d);
    // With no lock this yields null, and CancellationToken below then falls back to
    // CancellationToken.None. Once a lock is held, both expose its source and that source's token.
    CancellationTokenSource = _lock
      .Select(x => x?.CancellationTokenSource)
      .ToReadOnlyReactivePropertySlim()
      .AddTo(_d);
    CancellationToken = CancellationTokenSource
      .Select(x => x?.Token ?? System.Threading.CancellationToken.None)
      .ToReadOnlyReactivePropertySlim()
      .AddTo(_d);
  }

  public IReadOnlyReactiveProperty<IPlay> Playback => _playBack;
  public IReadOnlyReactiveProperty<CancellationTokenSource?> CancellationTokenSource { get; }

  public IReadOnlyReactiveProperty<CancellationToken> CancellationToken { get; }

  public IReadOnlyReactiveProperty<bool> IsPlaying { get; }
  public IReadOnlyReactiveProperty<bool> IsPlaybackLoaded { get;  }
  public IReadOnlyReactiveProperty<bool> CanSeek { get;  }
  public ReadOnlyReactivePropertySlim<int> ReadingCount { get; }
  public ReadOnlyReactivePropertySlim<int> ReadingIndex { get;  }
  public ReadOnlyReactivePropertySlim<long> AudioLength { get; }
  public ReadOnlyReactivePropertySlim<long> AudioPosition { get;  }
  public ReadOnlyReactivePropertySlim<string> CurrentText { get;  }
  public ReadOnlyReactivePropertySlim<string> TotalText { get;  }
  /// <summary>
  /// Play, pause, stop, next and previous are all enabled exactly when a playlist is loaded.
  /// </summary>
  public IReadOnlyReactiveProperty<bool> CanPlay => IsPlaybackLoaded;
  public IReadOnlyReactiveProperty<bool> CanPause => IsPlaybackLoaded;
  public IReadOnlyReactiveProperty<bool> CanStop => IsPlaybackLoaded;
  public IReadOnlyReactiveProperty<bool> CanNext => IsPlaybackLoaded;
  public IReadOnlyReactiveProperty<bool> CanPrevious => IsPlaybackLoaded;
  public IReadOnlyReactiveProperty<bool> CanGoTo => _canGoTo;
  /// <summary>
  /// All four directional moves share the single table-move flag.
  /// </summary>
  public IReadOnlyReactiveProperty<bool> CanLeft => _canTableMove;
  public IReadOnlyReactiveProperty<bool> CanDown => _canTableMove;
  public IReadOnlyReactiveProperty<bool> CanUp => _canTableMove;
  public IReadOnlyReactiveProperty<bool> CanRight => _canTableMove;
  public IReadOnlyReactiveProperty<bool> CanNextChapter => _canChapterMove;
  public IReadOnlyReactiveProperty<bool> CanPreviousChapter => _canChapterMove;
  public IReadOnlyReactiveProperty<bool> CanNextDocument => _canDocumentMove;
  public IReadOnlyReactiveProperty<bool> CanPreviousDocument => _canDocumentMove;
  public IReadOnlyReactiveProperty<bool> CanGoto => _canGoTo;
  public IReadOnlyReactiveProperty<bool> CanDocumentMove => _canDocumentMove;
  public IReadOnlyReactiveProperty<bool> CanChapterMove => _canChapterMove;
  public IReadOnlyReactiveProperty<bool> CanTableMove => _canTableMove;
  private EmptyPlay EmptyPlay { get;  }

  public IDisposable Start()
  {
    // Only one session may run at a time, so a second Start before the first is disposed throws.
    if (_lock.Value is not null)
    {
      throw new InvalidOperationException();
    }

    _lock.Value = _lockProcessService.Start();
    // Disposing the returned object calls End, which unregisters any playlist and then releases
    // the lock.
    return new DelegateDisposable(End);
  }

  public IDisposable RegisterPlayback(IPlay play)
  {
    // A playlist can be registered only inside a session, and only one at a time; a new one needs
    // the old one's disposable to be disposed first.
    if (!IsPlaying.Value)
    {
      throw new InvalidOperationException("再生が開始されていません。");
    }

    if (IsPlaybackLoaded.Value)
    {
      throw new InvalidOperationException("すでに再生リストが読み込まれています。");
    }

    _playBack.Value = play;
    return new DelegateDisposable(UnRegisterPlayback);
  }

  public void EnableGoTo(bool flag)
  {
    _canGoTo.Value = flag;
  }

  public void EnableDocumentMove(bool flag)
  {
    _canDocumentMove.Value = flag;
  }

  public void EnableChapterMove(bool flag)
  {
    _canChapterMove.Value = flag;
  }

  public void EnableTableMove(bool flag)
  {
    _canTableMove.Value = flag;
  }

  public void Play()
  {
    // With no playlist registered, this and the commands below go to EmptyPlay instead of failing
    // on a missing instance.
    Playback.Value.Play();
  }

  public void Pause()
  {
    Playback.Value.Pause();
  }

  public void Stop()
  {
    Playback.Value.Stop();
  }

  public void Next()
  {
    Playback.Value.Next();
  }

  public void Previous()
  {
    Playback.Value.Previous();
  }

  public void GoTo(IReadingUnit target)
  {
    Playback.Value.GoTo(target);
  }

  public void GoTo(int index)
  {
    Playback.Value.GoTo(index);
  }

  public void Left()
  {
    Playback.Value.Left();
  }

  public void Down()
  {
    Playback.Value.Down();
  }

  public void Up()
  {
    Playback.Value.Up();
  }

  public void Right()
  {
    Playback.Value.Right();
  }

  public void NextChapter()
  {
    Playback.Value.NextChapter();
  }

  public void PreviousChapter()
  {
    Playback.Value.PreviousChapter();
  }

  public void NextDocument()
  {
    Playback.Value.NextDocument();
  }

  public void PreviousDocument()
  {
    Playback.Value.PreviousDocument();
  }

  private void End()
  {
    // The playlist is stopped and released before the lock, so it never outlives the session that
    // holds it. Calling End again does nothing because both steps check their state first.
    UnRegisterPlayback();
    if (_lock.Value is not null)
    {
      _lock.Value.Dispose();
      _lock.Value = null;
    }
  }

  private void UnRegisterPlayback()
  {
    if (_playBack.Value is not LowLevel.EmptyPlay)
    {
      // Stop is called before Dispose, and disposal happens only if the IPlay implements
      // IDisposable.
      _playBack.Value.Stop();
      if (_playBack.Value is IDisposable dis)
      {
        dis.Dispose();
      }

      // Restoring the placeholder sets IsPlaybackLoaded to false and moves the switched streams
      // onto EmptyPlay's values.
      _playBack.Value = EmptyPlay;
    }
  }
}
