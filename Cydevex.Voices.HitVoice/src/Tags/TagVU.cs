/*
 * Defines the <VU0-1> tag, which switches devoicing off (0) or on (1). It offers those two values
 * at GUI priority 10 and wraps the number in its own Token.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagVU() : HitVoiceValueTag("VU", "無声化指定 <VU0-1>",
    "法人向け音声の無声化処理を切り替えるタグです。\r\n0で無効、1で有効になります。", 10, Enumerable.Range(0, 2))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVU, int>
    {
        public Token(StringSegment stringSegment, TagVU tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
