namespace Cydevex.JukeDoX4.Playback.LowLevel;

// # Messageは、PlayableListLikeに決める！！！！
// また、WindowsのMessageのように、ReadingPosition および、ChapterPositionによるGoto
// が存在する。

public enum PlaybackMessageKind
{
    /// <summary>
    /// 0, which is also what PlaybackResult.Message returns when neither a text nor a table result
    /// gives a reason.
    /// </summary>
    None,
    // LowLevel
    /// <summary>
    /// 次のセグメントに進む。
    /// </summary>
    Next,
    
    /// <summary>
    /// 前のセグメントに戻る。
    /// </summary>
    Previous,
    
    /// <summary>
    /// GoTo コマンド。*
    /// ここに含まれないと、指定したIReadingUntiへのGoToは実装しない。
    /// </summary>
    Goto,
    
    /// <summary>
    /// 現在の再生を停止する。
    /// </summary>
    Stop,
    
    // HighLevel
    /// <summary>
    /// チャプターに出入りし、Horizon{2D|3D}Direction に相当する場合も、NotIntended(PlaybackResult)とする。
    /// ゆえにHighLevelでは、PlaybackResult で指定されるのは以下のみでOK
    /// 他は、チャプターだったら上位でNotIntendedになる。
    /// </summary>
    NextChapter,
    
    /// <summary>
    /// チャプターに出入りし、Horizonの移動に相当する場合にも
    /// NotIntended記録される
    /// </summary>
    PreviousChapter,
    
    NextDocument,
    PreviousDocument,
    
    /// <summary>
    /// Each of these has a matching static in PlaybackMessage. Only Goto carries a target.
    /// </summary>
    Left,
    Down,
    Up,
    Right,
}
