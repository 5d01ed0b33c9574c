/*
 * Defines the <VL0-9> tag for the length of the pause at the end of a sentence. It offers values 0
 * to 9 at GUI priority 8 and wraps the parsed number in its own Token.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagVL() : HitVoiceValueTag("VL", "文末ポーズ指定 <VL0-9>",
    "法人向け音声の文末の無音の長さを設定するタグです。\r\n0〜9の10段階で設定を行うことができます。", 8, Enumerable.Range(0, 10))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVL, int>
    {
        public Token(StringSegment stringSegment, TagVL tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
