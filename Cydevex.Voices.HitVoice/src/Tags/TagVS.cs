/*
 * Defines the <VS0-9> speed tag. Its token's FixedSpeed reverses the scale for the engine, so 0
 * becomes 9 and 7 becomes 2. Values above 9 give 0 and values below 0 give 9, so <VS12> yields 0.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagVS() : HitVoiceValueTag("VS", "速度指定 <VS0-9>",
    "法人向け音声の速度を設定するタグです。\r\n0〜9の10段階で設定を行うことができます。\r\n数値が大きいほど速度が速くなります。", 4, Enumerable.Range(0, 10))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVS, int>
    {
        public Token(StringSegment stringSegment, TagVS tag, int value) :
            base(stringSegment, tag, value)
        {
        }

        /// <summary>
        /// 音声合成エンジンに渡す値。エンジンでは小さいほど速い。
        /// </summary>
        public int FixedSpeed => Value < 0 ? 9 : Value > 9 ? 0 : 9 - Value;
    }
}
