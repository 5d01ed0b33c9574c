/*
 * Stores and reads the Azure voice setting diff on a TokenHandlerState under one fixed Guid key,
 * so token handlers can pass the diff along through that shared state.
 */
using System.Reactive.Linq;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.Voices.Azure.TokenHandlers;

public static class TokenHandlerStateExtension
{
    public static Guid AzureSettingGuid { get; } = new Guid("39D7D5B1-5F10-4C20-B422-000000000000");
    public static AzureVoiceOptionDiff? GetAzureSetting(this TokenHandlerState self) => self.GetValue<AzureVoiceOptionDiff>(AzureSettingGuid);
    public static void SetAzureSetting(this TokenHandlerState self, AzureVoiceOptionDiff value) => self.SetValue(AzureSettingGuid, value);
}
