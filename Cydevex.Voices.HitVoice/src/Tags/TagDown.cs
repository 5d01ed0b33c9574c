/*
 * Defines the <Down1-9> tag, which lowers the voice pitch. It offers values 1 to 9 in the GUI at
 * priority 17 and wraps the parsed number in its own Token type.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagDown() : HitVoiceValueTag("Down", "高さ下げ指定 <Down1-9>",
    "法人向け音声の声の高さを下げるタグです。", 17, Enumerable.Range(1, 9))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagDown, int>
    {
        public Token(StringSegment stringSegment, TagDown tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
