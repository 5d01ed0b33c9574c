/*
 * Plays a list of file items one after another. PlayFile picks the list and the starting item,
 * then in a loop hands each item to FilePlay and asks MoveFileList where to go next. MoveFileList
 * turns the NextPlayback outcome of a file into two things: the point at which the next item is
 * entered, and whether the move goes backward. It then steps one item back or forward, wrapping to
 * the other end of the list when LoopInFileList is set. The backward flag is carried between
 * iterations, so a DelegateFileListPlay outcome repeats the direction of the last move.
 */
using System.Diagnostics.CodeAnalysis;
using Cydevex.Extensions.Collections;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Playback.LowLevel.File;

namespace Cydevex.JukeDoX4.Playback.LowLevel.FileList;

public sealed class FileListPlay(PlaybackService playbackService,
                                 FileListItemCollection fileListItemCollection,
                                 FilePlay filePlay)
{
    private readonly PlaybackService _playbackService = playbackService;
    private readonly FileListItemCollection _fileListItemCollection = fileListItemCollection;
    private readonly FilePlay _filePlay = filePlay;

    public async Task<FileListPlayResult> PlayFile(PlayParameter parameter, PlayPoint playPoint, CancellationToken token)
    {
        // A non-null Files on the parameter takes precedence over the injected collection.
        var files   = parameter.Files ?? _fileListItemCollection;
        // Falls back to the first item when no start item is given. If the list is also empty, the
        // result is DocumentNotLoaded and nothing is played.
        var indexed = playPoint.StartItem ?? files.FirstOrDefault();
        if (indexed is null)
        {
            return new(NextPlayback.Finish, PlaybackResultErrorCode.DocumentNotLoaded, null);
        }

        // Document moves are enabled only when the list holds at least two items.
        _playbackService.EnableDocumentMove(files.Count > 1);

        var playDirection         = PlayDirection.FromFirstOfFirstChapter;
        var lastMoveIsPreviousDocument = false;
        // Runs until MoveFileList reports Finish; with looping on, it only ends on a Finish result,
        // when the play call itself ends, or when the token is cancelled between items.
        while (true)
        {
            var playResult = await _filePlay.PlayByFileType(indexed, playDirection, parameter, playPoint, token);
            var moveResult = MoveFileList(playResult, indexed, files, parameter, lastMoveIsPreviousDocument);
            if (moveResult.Finish)
            {
                return new(moveResult.NextPlayback, PlaybackResultErrorCode.NoError, playResult);
            }

            // Cancellation is checked only after a non-finishing move. A cancelled token still
            // lets a finishing result return normally.
            token.ThrowIfCancellationRequested();

            indexed           = moveResult.NextItem;
            playDirection     = moveResult.PlayDirection;
            // Only the first item uses the caller's PlayPoint. Every later item starts from an
            // empty one, so the start position is not reused.
            playPoint         = new(null, null, null, null);
            lastMoveIsPreviousDocument = moveResult.PreviousDocument;
        }
    }

    private static FileListMoveResult MoveFileList(FilePlayResult result, FileListItem fileListItem, IReadOnlyList<FileListItem> documents,
                                                   PlayParameter parameter, bool lastMoveIsPreviousDocument)
    {
        // Backward outcomes enter the next item from its end. Previous and PreviousPause start at
        // the last of the last chapter, and PreviousChapter starts at the first of the last
        // chapter. DelegateFilePlay follows result.PreviousChapter.
        var playDirection = result.NextPlayback switch
        {
            NextPlayback.None                 => PlayDirection.FromFirstOfFirstChapter,
            NextPlayback.Pause                => PlayDirection.FromFirstOfFirstChapter,
            NextPlayback.Next                 => PlayDirection.FromFirstOfFirstChapter,
            NextPlayback.Previous             => PlayDirection.FromLastOfLastChapter,
            NextPlayback.NextPause            => PlayDirection.FromFirstOfFirstChapter,
            NextPlayback.PreviousPause        => PlayDirection.FromLastOfLastChapter,
            NextPlayback.NextChapter          => PlayDirection.FromFirstOfFirstChapter,
            NextPlayback.PreviousChapter      => PlayDirection.FromFirstOfLastChapter,
            NextPlayback.DelegateFilePlay     => result.PreviousChapter? PlayDirection.FromLastOfLastChapter : PlayDirection.FromFirstOfFirstChapter,
            NextPlayback.NextDocument         => PlayDirection.FromFirstOfFirstChapter,
            NextPlayback.PreviousDocument     => PlayDirection.FromFirstOfFirstChapter,
            NextPlayback.DelegateFileListPlay => PlayDirection.FromFirstOfFirstChapter,
            NextPlayback.Finish               => PlayDirection.FromFirstOfFirstChapter,
            _                                 => PlayDirection.FromFirstOfFirstChapter
        };

        // Marks the outcomes that step to the earlier item. DelegateFileListPlay has no direction
        // of its own, so it repeats the flag of the last move.
        var previousDocument = result.NextPlayback switch
        {
            NextPlayback.None                 => false,
            NextPlayback.Pause                => false,
            NextPlayback.Next                 => false,
            NextPlayback.Previous             => true,
            NextPlayback.NextPause            => false,
            NextPlayback.PreviousPause        => true,
            NextPlayback.NextChapter          => false,
            NextPlayback.PreviousChapter      => true,
            NextPlayback.DelegateFilePlay     => result.PreviousChapter,
            NextPlayback.NextDocument         => false,
            NextPlayback.PreviousDocument     => true,
            NextPlayback.DelegateFileListPlay => lastMoveIsPreviousDocument,
            NextPlayback.Finish               => false,
            _                                 => false
        };

        // A Finish outcome ends the loop whatever the list holds.
        if (result.NextPlayback == NextPlayback.Finish)
        {
            return new(true, null, NextPlayback.Finish, playDirection, previousDocument);
        }

        // Reached when the list is empty but a StartItem was supplied, since there is nothing to
        // step to.
        if (documents.Count <= 0)
        {
            return new(true, null, NextPlayback.Finish, playDirection, previousDocument);
        }

        if (previousDocument)
        {
            // A null result means no earlier neighbour was returned. Example: with three items, a
            // Previous outcome on the first item and looping on, the next item is documents[2],
            // entered FromLastOfLastChapter.
            var found = documents.GetRelatedItem(fileListItem, -1);
            if (found is not null)
            {
                return new(false, found, result.NextPlayback, playDirection, previousDocument);
            }
            // Without looping, the move finishes but keeps the file's own outcome rather than
            // Finish.
            return parameter.LoopInFileList
                ? new(false, documents[^1], result.NextPlayback, playDirection, previousDocument)
                : new(true, null, result.NextPlayback, playDirection, previousDocument);
        }

        // Example: on the last of three items with a Next outcome, looping picks documents[0];
        // without looping, the move finishes.
        var foundNext = documents.GetRelatedItem(fileListItem, +1);
        if (foundNext is not null)
        {
            return new(false, foundNext, result.NextPlayback, playDirection, previousDocument);
        }
        return parameter.LoopInFileList
            ? new(false, documents[0], result.NextPlayback, playDirection, previousDocument)
            : new(true, null, result.NextPlayback, playDirection, previousDocument);
    }

    /// <summary>
    /// MemberNotNullWhen lets PlayFile assign NextItem without a null check once Finish is false.
    /// Every non-finishing return in MoveFileList supplies an item.
    /// </summary>
    private record struct FileListMoveResult([property: MemberNotNullWhen(false, nameof(FileListMoveResult.NextItem))] bool Finish,
                                             FileListItem? NextItem,
                                             NextPlayback  NextPlayback,
                                             PlayDirection PlayDirection,
                                             bool          PreviousDocument);

}
