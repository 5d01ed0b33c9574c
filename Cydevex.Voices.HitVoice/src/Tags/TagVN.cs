/*
 * Defines the <VN0-1> tag, which switches nasal-voiced processing off (0) or on (1). It offers
 * those two values at GUI priority 9 and wraps the number in its own Token.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagVN() : HitVoiceValueTag("VN", "鼻濁音指定 <VN0-1>",
    "法人向け音声の鼻濁音処理を切り替えるタグです。\r\n0で無効、1で有効になります。", 9, Enumerable.Range(0, 2))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVN, int>
    {
        public Token(StringSegment stringSegment, TagVN tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
