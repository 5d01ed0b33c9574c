/*
 * Extension methods that read, write and lock entries in a TokenHandlerState, each entry addressed
 * by one of the fixed Guid keys declared here. Engine and language each have a getter, a setter
 * and a lock, the voice key has only a lock, and a stack of strings is reached through GetStack.
 */
using System;
using System.Collections.Generic;

using Cydevex.Extensions.Languages;
using Cydevex.Voices;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.JukeDoX4.Translation.Azure.Playback;

public static class ReadingItemFactoryStateExtension
{
    public static Guid StackGuid { get; } = new("213330AE-9AEF-4B01-95F3-000000000000");

    public static void SetEngine(this TokenHandlerState self, string value) => self.SetValue(EngineGuid, value);

    public static string GetEngine(this TokenHandlerState self) => self.GetValue<string>(EngineGuid);

    public static Guid EngineGuid { get; } = new("4FE23EAE-0EA9-4BDA-8330-000000000000");

    /// <summary>
    /// Returns whatever bool SetLock gives back, unchanged; the same holds for the other lock
    /// methods.
    /// </summary>
    public static bool LockEngine(this TokenHandlerState self, bool locked) => self.SetLock(EngineGuid, locked);

    public static Guid VoiceGuid { get; } = new("4FE23EAE-0EA9-4BDA-8330-000000000001");

    public static bool LockIVoice(this TokenHandlerState self, bool locked) => self.SetLock(VoiceGuid, locked);

    public static void SetLanguage(this TokenHandlerState self, LanguageTag value) => self.SetValue(LanguageGuid, value);

    public static LanguageTag GetLanguage(this TokenHandlerState self) => self.GetValue<LanguageTag>(LanguageGuid);

    public static Guid LanguageGuid { get; } = new("4FE23EAE-0EA9-4BDA-8330-000000000002");

    public static bool LockLanguage(this TokenHandlerState self, bool locked) => self.SetLock(LanguageGuid, locked);

    public static Stack<string> GetStack(this TokenHandlerState self)
    {
        // A missing or null entry fails this pattern, so callers never receive null: an empty
        // stack is created and stored under StackGuid before it is returned.
        if (self.GetValue<Stack<string>>(StackGuid) is not { } stack)
        {
            stack = [];
            self.SetValue<Stack<string>>(StackGuid, stack);
        }

        return stack;
    }
}
