using System;
using Microsoft.Extensions.Primitives;
using Cydevex.Voices.Playback;

namespace Cydevex.Voices.TokenHandlers;

/// <summary>
/// 書き換えの結果。Range を Rewritten に置き換え、StateInRange の状態で読み上げる。
/// RewriteStateInitialToken は読み上げ前に StateInRange へ反映されるトークン
/// </summary>
public sealed record RewriteTokenHandlerResult(
    ReadOnlyMemory<ReadingToken> Range,
    StringSegment Rewritten,
    TokenHandlerState StateInRange,
    ReadOnlyMemory<ReadingToken> RewriteStateInitialToken);
