/*
 * Catalogue of the version-4 voices, turned into HitVoiceInfo entries for those whose data file
 * exists in a directory.
 */
namespace Cydevex.Voices.HitVoice.V4;

public static class HitVoiceV4Infos
{
    internal sealed record HitVoiceInfoTemplate(int Number, string Name, string FileName);

    private static readonly HitVoiceInfoTemplate ユウカ = new(1000, "ユウカ", "hvdata0.pcx");
    private static readonly HitVoiceInfoTemplate ケイスケ = new(2000, "ケイスケ", "hvdata1.pcx");

    public static IEnumerable<string> AllVoiceNames()
    {
        return GetTemplates(HitVoiceV4UseMode.Use2).Select(x => x.Name);
    }

    public static IEnumerable<HitVoiceInfo> GetVoices(string directory, HitVoiceV4UseMode mode)
    {
        foreach (var template in GetTemplates(mode))
        {
            var file = Path.Combine(directory, template.FileName);
            if (File.Exists(file))
            {
                yield return new HitVoiceInfo(template.Number, template.Name, file);
            }
        }
    }

    /// <summary>
    /// Only Use2 yields templates. Any other mode yields none, so GetVoices then returns an empty
    /// sequence, while AllVoiceNames, which asks for Use2, lists both names.
    /// </summary>
    internal static IEnumerable<HitVoiceInfoTemplate> GetTemplates(HitVoiceV4UseMode mode)
    {
        if (mode is HitVoiceV4UseMode.Use2)
        {
            yield return ユウカ;
            yield return ケイスケ;
        }
    }
}
