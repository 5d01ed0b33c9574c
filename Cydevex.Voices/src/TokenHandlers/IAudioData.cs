using NAudio.Wave;
using Cydevex.Voices.Playback;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.Voices.TokenHandlers;

/// <summary>
/// 再生する音声データ
/// </summary>
public interface IAudioData
{
    /// <summary>
    /// 音声データに対応するトークン
    /// </summary>
    IReadOnlyList<ReadingToken> Tokens { get; }

    /// <summary>
    /// 書き換え前のトークン
    /// </summary>
    IReadOnlyList<ReadingToken> OriginalTokens { get; set; }

    /// <summary>
    /// 波形データを取得
    /// </summary>
    Task<WaveStream> GetWaveStream(CancellationToken token);
}
