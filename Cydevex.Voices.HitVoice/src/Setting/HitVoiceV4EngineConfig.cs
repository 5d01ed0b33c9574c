using Cydevex.Extensions.Location;

namespace Cydevex.Voices.HitVoice.Setting;


/// <summary>
/// Hit-VoiceV4エンジンの設定
/// </summary>
public sealed record HitVoiceV4EngineConfig
{
    /// <summary>
    /// Hit-VoiceのdllのPath
    /// </summary>
    public SpecialPath V4DllPath { get; init; } = new(SpecialDirectory.ApplicationBase, "voice\\HitVoiceV4\\HitVoice.dll");

    /// <summary>
    /// Hit-Voiceの声のPath
    /// </summary>
    public SpecialPath V4VoicePath { get; init; } = new(SpecialDirectory.ApplicationBase, "voice\\HitVoiceV4");
}
