/*
 * Stores and retrieves an FsSettingDiff in a TokenHandlerState, keyed by one fixed Guid.
 */
using Cydevex.Voices.FS.Setting;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.Voices.FS.Synthesize;

public static class TokenHandlerStateExtension
{
    /// <summary>
    /// Both GetFsSetting and SetFsSetting use this key, so changing it makes earlier stored values
    /// unreachable.
    /// </summary>
    public static Guid FsSettingGuid { get; } = new(0x4E2E21A6, 0x66BF, 0x4F17, 0xBD, 0x78, 0, 0, 0, 0, 0, 0);

    public static FsSettingDiff GetFsSetting(this TokenHandlerState self)
    {
        return self.GetValue<FsSettingDiff>(FsSettingGuid);
    }

    public static void SetFsSetting(this TokenHandlerState self, FsSettingDiff setting)
    {
        self.SetValue(FsSettingGuid, setting);
    }
}
