/*
 * Runs one playback on a thread-pool task. It passes the parameter, start point and token to
 * FileListPlay.PlayFile, then wraps the returned file-list result in a PlaybackResult for the
 * caller.
 */
using System.Reactive.Disposables;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Playback.LowLevel.FileList;

namespace Cydevex.JukeDoX4.Playback.LowLevel;

public sealed class LowLevelPlay
{
    private readonly FileListPlay _fileListPlay;
    public LowLevelPlay(FileListPlay fileListPlay)
    {
        _fileListPlay = fileListPlay;
    }
    
    public async Task<PlaybackResult> Play(PlayParameter parameter, PlayPoint playPoint, CancellationToken token)
    {
        return await Task.Run(async () =>
        {
            var result = new PlaybackResult(await _fileListPlay.PlayFile(parameter, playPoint, token));
            return result;
        }, token);
    }
}
