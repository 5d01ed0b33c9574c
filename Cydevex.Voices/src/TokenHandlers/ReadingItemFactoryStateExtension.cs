using System;
using Cydevex.Extensions.Languages;

namespace Cydevex.Voices.TokenHandlers;

/// <summary>
/// Typed accessors over TokenHandlerState that every engine shares. Each value is keyed by a fixed
/// Guid, so changing a Guid makes data stored under the old key unreachable.
/// </summary>
public static class ReadingItemFactoryStateExtension
{
    public static Guid EngineGuid { get; } = new("4FE23EAE-0EA9-4BDA-8330-000000000000");

    public static Guid VoiceGuid { get; } = new("4FE23EAE-0EA9-4BDA-8330-000000000001");

    public static Guid LanguageGuid { get; } = new("4FE23EAE-0EA9-4BDA-8330-000000000002");

    public static Guid TokenizeOptionGuid { get; } = new("4FE23EAE-0EA9-4BDA-8330-000000000003");

    public static void SetEngine(this TokenHandlerState self, string value) => self.SetValue(EngineGuid, value);

    public static string? GetEngine(this TokenHandlerState self) => self.GetValue<string>(EngineGuid);

    public static void SetIVoice(this TokenHandlerState self, IVoice value) => self.SetValue(VoiceGuid, value);

    public static IVoice? GetIVoice(this TokenHandlerState self) => self.GetValue<IVoice>(VoiceGuid);

    public static bool LockIVoice(this TokenHandlerState self, bool locked = true) => self.SetLock(VoiceGuid, locked);

    public static void SetLanguage(this TokenHandlerState self, LanguageTag value) => self.SetValue(LanguageGuid, value);

    public static LanguageTag? GetLanguage(this TokenHandlerState self) => self.GetValue<LanguageTag>(LanguageGuid);

    public static bool LockLanguage(this TokenHandlerState self, bool locked = true) => self.SetLock(LanguageGuid, locked);

    /// <summary>
    /// null when no option is stored; the handlers then use their default splitting.
    /// </summary>
    public static TokenizeOption? GetTokenizeOption(this TokenHandlerState self) => self.GetValue<TokenizeOption>(TokenizeOptionGuid);
}
