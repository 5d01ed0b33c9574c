/*
 * Defines the <VI0-9> intonation tag. It offers ten values, 0 to 9, at GUI priority 7 and wraps
 * the parsed number in its own Token type.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagVI() : HitVoiceValueTag("VI", "抑揚指定 <VI0-9>",
    "法人向け音声の抑揚を設定するタグです。\r\n0〜9の10段階で設定を行うことができます。", 7, Enumerable.Range(0, 10))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVI, int>
    {
        public Token(StringSegment stringSegment, TagVI tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
