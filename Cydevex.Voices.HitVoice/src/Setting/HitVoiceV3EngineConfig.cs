using Cydevex.Extensions.Location;

namespace Cydevex.Voices.HitVoice.Setting;


/// <summary>
/// Hit-VoiceV3エンジンの設定
/// </summary>
public sealed record HitVoiceV3EngineConfig
{
    /// <summary>
    /// Hit-VoiceのdllのPath
    /// </summary>
    public SpecialPath V3DllPath { get; init; } = new(SpecialDirectory.ApplicationBase, "voice\\HitVoiceV3\\HitVoice.dll");

    /// <summary>
    /// Hit-Voiceの声のPath
    /// </summary>
    public SpecialPath V3VoicePath { get; init; } = new(SpecialDirectory.ApplicationBase, "voice\\HitVoiceV3");
}
