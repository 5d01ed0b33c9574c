/*
 * Defines the <VA0-9> tag, which inserts silence. It offers values 0 to 9, and ValueToTimeSpan
 * turns a value into that many seconds, so <VA3> gives a three-second gap. The parsed number is
 * kept in its own Token type.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Voices.HitVoice.Tags;

public sealed class TagVA() : HitVoiceValueTag("VA", "無音指定 <VA0-9>",
    "指定した秒数の無音を挿入するタグです。\r\n0〜9秒で設定を行うことができます。", 13, Enumerable.Range(0, 10))
{
    /// <summary>
    /// タグの値（秒）を無音の長さにする。
    /// </summary>
    public static TimeSpan ValueToTimeSpan(int value) => TimeSpan.FromSeconds(value);

    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVA, int>
    {
        public Token(StringSegment stringSegment, TagVA tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
