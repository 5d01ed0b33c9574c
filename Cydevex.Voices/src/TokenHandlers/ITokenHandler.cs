using System;
using Cydevex.Voices.Playback;

namespace Cydevex.Voices.TokenHandlers;

/// <summary>
/// Voiceの再生を担当
/// </summary>
public interface ITokenHandler
{
    /// <summary>
    /// 優先度の取得
    /// </summary>
    /// <param name="token"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    int GetPriority(ReadingToken token, TokenHandlerState state);

    /// <summary>
    /// ハンドラーの出力
    /// </summary>
    /// <param name="token"></param>
    /// <param name="state"></param>
    void UpdateState(ReadingToken token, TokenHandlerState state);

    /// <summary>
    /// ハンドラーが対象とする部分範囲
    /// </summary>
    /// <param name="sourceMemory"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> sourceMemory, TokenHandlerState state);
}
