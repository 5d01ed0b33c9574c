/*
 * A function lock that, beyond the IAvailability members, publishes the current V4 voice mode as a
 * read-only reactive property that observers can subscribe to.
 */
using Reactive.Bindings;

using Cydevex.Extensions.Modularity;

namespace Cydevex.Voices.HitVoice.V4;

public interface IHitVoiceV4FunctionLock : IAvailability
{
	IReadOnlyReactiveProperty<HitVoiceV4UseMode> VoiceMode { get; }
}
