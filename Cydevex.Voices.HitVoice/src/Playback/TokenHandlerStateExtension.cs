/*
 * Extension methods that keep two values in a TokenHandlerState, a nullable int kind and a
 * HitVoiceSettingDiff, each stored under its own fixed Guid key.
 */
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.Voices.HitVoice.Playback;
public static class TokenHandlerStateExtension
{
    /// <summary>
    /// The two keys differ only in the last digit, so each getter must use the same key as its
    /// setter.
    /// </summary>
    public static Guid LastKind { get; } = new("962C1CB0-2917-4A50-AA2E-000000000000");
    public static int? GetKind(this TokenHandlerState self) => self.GetValue<int?>(LastKind);
    public static void SetKind(this TokenHandlerState self, int vk) => self.SetValue<int?>(LastKind, vk);

    public static Guid SettingGuid { get; } = new("962C1CB0-2917-4A50-AA2E-000000000001");
    public static HitVoiceSettingDiff? GetSetting(this TokenHandlerState self) => self.GetValue<HitVoiceSettingDiff>(SettingGuid);
    public static void SetSetting(this TokenHandlerState self, HitVoiceSettingDiff vk) => self.SetValue(SettingGuid, vk);
}
