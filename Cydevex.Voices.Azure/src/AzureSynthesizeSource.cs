using Microsoft.Extensions.Primitives;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Playback;

namespace Cydevex.Voices.Azure;

/// <summary>
/// 合成ソース
/// </summary>
public sealed record AzureSynthesizeSource(
    ReadingToken ReadingToken,
    AzureVoiceOptionDiff Setting)
{
    /// <summary>
    /// 発言
    /// </summary>
    public StringSegment Text { get; init; } = ReadingToken.StringSegment;
}
