/*
 * Wraps each installed System.Speech voice as a record. The constructor computes the display name,
 * language tag, sort priority and problem flag once, while vendor and gender text are read from
 * VoiceInfo on each access. Enumerate lists the enabled voices of a given synthesizer, or of one
 * taken from ThreadStaticStorage, and orders them by language, then problem flag, then priority. A
 * voice is matched by its VoiceInfo name or by its display name.
 */
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Speech.Synthesis;

namespace Cydevex.Voices.Sapi.Voice;

public sealed record SapiVoice : global::Cydevex.Voices.IVoice, global::Cydevex.Voices.IVoiceId<string>
{
    public const string Engine = "SAPI音声";

    private static readonly string[] Sapi51 = ["MSMike", "MSMary", "SampleTTSVoice"];

    public SapiVoice(InstalledVoice installedVoice)
    {
        InstalledVoice = installedVoice;
        // Joins the culture display name, the voice name and the gender enum name with
        // underscores, so a Female voice named A ends in "A_Female".
        DisplayName = $"{installedVoice.VoiceInfo.Culture.DisplayName}_{installedVoice.VoiceInfo.Name}_{installedVoice.VoiceInfo.Gender.ToString()}";
        Language = LanguageTag.Parse(installedVoice.VoiceInfo.Culture.Name);
        Priority = GetPriority(installedVoice);
        HasProblem = GetHasProblem(installedVoice);
    }

    public global::System.Speech.Synthesis.InstalledVoice InstalledVoice { get; init; }

    public string Vendor => GetVender(InstalledVoice);
    public VoiceGender VoiceGender => InstalledVoice.VoiceInfo.Gender;
    public string VoiceGenderString => GetGenderString(InstalledVoice.VoiceInfo.Gender);

    public int Priority { get; init; } = 0;
    public bool HasProblem { get; init; } = false;


    public string DisplayName { get; }
    public LanguageTag Language { get; init; }
    public string DisplayEngineName => Engine;
    public int EnginePriority => 100;

    public bool IsEmbedded => true;
    public bool IsCloud => false;


    public bool Is(string nameOrId)
    {
        // Uses an ordinal, case-sensitive comparison against Id first and then against
        // DisplayName.
        if (nameOrId.Equals(Id)) return true;
        if (nameOrId.Equals(DisplayName)) return true;

        return false;
    }

    public string IdText => Id;
    public string Id => InstalledVoice.VoiceInfo.Name;

    public static IEnumerable<SapiVoice> Enumerate(SpeechSynthesizer? speechSynthesizer = null)
    {
        try
        {
            // When no synthesizer is passed, one comes from ThreadStaticStorage, with a factory
            // that can create a new SpeechSynthesizer.
            if (speechSynthesizer is null)
                speechSynthesizer = ThreadStaticStorage<SpeechSynthesizer>.Get(() => new SpeechSynthesizer());
            // Disabled voices are dropped. Within one language, voices without a problem come
            // first, since false sorts before true, and lower Priority values come earlier, so
            // voices given int.MaxValue or the other fixed high priority sort last.
            var list = speechSynthesizer
                .GetInstalledVoices().Where(v => v.Enabled)
                .Select(x => new SapiVoice(x))
                .OrderBy(x => x.Language)
                .ThenBy(t => t.HasProblem)
                .ThenBy(t => t.Priority)
            ;
            return list;
        }
        catch (System.Exception)
        {
            // An exception caught here yields an empty sequence instead of propagating to the
            // caller.
            return [];
        }
    }
    private static string GetGenderString(VoiceGender g)
    {
        switch (g)
        {
            case VoiceGender.NotSet: return "未設定";
            case VoiceGender.Male: return "男性";
            case VoiceGender.Female: return "女性";
            case VoiceGender.Neutral: return "中性";
            default: return "その他";
        }
    }

    private static string GetVender(InstalledVoice installedVoice)
    {
        // A missing Vendor entry and a null value both give an empty string.
        if (installedVoice.VoiceInfo.AdditionalInfo.TryGetValue("Vendor", out var value)) return value ?? "";


        return "";
    }

    private static int GetPriority(InstalledVoice installedVoice)
    {
        // The vendor check runs before the list check, so a voice matching both gets int.MaxValue.
        if (IsVnSpeech(installedVoice)) return int.MaxValue;
        if (IsSapi51(installedVoice)) return 1879048191;
        return 0;
    }

    /// <summary>
    /// Only vendor-matched voices are flagged, so HasProblem is true exactly when Priority is
    /// int.MaxValue.
    /// </summary>
    private static bool GetHasProblem(InstalledVoice installedVoice)
    {
        return IsVnSpeech(installedVoice);
    }

    /// <summary>
    /// The vendor string is compared ignoring case under invariant-culture rules.
    /// </summary>
    private static bool IsVnSpeech(InstalledVoice installedVoice)
        => string.Equals(GetVender(installedVoice), "http://www.vnspeech.com", System.StringComparison.InvariantCultureIgnoreCase);
    /// <summary>
    /// Checks VoiceInfo.Id, not Name, against the fixed list, using a case-sensitive
    /// invariant-culture comparison.
    /// </summary>
    private static bool IsSapi51(InstalledVoice installedVoice)
        => Sapi51.Contains(installedVoice.VoiceInfo.Id, System.StringComparer.InvariantCulture);
}
