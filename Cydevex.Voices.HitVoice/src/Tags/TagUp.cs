/*
 * Defines the <Up1-9> tag, which raises the voice pitch. It offers values 1 to 9 at GUI priority
 * 16 and wraps the parsed number in its own Token type.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagUp() : HitVoiceValueTag("Up", "高さ上げ指定 <Up1-9>",
    "法人向け音声の声の高さを上げるタグです。", 16, Enumerable.Range(1, 9))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagUp, int>
    {
        public Token(StringSegment stringSegment, TagUp tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
