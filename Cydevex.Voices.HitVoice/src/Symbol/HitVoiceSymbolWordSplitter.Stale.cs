/*
 * Word-splitter symbol element whose text is the single slash character.
 */
namespace Cydevex.Voices.HitVoice.Symbol
;

public sealed class HitVoiceSymbolWordSplitter()
    : HitVoiceSymbolElementBase, IHitVoiceSymbolElement
{
    public string Char => "/";
    public override string Text => Char;
}
