/*
 * Reads, writes and locks per-key entries in a TokenHandlerState through extension methods, using
 * fixed GUIDs as keys for an engine name, a voice lock, a language tag and a string stack. Each
 * get, set and lock method for one setting uses the same key, so a value stored by a setter is the
 * one its getter reads back. GetStack creates its entry lazily on first use.
 */
namespace Cydevex.Translators.Playback;

public static class ReadingItemFactoryStateExtension
{
    public static Guid StackGuid { get; } = new Guid("213330AE-9AEF-4B01-95F3-000000000000");

    public static Guid EngineGuid { get; } = new Guid("4FE23EAE-0EA9-4BDA-8330-000000000000");

    public static Guid VoiceGuid { get; } = new Guid("4FE23EAE-0EA9-4BDA-8330-000000000001");

    public static Guid LanguageGuid { get; } = new Guid("4FE23EAE-0EA9-4BDA-8330-000000000002");

    public static void SetEngine(this Voices.TokenHandlers.TokenHandlerState self, string value)
    {
        self.SetValue(EngineGuid, value);
    }
    public static string GetEngine(this Voices.TokenHandlers.TokenHandlerState self)
    {
        return self.GetValue<string>(EngineGuid);
    }
    public static bool LockEngine(this Voices.TokenHandlers.TokenHandlerState self, bool locked)
    {
        // Passes the flag to SetLock on the same key that SetEngine and GetEngine use, and returns
        // SetLock's result unchanged.
        return self.SetLock(EngineGuid, locked);
    }
    public static bool LockIVoice(this Voices.TokenHandlers.TokenHandlerState self, bool locked)
    {
        // This class has no getter or setter for VoiceGuid; only its lock is exposed here.
        return self.SetLock(VoiceGuid, locked);
    }
    public static void SetLanguage(this Voices.TokenHandlers.TokenHandlerState self, Extensions.Languages.LanguageTag value)
    {
        self.SetValue(LanguageGuid, value);
    }
    public static Extensions.Languages.LanguageTag GetLanguage(this Voices.TokenHandlers.TokenHandlerState self)
    {
        return self.GetValue<Extensions.Languages.LanguageTag>(LanguageGuid);
    }
    public static bool LockLanguage(this Voices.TokenHandlers.TokenHandlerState self, bool locked)
    {
        return self.SetLock(LanguageGuid, locked);
    }
    public static Stack<string> GetStack(this Voices.TokenHandlers.TokenHandlerState self)
    {
        // If no stack is stored yet, a new one is created and stored under StackGuid, so later
        // calls on the same state read back the stored stack instead of making another.
        var stack = self.GetValue<Stack<string>>(StackGuid);
        if (stack is null)
        {
            stack = new Stack<string>();
            self.SetValue(StackGuid, stack);
        }
        return stack;
    }

}
