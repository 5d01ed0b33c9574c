/*
 * Outcomes of checking symbol text. InvalidChar, a disallowed character, is the only value.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.HitVoice.Symbol
{
	public enum HitVoiceSymbolValidationResult
	{
		InvalidChar,
	}
}
