/*
 * Defines the <VB0-9> tag, which goes to the synthesis engine unchanged. It offers values 0 to 9
 * at GUI priority 14 and wraps the parsed number in its own Token.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagVB() : HitVoiceValueTag("VB", "エンジン指定 <VB0-9>",
    "法人向け音声の合成エンジンにそのまま渡すタグです。", 14, Enumerable.Range(0, 10))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVB, int>
    {
        public Token(StringSegment stringSegment, TagVB tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
