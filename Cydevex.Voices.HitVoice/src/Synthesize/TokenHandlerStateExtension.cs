/*
 * Extension methods that store a last kind integer and a HitVoiceSettingDiff in a
 * TokenHandlerState, each under its own fixed Guid key.
 */
using System;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.Voices.HitVoice.Synthesize;

public static class TokenHandlerStateExtension
{
    /// <summary>
    /// The two keys differ only in their final digit, which keeps the kind and setting values in
    /// separate slots of the state.
    /// </summary>
    public static Guid LastKind { get; } = new Guid("962C1CB0-2917-4A50-AA2E-000000000000");
    public static int? GetKind(this TokenHandlerState self)
    {
        return self.GetValue<int?>(LastKind);
    }

    public static void SetKind(this TokenHandlerState self, int vk)
    {
        // The value is stored cast to int? so that GetKind reads it back with the same type.
        self.SetValue(LastKind, (int?)vk);
    }


    public static Guid SettingGuid { get; } = new Guid("962C1CB0-2917-4A50-AA2E-000000000001");
    public static HitVoiceSettingDiff? GetSetting(this TokenHandlerState self)
    {
        return self.GetValue<HitVoiceSettingDiff>(SettingGuid);
    }

    public static void SetSetting(this TokenHandlerState self, HitVoiceSettingDiff vk)
    {
        self.SetValue(SettingGuid, vk);
    }
}
