/*
 * Exposes the current dictionary entries and symbol entries as reactive cached lists that
 * consumers can observe or replace.
 */
using Reactive.Bindings;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.Symbol;
using System.Collections.Generic;

namespace Cydevex.Voices.HitVoice;

public interface IHitVoiceDictionaryProvider
{
    ReactivePropertySlim<IReadOnlyList<HitVoiceEntry>> EntryCache { get; }
    ReactivePropertySlim<IReadOnlyList<HitVoiceSymEntry>> SymbolCache { get; }
}
