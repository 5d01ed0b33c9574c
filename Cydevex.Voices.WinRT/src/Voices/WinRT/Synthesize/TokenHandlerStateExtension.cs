/*
 * Stores and reads a WinRtSettingDiff on a TokenHandlerState under a single fixed Guid key.
 */
using Cydevex.Voices.TokenHandlers;
using System;

namespace Cydevex.Voices.WinRT.Synthesize
{
    public static class TokenHandlerStateExtension
    {
        /// <summary>
        /// Both accessors use this fixed key, so they share a single slot.
        /// </summary>
        public static Guid WinRtSettingGuid { get; } = new("3774A9A1-9955-420F-8234-000000000000");

        public static WinRtSettingDiff GetWinRtSetting(this TokenHandlerState self)
        {
            return self.GetValue<WinRtSettingDiff>(WinRtSettingGuid);
        }

        public static void SetWinRtSetting(this TokenHandlerState self, WinRtSettingDiff value)
        {
            self.SetValue(WinRtSettingGuid, value);
        }
    }
}
