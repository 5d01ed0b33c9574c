/*
 * Contract for a symbol element that exposes only its read-only text.
 */
namespace Cydevex.Voices.HitVoice.Symbol;
public interface IHitVoiceSymbolElement
{
	string Text { get; }
}
