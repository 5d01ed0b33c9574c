namespace Cydevex.JukeDoX4.Playback.LowLevel;

/// <summary>
/// Action playback takes next, ranging from None, which does nothing, to Finish.
/// </summary>
public enum NextPlayback
{
    /// <summary>
    /// 何もしない
    /// </summary>
    None,
    /// <summary>
    /// 停止
    /// </summary>
    Pause,

    /// <summary>
    /// 次へ
    /// </summary>
    Next,
    /// <summary>
    /// 前へ
    /// </summary>
    Previous,

    NextPause,
    PreviousPause,

    /// <summary>
    /// 次の章へ
    /// </summary>
    NextChapter,
    /// <summary>
    /// 前の章へ
    /// </summary>
    PreviousChapter,

    DelegateFilePlay,
    NextDocument,
    PreviousDocument,
    DelegateFileListPlay,

    Finish
}
