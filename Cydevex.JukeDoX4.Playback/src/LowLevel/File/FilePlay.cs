/*
 * Plays the document behind a file-list item, either chapter by chapter or as one whole-document
 * chapter, and hands each chapter to ChapterPlay. PlayByFileType looks at the requested chapters,
 * the play point's start chapter and PlayTextByChapter to choose between PlayFileByChapter and
 * PlayFileAll. PlayFileByChapter loops one chapter at a time. MoveChapter turns each
 * ChapterPlayResult's NextPlayback into the next index and start direction, or into leaving the
 * file. Both paths may first select the item in the file list. Both turn cancellation into Finish
 * and any other exception into DelegateFileListPlay.
 */
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Playback.LowLevel.Chapter;

namespace Cydevex.JukeDoX4.Playback.LowLevel.File;

public sealed class FilePlay
{
    /// <summary>
    /// Used only by TrySelectFile, when the play parameter asks for the file being read to be
    /// selected.
    /// </summary>
    private readonly FileListSelector _fileListSelector;
    /// <summary>
    /// Told whether chapter moves are enabled, based on the size of the chapter list being played.
    /// </summary>
    private readonly PlaybackService _playbackService;
    /// <summary>
    /// Plays a single chapter; FilePlay only decides which chapter comes next.
    /// </summary>
    private readonly ChapterPlay _chapterPlay;

    public FilePlay(FileListSelector fileListSelector, PlaybackService playbackService, ChapterPlay chapterPlay)
    {
        _fileListSelector = fileListSelector;
        _playbackService = playbackService;
        _chapterPlay = chapterPlay;
    }

    /// <summary>
    /// Checks run in a fixed order: missing data, then two or more requested chapters, then a
    /// single requested chapter, then the start chapter, then PlayTextByChapter, and finally the
    /// whole document.
    /// </summary>
    public async Task<FilePlayResult> PlayByFileType(FileListItem fileListItem, PlayDirection playDirection,
        PlayParameter parameter,
        PlayPoint playPoint,
        CancellationToken token)
    {
        var targetData = fileListItem.Data.Value;
        // A missing document hands control back to the file list with PlaybackImplementNotFound
        // and no chapter result.
        if (targetData == null)
        {
            return new FilePlayResult(NextPlayback.DelegateFileListPlay, PlaybackResultErrorCode.PlaybackImplementNotFound, fileListItem, null,false);
        }

        // チャプター指定なしの時は、TextをチャプターごとにするかThisBookにするか決める
        IReadOnlyList<IChapterLike>? requestedChapters = parameter.GetChapters(fileListItem);
        // Two or more requested chapters are played chapter by chapter without checking that the
        // document contains them.
        if (requestedChapters is { Count: >= 2 })
        {
            return await PlayFileByChapter(fileListItem, targetData, playDirection, parameter, playPoint, token);
        }

        IReadOnlyList<IChapterLike>? chapters = parameter.GetChapters(fileListItem);
        // A single requested chapter is played as a chapter only when the document contains it;
        // otherwise the whole document plays.
        if (chapters is { Count: 1 })
        {
            IChapterLike? xChapter = chapters[0];
            // A null single entry falls through to the start-chapter checks below.
            if (xChapter != null)
            {
                if (targetData.Chapters.Contains(xChapter))
                {
                    return await PlayFileByChapter(fileListItem, targetData, playDirection, parameter, playPoint, token);
                }
                else
                {
                    return await PlayFileAll(fileListItem, targetData, playDirection, parameter, playPoint, token);
                }
            }
        }
        
        // The play point's start chapter chooses the mode the same way a single requested chapter
        // does.
        IChapterLike? startChapter = playPoint.StartChapter;
        if (startChapter != null)
        {
            // 成功のパターンと、困ったパターン
            if (targetData.Chapters.Contains(startChapter))
            {
                return await PlayFileByChapter(fileListItem, targetData, playDirection, parameter, playPoint, token);
            }
            else
            {
                return await PlayFileAll(fileListItem, targetData, playDirection, parameter, playPoint, token);
            }
        }

        bool hasChapters = targetData.Chapters.Any();
        
        // テキストのチャプター指定の時、ターゲットにチャプターがあるときはそのままチャプターで
        if (hasChapters && parameter.PlayTextByChapter)
        {
            return await PlayFileByChapter(fileListItem, targetData, playDirection, parameter, playPoint, token);
        }

        if (targetData.HasAllChapter)
        {
            return await PlayFileAll(fileListItem, targetData, playDirection, parameter, playPoint, token);
        }
        else
        {
            return await PlayFileAll(fileListItem, targetData, playDirection, parameter, playPoint, token);
        }
    }

    /// <summary>
    /// Plays the document's AllChapter as one chapter and copies that chapter's NextPlayback and
    /// error code into the file result; the backward flag is false on every path here.
    /// </summary>
    private async Task<FilePlayResult> PlayFileAll(FileListItem fileListItem, IDocumentData documentData,
        PlayDirection playDirection,
        PlayParameter parameter,
        PlayPoint playPoint,
        CancellationToken token)
    {
        try
        {
            TrySelectFile(parameter, fileListItem);

            IChapterLike xChapter = documentData.AllChapter;
            ChapterPlayResult chapterResult = await _chapterPlay.PlayChapter(fileListItem, documentData, xChapter, playDirection, parameter, playPoint, token);
            FilePlayResult file = new(chapterResult.NextPlayback, chapterResult.ErrorCode, fileListItem, chapterResult, false);
            return file;
        }
        catch (OperationCanceledException)
        {
            // Cancellation ends playback (Finish), while any other exception returns control to
            // the file list with the Exception code.
            return new FilePlayResult(NextPlayback.Finish, PlaybackResultErrorCode.Canceled, fileListItem, null,false);
        }
        catch (Exception)
        {
            return new FilePlayResult(NextPlayback.DelegateFileListPlay, PlaybackResultErrorCode.Exception, fileListItem, null,false);
        }
    }

    /// <summary>
    /// Plays the requested chapters, or the document's own chapters when none are requested, one
    /// after another until MoveChapter says to leave the file.
    /// </summary>
    private async Task<FilePlayResult> PlayFileByChapter(FileListItem fileListItem, IDocumentData documentData,
        PlayDirection playDirection, PlayParameter parameter,
        PlayPoint playPoint,
        CancellationToken token)
    {
        TrySelectFile(parameter, fileListItem);

        IReadOnlyList<IChapterLike> chapters = parameter.GetChapters(fileListItem) ?? documentData.Chapters;
        // An empty list hands control back with ReadingEmpty before anything plays.
        if (chapters.Count <= 0)
        {
            return new FilePlayResult(NextPlayback.DelegateFileListPlay, PlaybackResultErrorCode.ReadingEmpty,
                fileListItem, null, false);
        }

        // With 3 chapters, chapter moves are enabled; with 1 chapter they are disabled.
        _playbackService.EnableChapterMove(chapters.Count > 1);

        IChapterLike? startChapter = playPoint.StartChapter;
        Index index;
        // A start chapter found in the list sets the first index; otherwise the direction picks
        // it. With 4 chapters, ^1 reads chapter 3 for the two "of last chapter" directions, and
        // index 0 is used for every other direction.
        if (startChapter != null && chapters.Contains(startChapter))
        {
            index = chapters.IndexOf(startChapter);
        }
        else
        {
            switch (playDirection)
            {
                case PlayDirection.FromFirstOfLastChapter:
                    index = ^1;
                    break;
                case PlayDirection.FromLastOfLastChapter:
                    index = ^1;
                    break;
                default:
                    index = 0;
                    break;
            }
        }

        // Carries the previous move's backward flag, so that a DelegateFilePlay result keeps the
        // direction of the last move.
        bool lastChapterMoveDirectionIsBackward = false;

        while (true)
        {
            try
            {
                IChapterLike chapter = chapters[index];
                // 後から文脈で判定するので、ここでは投げるだけ　非同期で待つ
                ChapterPlayResult chapterResult =
                    await _chapterPlay.PlayChapter(fileListItem, documentData, chapter, playDirection, parameter,
                        playPoint, token);

                ChapterMoveResult move =
                    MoveChapter(chapterResult, index, chapters, parameter, lastChapterMoveDirectionIsBackward);
                if (move.ExitFile)
                {
                    // The flag reported is the one from the move that led into this chapter,
                    // because move.PreviousChapter is stored only after this check.
                    return new FilePlayResult(move.NextPlayback, chapterResult.ErrorCode, fileListItem, chapterResult, lastChapterMoveDirectionIsBackward);
                }

                index = move.Index;
                playDirection = move.Direction;
                // The play point applies only to the first chapter played; later chapters start
                // from an empty point and rely on the direction that MoveChapter returns.
                playPoint = new PlayPoint(null, null, null, null);
                lastChapterMoveDirectionIsBackward = move.PreviousChapter;
            }
            catch (OperationCanceledException)
            {
                // Because the try sits inside the loop, a failure in any chapter ends the whole
                // file, not just that chapter.
                return new FilePlayResult(NextPlayback.Finish, PlaybackResultErrorCode.Canceled, fileListItem, null,false);
            }
            catch (Exception)
            {
                return new FilePlayResult(NextPlayback.DelegateFileListPlay, PlaybackResultErrorCode.Exception, fileListItem, null,false);
            }
        }
    }

    private void TrySelectFile(PlayParameter parameter, FileListItem fileListItem)
    {
        if (parameter.AutoSelectToReading)
            _fileListSelector.Select(fileListItem);
    }

    /// <summary>
    /// Maps a chapter's NextPlayback to either a new index and start direction inside the list, or
    /// an exit from the file with NextPlayback passed through.
    /// </summary>
    private static ChapterMoveResult MoveChapter(
        ChapterPlayResult result,
        Index index,
        IReadOnlyList<IChapterLike> chapters,
        PlayParameter parameter,
        bool lastChapterMoveDirectionIsBackward)
    {
        // previousChapter selects a backward move. DelegateFilePlay reuses the last move's flag,
        // and DelegateFileListPlay counts as backward.
        bool previousChapter = result.NextPlayback switch
        {
            NextPlayback.None => false,
            NextPlayback.Pause => false,
            NextPlayback.Next => false,
            NextPlayback.Previous => true,
            NextPlayback.NextPause => false,
            NextPlayback.PreviousPause => true,
            NextPlayback.NextChapter => false,
            NextPlayback.PreviousChapter => true,
            NextPlayback.DelegateFilePlay => lastChapterMoveDirectionIsBackward,
            NextPlayback.NextDocument => false,
            NextPlayback.PreviousDocument => true,
            NextPlayback.DelegateFileListPlay => true,
            NextPlayback.Finish => false,
            _ => false
        };

        // Only Previous and PreviousPause start the next chapter from its end. In chapter 2 of 3,
        // Previous moves to chapter 1 with FromLastOfLastChapter, while PreviousChapter moves to
        // chapter 1 with FromFirstOfFirstChapter.
        bool isBackward = result.NextPlayback is NextPlayback.Previous or NextPlayback.PreviousPause;
        PlayDirection direction = isBackward ? PlayDirection.FromLastOfLastChapter : PlayDirection.FromFirstOfFirstChapter;

        // Finish, DelegateFileListPlay, NextDocument and PreviousDocument always leave the file,
        // whatever the position in the list, so the file list can act on them.
        if (result.NextPlayback is NextPlayback.Finish or NextPlayback.DelegateFileListPlay)
        {
            return new ChapterMoveResult(true, 0, result.NextPlayback, direction, previousChapter);
        }

        if (result.NextPlayback == NextPlayback.NextDocument)
        {
            return new ChapterMoveResult(true, 0, result.NextPlayback, direction, previousChapter);
        }

        if (result.NextPlayback == NextPlayback.PreviousDocument)
        {
            return new ChapterMoveResult(true, 0, result.NextPlayback, direction, previousChapter);
        }

        // An empty list exits the file in place of a move.
        if (chapters.Count <= 0)
        {
            return new ChapterMoveResult(true, 0, result.NextPlayback, direction, previousChapter);
        }

        if (previousChapter)
        {
            if (chapters.HasPrevious(index))
            {
                return new ChapterMoveResult(false, chapters.Previous(index), result.NextPlayback, direction, previousChapter);
            }
            else if (parameter.LoopInChapterList)
            {
                // With looping on, going back past the first chapter wraps to the last chapter
                // (^1).
                return new ChapterMoveResult(false, ^1, result.NextPlayback, direction, previousChapter);
            }
            else
            {
                return new ChapterMoveResult(true, 0, result.NextPlayback, direction, previousChapter);
            }
        }
        else
        {
            // Forward moves, including None, Pause and NextChapter, always start at the beginning
            // of a chapter. Past the last chapter they wrap to 0 when looping, or leave the file
            // otherwise.
            if (chapters.HasNext(index))
            {
                return new ChapterMoveResult(false, chapters.Next(index), result.NextPlayback, PlayDirection.FromFirstOfFirstChapter, previousChapter);
            }
            else if (parameter.LoopInChapterList)
            {
                return new ChapterMoveResult(false, 0, result.NextPlayback, PlayDirection.FromFirstOfFirstChapter, previousChapter);
            }
            else
            {
                return new ChapterMoveResult(true, 0, result.NextPlayback, PlayDirection.FromFirstOfFirstChapter, previousChapter);
            }
        }
    }

    /// <summary>
    /// Holds the exit flag, the index to play next, the passed-through NextPlayback, the start
    /// direction, and the backward flag that PlayFileByChapter feeds into the next call.
    /// </summary>
    private record struct ChapterMoveResult(bool ExitFile, Index Index, NextPlayback NextPlayback, PlayDirection Direction, bool PreviousChapter);
}
