/*
 * Defines the <VK…> speaker tag, whose offered values track the provider's HitVoiceInfos list.
 * Conv maps each voice to a label, a value and insertion text, both for the current list and for
 * each later update. Its Token also implements IEngineChangeTagToken.
 */
using System.Reactive.Linq;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.Voices.Tags;

namespace Cydevex.Voices.HitVoice.Tags;

/// <summary>
/// 話者指定 &lt;VK話者番号&gt;。エンジンには話者のネイティブ番号に置き換えて渡る。
/// </summary>
public sealed class TagVK(HitVoiceVoiceProvider voiceProvider) : HitVoiceValueTag("VK", "話者指定 <VK話者番号>",
    "法人向け音声の話者を切り替えるタグです。", 3,
    voiceProvider.HitVoiceInfos.Select(Conv), Conv(voiceProvider.HitVoiceInfos.Value))
{
    private static IReadOnlyList<TagValue> Conv(IReadOnlyList<HitVoiceInfo> voices)
    {
        // Kind serves as both the shown value and the number inside the inserted tag, so
        // "<VK{Kind}>" must be one to four digits for the pattern to match it again.
        return voices.Select(x => new TagValue($"{x.Name}({x.DisplayEngineName})", x.Kind.ToString(), $"<VK{x.Kind}>")).ToList().AsReadOnly();
    }

    protected override IToken CreateToken(StringSegment stringSegment, int value) => new Token(stringSegment, this, value);

    public class Token : TagToken<TagVK, int>, IEngineChangeTagToken
    {
        public Token(StringSegment stringSegment, TagVK tag, int value) :
            base(stringSegment, tag, value)
        {
        }
    }
}
