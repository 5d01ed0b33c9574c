using Cydevex.Voices.Playback;
using System.Collections.Generic;

namespace Cydevex.Voices.TokenHandlers;

/// <summary>
/// ぴったり来たやつを選択するハンドラー
/// </summary>
public interface ITokenHandlerRegistry
{
    /// <summary>
    /// 対応可能なもの
    /// </summary>
    IReadOnlyDictionary<string, ITokenHandler> All { get; }

    /// <summary>
    /// ぴったり来たやつを返す
    /// </summary>
    /// <param name="token"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    ITokenHandler GetHandler(ReadingToken token, TokenHandlerState state);
}
