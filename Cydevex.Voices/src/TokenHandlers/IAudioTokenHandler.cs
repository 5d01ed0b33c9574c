using Cydevex.Extensions;
using Cydevex.Voices.Playback;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Cydevex.Voices.TokenHandlers;

/// <summary>
/// 音声データを返すことのできるトークンハンドラー
/// </summary>
public interface IAudioTokenHandler : ITokenHandler
{
    /// <summary>
    /// 再生して再生したものは取り除く
    /// 引数はソース
    /// </summary>
    IAsyncEnumerable<IAudioData> Handle(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state, CancellationToken cancellationToken);
}
