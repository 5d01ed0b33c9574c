/*
 * Defines the <VE> emotion tag. Its offered values are the HitVoiceEmotion members cast to int, so
 * the list follows that enum. The parsed number is wrapped in its own Token at GUI priority 11.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagVE() : HitVoiceValueTag("VE", "感情指定 <VE0-3>",
    "法人向け音声の感情表現を設定するタグです。\r\n0:平静 1:怒り 2:喜び 3:悲しみ", 11, Enum.GetValues<HitVoiceEmotion>().Select(x => (int)x))
{
    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVE, int>
    {
        public Token(StringSegment stringSegment, TagVE tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
