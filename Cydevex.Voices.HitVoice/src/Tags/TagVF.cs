/*
 * Defines the <VF> voice-effect tag. Its offered values are the HitVoiceEffect members cast to
 * int, so the list follows that enum. The parsed number is wrapped in its own Token at GUI
 * priority 12.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagVF() : HitVoiceValueTag("VF", "音声効果指定 <VF0-2>",
    "法人向け音声の音声効果を設定するタグです。\r\n0:なし 1:エコー 2:ロボット", 12, Enum.GetValues<HitVoiceEffect>().Select(x => (int)x))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVF, int>
    {
        public Token(StringSegment stringSegment, TagVF tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
