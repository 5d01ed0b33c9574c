/*
 * A function lock that, beyond the IAvailability members, publishes the current V3 voice mode as a
 * read-only reactive property that observers can subscribe to.
 */
using Reactive.Bindings;

using Cydevex.Extensions.Modularity;

namespace Cydevex.Voices.HitVoice.V3;

public interface IHitVoiceV3FunctionLock : IAvailability
{
	IReadOnlyReactiveProperty<HitVoiceV3UseMode> VoiceMode { get; }
}
