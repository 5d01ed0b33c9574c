/*
 * Plays one chapter of a document by turning it into reading units and running a player over them,
 * with one path for text chapters and one for table chapters. For text, the chapters before this
 * one and the text before the range are dry-run through the reading builder, so the token handler
 * state matches continuous reading. A SequentialPlay then starts at an index taken from the play
 * point or the direction. For tables, one unit per cell is laid out row-major into a 2D grid and
 * played by a TablePlay from a valid stored cell, or from the first or last cell for the
 * configured orientations. In both paths the player is registered with the playback service while
 * it runs, and the position mover is moved before Start is awaited.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.HighPerformance;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Audio.Player;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.Functional;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Playback.LowLevel.Table;
using Cydevex.JukeDoX4.Playback.LowLevel.Text;
using Cydevex.JukeDoX4.Playback.Setting;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;
using ZLogger;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Chapter;

[Logging]
public sealed partial class ChapterPlay
{
    private readonly FileListSelector _fileListSelector;
    private readonly ITableDocumentContext _tableSelector;
    private readonly PlaybackService _playbackService;
    private readonly ReadingBuilder _readingBuilder;
    private readonly IPlayerFactory _playerFactory;
    private readonly IWavePlayerInitializer _initializer;
    private readonly ITextDocumentContext _textDocumentContext;

    public ChapterPlay(
        FileListSelector fileListSelector,
        PlaybackService playbackService,
        ITextDocumentContext textDocumentContext,
        ITableDocumentContext tableSelector,
        ReadingBuilder readingBuilder,
        IPlayerFactory playerFactory,
        IWavePlayerInitializer initializer)
    {
        _fileListSelector = fileListSelector;
        _tableSelector = tableSelector;
        _playbackService = playbackService;
        _readingBuilder = readingBuilder;
        _playerFactory = playerFactory;
        _initializer = initializer;
        _textDocumentContext = textDocumentContext;
    }

    /// <summary>
    /// Exceptions are turned into results rather than rethrown. Cancellation ends playback with
    /// Finish, and any other exception moves on to the next chapter. A chapter that is neither text
    /// nor table hands control back to file-level playback.
    /// </summary>
    public async Task<ChapterPlayResult> PlayChapter(
        FileListItem fileListItem,
        IDocumentData documentData,
        IChapterLike chapter, PlayDirection playDirection,
        PlayParameter parameter,
        PlayPoint playPoint,
        CancellationToken token)
        {
            try
            {
                switch (chapter)
                {
                    case TextChapter textChapter:
                        {
                            return await PlayText(fileListItem, documentData, textChapter, playDirection, parameter, playPoint, token);
                        }
                    case TableChapter tableChapter:
                        {
                            return await PlayTable(fileListItem, documentData, tableChapter, playDirection, parameter, playPoint, token);
                        }
                    default:
                        return new(NextPlayback.DelegateFilePlay, PlaybackResultErrorCode.MoveFailed, chapter);
                }
            }
            catch (OperationCanceledException)
            {
                return new(NextPlayback.Finish, PlaybackResultErrorCode.Canceled, chapter);
            }
            catch (Exception)
            {
                return new(NextPlayback.NextChapter, PlaybackResultErrorCode.Exception, chapter);
            }
        }

        private async ValueTask<ChapterPlayResult> PlayText(
         FileListItem fileListItem,
         IDocumentData documentData,
         TextChapter chapter, PlayDirection playDirection,
         PlayParameter parameter,
         PlayPoint playPoint,
         CancellationToken token)
        {
            // A range from the play parameter narrows playback; when it returns null, the whole
            // chapter content is read.
            var textRange = parameter.GetPlayTextRange(chapter) ?? chapter.ChapterContent.Value;

            // These chapters are only dry-run, to build up token handler state before the range is
            // read.
            var beforeChapters = GetAllChapters(documentData, chapter);

            // The units are fully materialised here so that their count and offsets are available
            // when the start index is chosen.
            var readingUnits = await ReadingUnits(textRange, beforeChapters, PlaybackParameter.FromFile(fileListItem), parameter, token).ToArrayAsync(token);

            // An empty text chapter defers to file-level playback instead of moving to the next
            // chapter.
            if (readingUnits.IsEmpty())
            {
                return new(NextPlayback.DelegateFilePlay, PlaybackResultErrorCode.ReadingEmpty, chapter
                    , new SequentialPlayResult(PlaybackMessageKind.None, NextPlayback.None, PlaybackResultErrorCode.ReadingEmpty));
            }

            var position = new TextPositionMover(fileListItem, chapter, parameter, _fileListSelector, _textDocumentContext);

            var play = new SequentialPlay(readingUnits, _playerFactory, _initializer,
                new TextPlayDisplayService(_textDocumentContext, parameter), position,
                parameter);

            var sequenceIndex = play.SequenceIndex;

            // Resuming inside this exact chapter maps the play point's text index to a unit, as
            // long as Format gives a non-negative result. Playing backwards from the last chapter
            // starts at the final unit: for 5 units, ^1 gives offset 4. In every other case
            // playback starts at unit 0.
            var index = (chapter.Equals(playPoint.StartChapter), playPoint.TextStartIndex, playDirection) switch
            {
                (true, Index sIndex, _) when Format(sIndex, textRange, readingUnits) is >= 0 and var offset => offset,
                (_, _, PlayDirection.FromLastOfLastChapter) => new Index(1, true).GetOffset(readingUnits.Length),
                _ => 0
            };

            sequenceIndex.Value = index;

            // The registration is disposed when the method returns, so the player stays registered
            // only while Start is being awaited.
            using var _ = _playbackService.RegisterPlayback(play);

            position.TryMove();
            var result = await play.Start(token);

            return new(result.NextPlayback, result.ErrorCode, chapter, result);
        }

        /// <summary>
        /// Returns the leading part of an outline document's chapter list, bounded by the given
        /// chapter's index. Any other document type, or a chapter missing from the list, gives an
        /// empty list.
        /// </summary>
        internal static IReadOnlyList<TextChapter> GetAllChapters(IDocumentData documentData,
            TextChapter chapter)
        {
            TextChapter[] emptyArray = [];

            if (documentData is not OutlineDocumentData outlineDocumentData)
            {
                return emptyArray;
            }

            var index = outlineDocumentData.Chapters.IndexOf(chapter);

            return index >= 0
                ? outlineDocumentData.Chapters.ToReadOnlyList().ToSegment(0, index)
                : emptyArray;
        }

        private async IAsyncEnumerable<TextReadingUnit> ReadingUnits(
            StringSegment textContent,
            IEnumerable<TextChapter> beforeChapters,
            PlaybackParameter fileParameter,
            PlayParameter playParameter,
            [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            // Null or empty content yields no units, which PlayText reports as ReadingEmpty.
            if (StringSegment.IsNullOrEmpty(textContent))
            {
                yield break;
            }

            // One state object is threaded through every dry run and run, in order. Settings from
            // the file parameter, the earlier chapters and the preceding text therefore carry into
            // the units yielded for the range.
            var rawState = new TokenHandlerState();
            fileParameter.Apply(rawState);

            foreach (var beforeChapter in beforeChapters)
            {
                _ = await _readingBuilder.DryRun(beforeChapter.ChapterContent.Value, rawState, cancellationToken);
            }

            // When playback may leave the range, the BeforeSegment part is yielded as real units;
            // otherwise it is only dry-run to update the state. Either way it is processed before
            // the range itself.
            if (playParameter.AllowExitRange)
            {
                await foreach (var textReadingUnit in _readingBuilder.Run(textContent.BeforeSegment(), rawState, cancellationToken))
                {
                    yield return new TextReadingUnit(textReadingUnit);
                }
            }
            else
            {
                _ = await _readingBuilder.DryRun(textContent.BeforeSegment(), rawState, cancellationToken);
            }

            await foreach (var textReadingUnit in _readingBuilder.Run(textContent, rawState, cancellationToken))
            {
                yield return new TextReadingUnit(textReadingUnit);
            }
        }

        /// <summary>
        /// Maps a start Index into the chapter buffer to the number of the reading unit at that
        /// offset. Whitespace at that point is skipped first, so a start on blank characters lands
        /// on the next readable text. A null buffer gives 0, and any failure is logged as a warning
        /// and also gives 0. Example: with a buffer of length 100, ^10 resolves to offset 90.
        /// </summary>
        private int Format(Index startIndex, StringSegment text, IReadOnlyList<TextReadingUnit> readingUnits)
        {
            try
            {

                if (text.Buffer == null)
                {
                    return 0;
                }
                // The offset is relative to text.Buffer, so it lines up with the offsets held by the
                // reading units.
                var inputTextOffsetIndex = startIndex.GetOffset(text.Buffer.Length);

                for (; char.IsWhiteSpace(text.Buffer[inputTextOffsetIndex]); inputTextOffsetIndex++)
                {
                }

                return readingUnits.GetIndexFromOffset(inputTextOffsetIndex);
            }
            catch (Exception e)
            {
                _logger.OnWarning()?.ZLogWarning(e, $"読み上げ開始位置取得失敗");
            }

            return 0;
        }

        /// <summary>
        /// Yields exactly one unit per cell in row-major order, with rows outer and columns inner;
        /// for a 3x2 table the order is (0,0), (0,1), (1,0) and so on. A null playItems list marks
        /// every cell as playable; otherwise only the listed positions are playable.
        /// </summary>
        private IEnumerable<IReadingUnit> ReadingUnits(ObservableTable table, IReadOnlyList<Position2D> playItems, PlaybackParameter playbackParameter)
        {
            for (var rowIndex = 0; rowIndex < table.Rows.Count; rowIndex++)
            {
                var tableRow = table.Rows[rowIndex];

                for (var columnIndex = 0; columnIndex < table.Columns.Count; columnIndex++)
                {
                    var column = table.Columns[columnIndex];

                    var cell = tableRow.GetCell(column.Name);

                    var position = new Position2D(rowIndex, columnIndex);
                    var hasPlayItem = playItems?.Contains(position) ?? true;
                    yield return new CellReadingUnit(cell, position, hasPlayItem, playbackParameter, _readingBuilder);
                }
            }
        }

        private async ValueTask<ChapterPlayResult> PlayTable(
            FileListItem fileListItem,
            IDocumentData documentData,
            TableChapter chapter, PlayDirection playDirection,
            PlayParameter parameter, PlayPoint playPoint, CancellationToken token)
        {
             _playbackService.EnableTableMove(true);

            var table = chapter.Table;

            var readingUnits = ReadingUnits(table, parameter.GetPlayCells(chapter), PlaybackParameter.FromFile(fileListItem)).ToArray();

            // An empty table moves on to the next chapter, unlike an empty text chapter, which
            // defers to file playback.
            if (readingUnits.IsNullOrEmpty() )
            {
                return new(NextPlayback.NextChapter, PlaybackResultErrorCode.ReadingEmpty, chapter, null, new TablePlayResult(null));
            }

            // Reshapes the flat array into rows by columns as a view, without copying. This fits
            // because the array length equals Rows.Count times Columns.Count, with one unit per
            // cell.
            ReadOnlyMemory2D<IReadingUnit> unitGrid = readingUnits.AsMemory().AsMemory2D(table.Rows.Count, table.Columns.Count);

            var position = new TablePositionMover(fileListItem, chapter, parameter, _fileListSelector, _tableSelector);

            var play = new TablePlay(unitGrid, _playerFactory, _initializer
                , new TablePlayDisplayService(_tableSelector, parameter), position,
                parameter);
            var internalPosition = play.InternalPosition;

            // A stored start cell is used only when resuming this chapter and the cell lies inside
            // the grid. Otherwise the first or last cell for the configured horizontal and
            // vertical orientations is chosen, the last one when playing backwards from the last
            // chapter.
            var index = (chapter.Equals(playPoint.StartChapter), playPoint?.TableStartCell, playDirection) switch
            {
                (true, { } sIndex, _) when sIndex.IsValid(play.Memory2D.Span) => sIndex,
                (_, _, PlayDirection.FromLastOfLastChapter) => unitGrid.MoveToLast(parameter.TableHorizontalOrientation, parameter.TableVerticalOrientation),
                _ => unitGrid.MoveToFirst(parameter.TableHorizontalOrientation, parameter.TableVerticalOrientation)
            };
            internalPosition.Value = index;

            // As in PlayText, the registration lasts only until this method returns.
            using var _ = _playbackService.RegisterPlayback(play);

            position.TryMove();

            var result = await play.Start(token);

            // The table result goes in the last slot, and the sequential result slot stays null.
            return new(result.NextPlayback, result.ErrorCode, chapter, null, result);
        }
}
