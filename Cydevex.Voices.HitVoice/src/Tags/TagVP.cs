/*
 * Defines the <VP0-9> pitch tag. It offers ten values, 0 to 9, at GUI priority 6 and wraps the
 * parsed number in its own Token type.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagVP() : HitVoiceValueTag("VP", "ピッチ指定 <VP0-9>",
    "法人向け音声の声の高さを設定するタグです。\r\n0〜9の10段階で設定を行うことができます。", 6, Enumerable.Range(0, 10))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVP, int>
    {
        public Token(StringSegment stringSegment, TagVP tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
