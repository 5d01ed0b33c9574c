/*
 * A symbol element exposes only its text, and the interface makes it read-only.
 */
namespace Cydevex.Voices.HitVoice.Symbol
{
	public interface IHitVoiceSymbolElement
	{
		string		Text			{ get; }
	}
}
