/*
 * Word boundary element whose Text is always the fixed symbol "/".
 */
namespace Cydevex.Voices.HitVoice.Symbol;
public sealed class HitVoiceSymbolWordSplitter : HitVoiceSymbolElementBase
{
    public string Char => "/";

    public override string Text => Char;
}
