/*
 * Defines the <VT0-1> tag, which switches how the text is read. It offers values 0 and 1 at GUI
 * priority 15 and wraps the parsed number in its own Token type.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagVT() : HitVoiceValueTag("VT", "読み上げ指定 <VT0-1>",
    "法人向け高品質日本語音声の読み上げ方を切り替えるタグです。\r\n法人向け超高品質日本語音声では無視されます。", 15, Enumerable.Range(0, 2))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVT, int>
    {
        public Token(StringSegment stringSegment, TagVT tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
