/*
 * Plays a flat list of text reading units in order, using a ReadingUnitPlayer for the audio.
 * SequenceIndex is the state that moves, and Current and CurrentText follow it. Each step of Start
 * plays the unit at that index and takes the message posted during playback. It then either
 * returns a result for a leaving message or moves the index with list helpers that return a moved
 * flag and the new index. Left, Right, Up and Down post nothing, so the loop only ever sees stop,
 * step, go-to, chapter and document messages.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Audio.Player;
using Cydevex.Extensions.Linq;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Text;

/// <summary>
/// テキスト章の読み上げ単位を先頭から順に再生します。
/// 単位の範囲から出る移動と停止は<see cref="SequentialPlayResult"/>で呼び出し元に返します。
/// </summary>
[Disposable("_d")]
public sealed partial class SequentialPlay : IPlay, IDisposable
{
    private readonly IReadOnlyList<TextReadingUnit> _units;
    private readonly IPlayDisplayService _displayService;
    private readonly IPositionMover _positionMover;
    private readonly PlayParameter _parameter;
    private readonly ReadingUnitPlayer _player;

    public SequentialPlay(IReadOnlyList<TextReadingUnit> units,
        IPlayerFactory playerFactory,
        IWavePlayerInitializer initializer,
        IPlayDisplayService displayService,
        IPositionMover positionMover,
        PlayParameter parameter)
    {
        _units = units;
        _displayService = displayService;
        _positionMover = positionMover;
        _parameter = parameter;
        // The player is owned by _d and is disposed with this object.
        _player = new ReadingUnitPlayer(playerFactory, initializer).AddTo(_d);

        SequenceIndex = new ReactivePropertySlim<int>().AddTo(_d);
        // ElementAtOrDefault yields null for an index outside the list, so CurrentText falls back
        // to "".
        Current = SequenceIndex
            .Select(x => (IReadingUnit)_units.ElementAtOrDefault(x))
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);
        // The count includes empty units.
        ReadingCount = new ReactivePropertySlim<int>(_units.Count).AddTo(_d);
        CurrentText = Current
            .Select(x => x?.ToString() ?? "")
            .ToReadOnlyReactivePropertySlim("")
            .AddTo(_d);
        // The joined text of every unit is built once here and does not change afterwards.
        TotalText = new ReactivePropertySlim<string>(_units.Select(x => x.ToString()).JoinString()).AddTo(_d);
    }

    /// <summary>
    /// 再生中の読み上げ単位の番号。開始前に設定すると、その単位から再生します。
    /// </summary>
    public ReactivePropertySlim<int> SequenceIndex { get; }

    public IReadOnlyReactiveProperty<IReadingUnit> Current { get; }
    public IReadOnlyReactiveProperty<int> ReadingCount { get; }
    public IReadOnlyReactiveProperty<int> ReadingPosition => SequenceIndex;
    public IReadOnlyReactiveProperty<long> AudioLength => _player.AudioLength;
    public IReadOnlyReactiveProperty<long> AudioPosition => _player.AudioPosition;
    public IReadOnlyReactiveProperty<string> CurrentText { get; }
    public IReadOnlyReactiveProperty<string> TotalText { get; }

    public bool CanGoTo => true;

    /// <summary>
    /// 最後の単位まで、または範囲から出る移動か停止まで再生します。
    /// </summary>
    public async Task<SequentialPlayResult> Start(CancellationToken token)
    {
        try
        {
            while (true)
            {
                token.ThrowIfCancellationRequested();

                var index = SequenceIndex.Value;
                // The index is used without a range check, so Start expects SequenceIndex to point
                // into the list; an empty list has no valid index.
                var unit = _units[index];
                // A message taken before playing is acted on first, and this unit is not played.
                var message = _player.TakeMessage();

                // Empty units are passed over without playing, and the default branch moves to the
                // next unit.
                if (message.Kind == PlaybackMessageKind.None && !unit.IsEmpty())
                {
                    _displayService.SetHighlight(unit);
                    _positionMover.TryMoveTo(unit);
                    await _player.Play(unit, token);
                    // Play's bool is not used; the message alone says whether the unit ended by
                    // itself or by a command, because cancellation throws instead.
                    message = _player.TakeMessage();
                }

                // 範囲の外へ出る指示は、ここで結果にして返す。
                if (ReadingUnitPlayer.Leaving(message.Kind) is { } leaving)
                {
                    return Result(message, leaving);
                }

                // Next, None and any other kind step forward. Goto tries the target unit, then the
                // index, and with neither it stays on the current unit.
                var (moved, newIndex) = message.Kind switch
                {
                    PlaybackMessageKind.Previous => _units.MovePrevious(index),
                    PlaybackMessageKind.Goto when message.Payload is { } payload => _units.GoTo(payload),
                    PlaybackMessageKind.Goto when message.Index is { } i => _units.GoTo(i),
                    PlaybackMessageKind.Goto => (true, index),
                    _ => _units.MoveNext(index),
                };

                // A Goto whose target was not found replays the current unit instead of ending the
                // run.
                if (!moved && message.Kind == PlaybackMessageKind.Goto)
                {
                    (moved, newIndex) = (true, index);
                }

                // 読む単位がひとつもないときは折り返さない。
                if (!moved && _parameter.LoopInReadings && _units.Any(x => !x.IsEmpty()))
                {
                    (moved, newIndex) = message.Kind == PlaybackMessageKind.Previous
                        ? _units.MoveToLast(index)
                        : _units.MoveToFirst(index);
                }

                // For example, with looping off, Next on the last unit returns Next and Previous
                // on the first unit returns Previous.
                if (!moved)
                {
                    return Result(message, message.Kind == PlaybackMessageKind.Previous ? NextPlayback.Previous : NextPlayback.Next);
                }

                // Setting the index updates Current and CurrentText; the next step plays that
                // unit.
                SequenceIndex.Value = newIndex;
            }
        }
        finally
        {
            // The highlight is reset on every exit, including cancellation and exceptions.
            _displayService.ResetHighlight();
        }
    }

    private SequentialPlayResult Result(PlaybackMessage message, NextPlayback nextPlayback)
    {
        var unit = _units.ElementAtOrDefault(SequenceIndex.Value);
        // The offset is reported only for a unit inside the list that has highlight tokens;
        // otherwise it is null.
        int? offset = unit is not null && unit.HighlightTokens.Any() ? unit.OffsetOfOriginal : null;
        return new SequentialPlayResult(message.Kind, nextPlayback, PlaybackResultErrorCode.NoError, offset);
    }

    /// <summary>
    /// Play only lifts a pause; a run begins through Start.
    /// </summary>
    public void Play() => _player.Resume();
    public void Pause() => _player.Pause();
    /// <summary>
    /// Each command posts a message that interrupts the current unit; if several are posted before
    /// the loop takes one, only the last counts.
    /// </summary>
    public void Stop() => _player.Post(PlaybackMessage.Stop);
    public void Next() => _player.Post(PlaybackMessage.Next);
    public void Previous() => _player.Post(PlaybackMessage.Previous);
    public void GoTo(IReadingUnit target) => _player.Post(PlaybackMessage.GoTo(target));
    public void GoTo(int index) => _player.Post(PlaybackMessage.GoTo(index));
    /// <summary>
    /// 表の中の移動です。テキストには行と列がないので何もしません。
    /// </summary>
    public void Left() { }
    public void Down() { }
    public void Up() { }
    public void Right() { }
    public void NextChapter() => _player.Post(PlaybackMessage.NextChapter);
    public void PreviousChapter() => _player.Post(PlaybackMessage.PreviousChapter);
    public void NextDocument() => _player.Post(PlaybackMessage.NextDocument);
    public void PreviousDocument() => _player.Post(PlaybackMessage.PreviousDocument);
    public void SeekAudio(long position) => _player.Seek(position);
}
