/*
 * Defines the <VV0-9> volume tag. It offers ten values, 0 to 9, at GUI priority 5 and wraps the
 * parsed number in its own Token type.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagVV() : HitVoiceValueTag("VV", "音量指定 <VV0-9>",
    "法人向け音声の音量を設定するタグです。\r\n0〜9の10段階で設定を行うことができます。", 5, Enumerable.Range(0, 10))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVV, int>
    {
        public Token(StringSegment stringSegment, TagVV tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
