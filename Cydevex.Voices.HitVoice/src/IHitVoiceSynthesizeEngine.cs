/*
 * Describes a speech engine that reports availability and separate V3 and V4 statuses as read-only
 * reactive properties. It converts text to symbol strings and turns either text or symbol strings
 * into byte arrays, starting from a given HitVoiceSetting. It refreshes each engine version from
 * its own config and use mode. Every operation runs asynchronously and takes a cancellation token.
 */
using Reactive.Bindings;
using Cydevex.Voices.HitVoice.Settings;
using Cydevex.Voices.HitVoice.V3;
using Cydevex.Voices.HitVoice.V4;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.Voices.HitVoice;

public interface IHitVoiceSynthesizeEngine
{
    /// <summary>
    /// HitVoiceが読み込まれているかどうか
    /// </summary>
    IReadOnlyReactiveProperty<bool> Available { get; }

    IReadOnlyReactiveProperty<EngineStatus> V3Status { get; }

    IReadOnlyReactiveProperty<EngineStatus> V4Status { get; }

    Task UpdateVoiceInfos(CancellationToken cancellationToken);

    Task<string> ConvertToSymbolAsync(string source, CancellationToken cancellationToken);

    Task<byte[]> SynthesizeText(string text, HitVoiceSetting initialSetting, CancellationToken cancellationToken);

    Task<byte[]> SynthesizeSymbol(string symbol, HitVoiceSetting initialSetting, CancellationToken cancellationToken);

    Task RefreshV3(HitVoiceV3EngineConfig currentValue, HitVoiceV3UseMode voiceModeValue, CancellationToken none);

    Task RefreshV4(HitVoiceV4EngineConfig currentValue, HitVoiceV4UseMode voiceModeValue, CancellationToken none);
}
