using Cydevex.Extensions;
using Cydevex.Voices.Playback;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Cydevex.Voices.TokenHandlers;

/// <summary>
/// 読み方を書き換えるトークンハンドラー
/// </summary>
public interface IRewriteTokenHandler : ITokenHandler
{
    /// <summary>
    /// 読み方を書き換えて返す
    /// </summary>
    /// <returns></returns>
    IAsyncEnumerable<RewriteTokenHandlerResult> Handle(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state, CancellationToken cancellationToken);
}
