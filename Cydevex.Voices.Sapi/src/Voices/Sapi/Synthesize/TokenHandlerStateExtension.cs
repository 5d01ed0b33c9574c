/*
 * Stores and reads a SapiSettingDiff in a TokenHandlerState under one fixed Guid key, so both
 * extension methods share the same slot.
 */
using Cydevex.Voices.Sapi.Synthesize;
using Cydevex.Voices.TokenHandlers;
using System;

namespace Cydevex.Voices.Sapi.Synthesize;

public static class TokenHandlerStateExtension
{
    /// <summary>
    /// Both accessors use this key, so changing it leaves values stored under the old key
    /// unreachable.
    /// </summary>
    public static Guid SapiSettingGuid { get; } = new("C3ACBAAA-C2F7-47A9-B946-000000000000");

    public static SapiSettingDiff GetSapiSetting(this TokenHandlerState self)
        => self.GetValue<SapiSettingDiff>(SapiSettingGuid);
    public static void SetSapiSetting(this TokenHandlerState self, SapiSettingDiff value)
        => self.SetValue(SapiSettingGuid, value);

}
