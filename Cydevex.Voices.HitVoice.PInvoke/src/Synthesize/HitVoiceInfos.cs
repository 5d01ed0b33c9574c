using Cydevex.Voices.HitVoice.V3;
using Cydevex.Voices.HitVoice.V4;

namespace Cydevex.Voices.HitVoice.PInvoke.Synthesize;

/// <summary>
/// The voices of a data folder for the use mode of either engine generation.
/// </summary>
public static class HitVoiceInfos
{
    public static HitVoiceInfo[] GetVoiceInfos<TUseMode>(string dataFolder, TUseMode useMode) where TUseMode : struct, Enum
        => useMode switch
        {
            HitVoiceV3UseMode v3 => HitVoiceV3Infos.GetVoices(dataFolder, v3).ToArray(),
            HitVoiceV4UseMode v4 => HitVoiceV4Infos.GetVoices(dataFolder, v4).ToArray(),
            _ => [],
        };
}
