/*
 * Plays the cells of a grid of reading units one step at a time, using a ReadingUnitPlayer for the
 * audio. InternalPosition is the state that moves, and Current, ReadingPosition and CurrentText
 * follow it. Each step of Start plays the cell at that position, then picks the next position from
 * the message the transport methods posted. The transport methods only post, pause, resume or
 * seek, and the loop acts on them after Play returns. A stop, a chapter or document move, or
 * running off the table ends Start with the message kind, the caller's next step and the last
 * valid cell.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using CommunityToolkit.HighPerformance;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Audio.Player;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Table;

/// <summary>
/// 表章のセルを設定された方向の順に再生します。読まないセルと空のセルは飛ばします。
/// 表から出る移動と停止は<see cref="TablePlayResult"/>で呼び出し元に返します。
/// </summary>
[Disposable("_d")]
public sealed partial class TablePlay : IPlay, IDisposable
{
    private readonly IPlayDisplayService _displayService;
    private readonly IPositionMover _positionMover;
    private readonly PlayParameter _parameter;
    private readonly ReadingUnitPlayer _player;

    public TablePlay(ReadOnlyMemory2D<IReadingUnit> units,
        IPlayerFactory playerFactory,
        IWavePlayerInitializer initializer,
        IPlayDisplayService displayService,
        IPositionMover positionMover,
        PlayParameter parameter)
    {
        Memory2D = units;
        _displayService = displayService;
        _positionMover = positionMover;
        _parameter = parameter;
        // The player is owned by _d and is disposed with this object.
        _player = new ReadingUnitPlayer(playerFactory, initializer).AddTo(_d);

        InternalPosition = new ReactivePropertySlim<Position2D>().AddTo(_d);
        Current = InternalPosition
            .Select(x => Memory2D.SafeGetValue(x))
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);
        // The count covers every cell, empty or not, and is fixed here; for example, a 3 × 4 table
        // gives 12.
        ReadingCount = new ReactivePropertySlim<int>((int)Memory2D.Length).AddTo(_d);
        // The linear index in reading order; this projection reads the orientation settings on
        // every position change.
        ReadingPosition = InternalPosition
            .Select(x => Memory2D.Index(x, _parameter.TableOrientationPriority, _parameter.TableHorizontalOrientation, _parameter.TableVerticalOrientation))
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);
        CurrentText = InternalPosition
            .Select(x => x.ToDisplayString())
            .ToReadOnlyReactivePropertySlim("")
            .AddTo(_d);
        // Nothing in this class sets TotalText, so it stays empty.
        TotalText = new ReactivePropertySlim<string>("").AddTo(_d);
    }

    /// <summary>
    /// 再生する表のセル。行 × 列の並びです。
    /// </summary>
    public ReadOnlyMemory2D<IReadingUnit> Memory2D { get; }

    /// <summary>
    /// 再生中のセルの位置。開始前に設定すると、そのセルから再生します。
    /// </summary>
    public ReactivePropertySlim<Position2D> InternalPosition { get; }

    public IReadOnlyReactiveProperty<IReadingUnit> Current { get; }
    public IReadOnlyReactiveProperty<int> ReadingCount { get; }
    public IReadOnlyReactiveProperty<int> ReadingPosition { get; }
    public IReadOnlyReactiveProperty<long> AudioLength => _player.AudioLength;
    public IReadOnlyReactiveProperty<long> AudioPosition => _player.AudioPosition;
    public IReadOnlyReactiveProperty<string> CurrentText { get; }
    public IReadOnlyReactiveProperty<string> TotalText { get; }

    public bool CanGoTo => true;

    /// <summary>
    /// 最後のセルまで、または表から出る移動か停止まで再生します。
    /// </summary>
    public async Task<TablePlayResult> Start(CancellationToken token)
    {
        // Start reads these settings once per run, so changes made during a run apply only from
        // the next Start.
        var priority = _parameter.TableOrientationPriority;
        var horizontal = _parameter.TableHorizontalOrientation;
        var vertical = _parameter.TableVerticalOrientation;
        var strategy = _parameter.TableFreeMoveMode;

        try
        {
            while (true)
            {
                token.ThrowIfCancellationRequested();

                var position = InternalPosition.Value;
                // Taking the message before playing means a message posted between runs is acted
                // on first, and the cell is not played.
                var message = _player.TakeMessage();
                // An invalid starting position ends the run at once with Next and no last cell.
                if (!position.IsValid(Memory2D.Span))
                {
                    return Result(message, NextPlayback.Next);
                }

                var unit = Memory2D.GetValue(position);
                // A cell plays only when no message is pending. An empty cell is passed over, and
                // the default branch moves to the next cell.
                if (message.Kind == PlaybackMessageKind.None && !unit.IsEmpty())
                {
                    _displayService.SetHighlight(unit);
                    _positionMover.TryMoveTo(unit);
                    await _player.Play(unit, token);
                    // Play's bool is not used; the message alone says whether the cell ended by
                    // itself (None) or by a command, because cancellation throws instead.
                    message = _player.TakeMessage();
                }

                // 表の外へ出る指示は、ここで結果にして返す。
                if (ReadingUnitPlayer.Leaving(message.Kind) is { } leaving)
                {
                    return Result(message, leaving);
                }

                // None, Next and any unlisted kind follow the reading order. Left, Right, Up and
                // Down use the free-move strategy instead. Goto uses the target unit first, then
                // the reading-order index, and with neither it stays on the current cell.
                var newPosition = message.Kind switch
                {
                    PlaybackMessageKind.Previous => Memory2D.MovePrevious(position, priority, horizontal, vertical),
                    PlaybackMessageKind.Left => Memory2D.MoveLeft(position, strategy, horizontal, vertical),
                    PlaybackMessageKind.Right => Memory2D.MoveRight(position, strategy, horizontal, vertical),
                    PlaybackMessageKind.Up => Memory2D.MoveUp(position, strategy, horizontal, vertical),
                    PlaybackMessageKind.Down => Memory2D.MoveDown(position, strategy, horizontal, vertical),
                    PlaybackMessageKind.Goto when message.Payload is { } payload => Memory2D.Goto(payload),
                    PlaybackMessageKind.Goto when message.Index is { } i => Memory2D.Goto(i, priority, horizontal, vertical),
                    PlaybackMessageKind.Goto => position,
                    _ => Memory2D.MoveNext(position, priority, horizontal, vertical),
                };

                var valid = newPosition.IsValid(Memory2D.Span);
                // 見つからない移動先へは移らず、今のセルをもう一度読む。
                if (!valid && message.Kind == PlaybackMessageKind.Goto)
                {
                    (newPosition, valid) = (position, true);
                }

                // Previous, Left and Up count as backward moves. They decide the wrap direction
                // and the result when the move leaves the table.
                var backward = message.Kind is PlaybackMessageKind.Previous or PlaybackMessageKind.Left or PlaybackMessageKind.Up;
                // 読むセルがひとつもない表では折り返さない。
                if (!valid && _parameter.LoopInReadings && HasReadableCell())
                {
                    // For example, with looping on, Up from the first row wraps to MoveToLast and
                    // Down from the last row wraps to MoveToFirst. If that cell is empty, the next
                    // step passes over it.
                    newPosition = backward
                        ? Memory2D.MoveToLast(horizontal, vertical)
                        : Memory2D.MoveToFirst(horizontal, vertical);
                    valid = newPosition.IsValid(Memory2D.Span);
                }

                if (!valid)
                {
                    // Without a wrap, leaving an edge ends the run: backward moves give Previous
                    // and the others give Next.
                    return Result(message, backward ? NextPlayback.Previous : NextPlayback.Next);
                }

                // Setting the position updates the derived properties; the next step plays that
                // cell.
                InternalPosition.Value = newPosition;
            }
        }
        finally
        {
            // The highlight is reset on every exit, including cancellation and exceptions.
            _displayService.ResetHighlight();
        }
    }

    /// <summary>
    /// Scans row by row and stops at the first non-empty cell; it runs only when a move fell off
    /// the table with looping on.
    /// </summary>
    private bool HasReadableCell()
    {
        var span = Memory2D.Span;
        for (var row = 0; row < span.Height; row++)
        {
            for (var column = 0; column < span.Width; column++)
            {
                if (!span[row, column].IsEmpty())
                {
                    return true;
                }
            }
        }

        return false;
    }

    private TablePlayResult Result(PlaybackMessage message, NextPlayback nextPlayback)
    {
        var position = InternalPosition.Value;
        // The last cell is null only when the position lies outside the table, as in the
        // invalid-start case.
        Position2D? lastPlayCell = position.IsValid(Memory2D.Span) ? position : null;
        return new TablePlayResult(message.Kind, nextPlayback, PlaybackResultErrorCode.NoError, lastPlayCell);
    }

    /// <summary>
    /// Play only lifts a pause; a run begins through Start.
    /// </summary>
    public void Play() => _player.Resume();
    public void Pause() => _player.Pause();
    /// <summary>
    /// Each command posts a message that interrupts the current cell. If several are posted before
    /// the loop takes one, only the last counts.
    /// </summary>
    public void Stop() => _player.Post(PlaybackMessage.Stop);
    public void Next() => _player.Post(PlaybackMessage.Next);
    public void Previous() => _player.Post(PlaybackMessage.Previous);
    public void GoTo(IReadingUnit target) => _player.Post(PlaybackMessage.GoTo(target));
    public void GoTo(int index) => _player.Post(PlaybackMessage.GoTo(index));
    public void Left() => _player.Post(PlaybackMessage.Left);
    public void Down() => _player.Post(PlaybackMessage.Down);
    public void Up() => _player.Post(PlaybackMessage.Up);
    public void Right() => _player.Post(PlaybackMessage.Right);
    public void NextChapter() => _player.Post(PlaybackMessage.NextChapter);
    public void PreviousChapter() => _player.Post(PlaybackMessage.PreviousChapter);
    public void NextDocument() => _player.Post(PlaybackMessage.NextDocument);
    public void PreviousDocument() => _player.Post(PlaybackMessage.PreviousDocument);
    public void SeekAudio(long position) => _player.Seek(position);
}
