/*
 * Plays the audio pieces of one reading unit in order, creating a fresh player for each piece.
 * While Play runs, Pause, Resume, Interrupt, Post and Seek reach it through the fields guarded by
 * _sync. The player, stream and stop signal are published only while a piece is playing. Post
 * stores a message for the caller's loop and interrupts the current piece. The caller then takes
 * the message with TakeMessage and uses Leaving to decide whether that message ends its range.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using NAudio.Wave;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Audio.Player;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel;

/// <summary>
/// 読み上げ単位ひとつの音声を再生します。<see cref="Text.SequentialPlay"/>と<see cref="Table.TablePlay"/>が使います。
/// 一時停止は次の単位まで持ち越され、中断すると現在の音声を止めて<see cref="Play"/>から戻ります。
/// </summary>
[Disposable("_d")]
internal sealed partial class ReadingUnitPlayer : IDisposable
{
    private readonly IPlayerFactory _playerFactory;
    private readonly IWavePlayerInitializer _initializer;
    private readonly object _sync = new();
    /// <summary>
    /// _player, _waveStream and _stopped are non-null only between a piece's start and its stop, so
    /// Pause, Interrupt and Seek do nothing between pieces.
    /// </summary>
    private IWavePlayer? _player;
    private WaveStream? _waveStream;
    private TaskCompletionSource? _stopped;
    /// <summary>
    /// It starts completed so the first piece plays at once. Pause swaps in a pending source, and
    /// Resume or Interrupt completes it.
    /// </summary>
    private TaskCompletionSource _resumed = CreateCompleted();
    /// <summary>
    /// Only Resume clears this flag, so a pause carries over into later pieces and later Play
    /// calls.
    /// </summary>
    private bool _paused;
    private bool _interrupted;
    private PlaybackMessage _message = PlaybackMessage.None;

    public ReadingUnitPlayer(IPlayerFactory playerFactory, IWavePlayerInitializer initializer)
    {
        _playerFactory = playerFactory;
        _initializer = initializer;
        AudioLength = new ReactivePropertySlim<long>().AddTo(_d);
        AudioPosition = new ReactivePropertySlim<long>().AddTo(_d);
    }

    public ReactivePropertySlim<long> AudioLength { get; }

    public ReactivePropertySlim<long> AudioPosition { get; }

    /// <summary>
    /// 単位の音声を順に再生します。最後まで再生したときは true、中断されたときは false を返します。
    /// </summary>
    public async Task<bool> Play(IReadingUnit unit, CancellationToken token)
    {
        // An interrupt left over from the previous unit must not end this one.
        lock (_sync)
        {
            _interrupted = false;
        }

        await foreach (var audioData in unit.GetAudioData(token))
        {
            // 一時停止中は再開か中断まで次の音声を始めない。
            await _resumed.Task.WaitAsync(token);
            // The wait also ends on a plain Resume, so the flag tells whether Interrupt released
            // it instead.
            if (_interrupted)
            {
                return false;
            }

            using var waveStream = await audioData.GetWaveStream(token);
            using var player = _playerFactory.Create();
            // Asynchronous continuations keep TrySetResult, called from the stop event or from
            // inside Interrupt's lock, from running the rest of Play inline on that thread.
            var stopped = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            player.PlaybackStopped += (_, _) => stopped.TrySetResult();

            using (_initializer.Initialize(player, waveStream, token))
            {
                lock (_sync)
                {
                    // Checking again under the lock covers an Interrupt that came after the first
                    // check but before _player was set; it had no player to stop, so starting now
                    // would ignore it.
                    if (_interrupted)
                    {
                        return false;
                    }

                    _player = player;
                    _waveStream = waveStream;
                    _stopped = stopped;
                    AudioLength.Value = waveStream.Length;
                    AudioPosition.Value = 0;
                    // A paused player is published but not started; Resume starts it later.
                    if (!_paused)
                    {
                        player.Play();
                    }
                }

                // Cancellation goes through Interrupt so the wait ends even for an unstarted
                // player. The position is polled every 100 ms until then.
                using (token.Register(Interrupt))
                using (Observable.Interval(TimeSpan.FromMilliseconds(100)).Subscribe(_ => AudioPosition.Value = waveStream.Position))
                {
                    await stopped.Task;
                }

                // The fields are cleared before the usings dispose the player and stream, so later
                // calls find null.
                lock (_sync)
                {
                    _player = null;
                    _waveStream = null;
                    _stopped = null;
                }
            }

            // Cancellation surfaces as an exception rather than false; token cancellation also
            // sets _interrupted through Interrupt.
            token.ThrowIfCancellationRequested();
            if (_interrupted)
            {
                return false;
            }
        }

        return true;
    }

    public void Pause()
    {
        lock (_sync)
        {
            // A second Pause keeps the same pending source, so a waiting Play is not stranded on a
            // replaced task.
            if (_paused)
            {
                return;
            }

            _paused = true;
            _resumed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            _player?.Pause();
        }
    }

    public void Resume()
    {
        lock (_sync)
        {
            _paused = false;
            _player?.Play();
            _resumed.TrySetResult();
        }
    }

    /// <summary>
    /// 現在の音声を止めます。一時停止の状態は変えません。
    /// </summary>
    public void Interrupt()
    {
        lock (_sync)
        {
            _interrupted = true;
            _player?.Stop();
            // 再生を始めていないプレーヤーは停止イベントを出さないので、ここで待機を終わらせる。
            _stopped?.TrySetResult();
            // This releases a Play waiting between pieces. If paused, a new pending source goes
            // back in, so the pause still holds for the next unit.
            _resumed.TrySetResult();
            if (_paused)
            {
                _resumed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            }
        }
    }

    /// <summary>
    /// 再生ループへの指示を預けて、現在の音声を止めます。
    /// </summary>
    public void Post(PlaybackMessage message)
    {
        lock (_sync)
        {
            // A later Post overwrites a message that has not been taken yet.
            _message = message;
        }

        Interrupt();
    }

    /// <summary>
    /// 預けられた指示を受け取ります。指示がなければ<see cref="PlaybackMessage.None"/>です。
    /// </summary>
    public PlaybackMessage TakeMessage()
    {
        lock (_sync)
        {
            // Reading and clearing in one lock hands each message out only once.
            var message = _message;
            _message = PlaybackMessage.None;
            return message;
        }
    }

    /// <summary>
    /// 再生の範囲から出る指示なら、呼び出し元が次にすることを返します。
    /// </summary>
    public static NextPlayback? Leaving(PlaybackMessageKind kind) => kind switch
    {
        PlaybackMessageKind.Stop => NextPlayback.Finish,
        PlaybackMessageKind.NextChapter => NextPlayback.NextChapter,
        PlaybackMessageKind.PreviousChapter => NextPlayback.PreviousChapter,
        PlaybackMessageKind.NextDocument => NextPlayback.NextDocument,
        PlaybackMessageKind.PreviousDocument => NextPlayback.PreviousDocument,
        _ => null,
    };

    public void Seek(long position)
    {
        lock (_sync)
        {
            if (_waveStream is { } waveStream)
            {
                // For example, on a stream of length 4000, seeking to 5000 gives 4000 and seeking
                // to -1 gives 0.
                waveStream.Position = Math.Clamp(position, 0, waveStream.Length);
            }
        }
    }

    private static TaskCompletionSource CreateCompleted()
    {
        var source = new TaskCompletionSource();
        source.SetResult();
        return source;
    }
}
