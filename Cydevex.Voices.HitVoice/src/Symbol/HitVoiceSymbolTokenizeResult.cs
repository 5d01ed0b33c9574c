/*
 * Immutable pair of the parsed symbol elements and the errors found while tokenizing.
 */
namespace Cydevex.Voices.HitVoice.Symbol;
public sealed record HitVoiceSymbolTokenizeResult(IReadOnlyList<IHitVoiceSymbolElement> Elements, IReadOnlyList<HitVoiceSymbolError> Errors);
