/*
 * Catalogue of the version-3 voices and their data files, from which the voice list for a
 * directory is built. GetTemplates chooses the templates for a use mode. AllVoiceNames, GetVoices
 * and the file search in HitVoiceV3Files all read from it.
 */
namespace Cydevex.Voices.HitVoice.V3;

public static class HitVoiceV3Infos
{
    /// <summary>
    /// Number identifies a voice entry. StandardNumber holds the Number of the full-size voice that
    /// a compact variant belongs to, and equals Number for full-size entries. FileName is the data
    /// file expected in the voice directory.
    /// </summary>
    internal sealed record HitVoiceInfoTemplate(
        int Number,
        int StandardNumber,
        string Name,
        string FullName,
        bool IsCompact,
        string FileName);

    private static readonly HitVoiceInfoTemplate ツバキ = new(0, 0,"ツバキ", "ツバキ", false, "hvf22k.dat");
    private static readonly HitVoiceInfoTemplate ツバキコンパクト = new(2, 0, "ツバキ", "ツバキコンパクト版", true, "hv2swd.dat");
    private static readonly HitVoiceInfoTemplate ツバキコンパクト5Mb = new(8, 0, "ツバキ", "ツバキコンパクト版5MB", true, "hv8swd.dat");

    private static readonly HitVoiceInfoTemplate ダイスケ = new(1, 1, "ダイスケ", "ダイスケ", false, "hvm22k.dat");
    private static readonly HitVoiceInfoTemplate ダイスケコンパクト = new(3, 1, "ダイスケ", "ダイスケコンパクト版", true, "hv3swd.dat");
    private static readonly HitVoiceInfoTemplate ダイスケコンパクト5Mb = new(36, 1, "ダイスケ", "ダイスケコンパクト版5MB", true, "hv36swd.dat");

    private static readonly HitVoiceInfoTemplate アキラ = new(15, 15, "アキラ", "アキラ", false, "hv15swd.dat");
    private static readonly HitVoiceInfoTemplate アキラコンパクト = new(16, 15, "アキラ", "アキラコンパクト版", true, "hv16swd.dat");

    private static readonly HitVoiceInfoTemplate キョウコ = new(25, 25, "キョウコ", "キョウコ", false, "hv25swd.dat");
    private static readonly HitVoiceInfoTemplate キョウココンパクト = new(26, 25, "キョウコ", "キョウココンパクト版", true, "hv26swd.dat");

    private static readonly HitVoiceInfoTemplate ケンタ = new(45, 45, "ケンタ", "ケンタ", false, "hv45swd.dat");
    private static readonly HitVoiceInfoTemplate ケンタコンパクト = new(46, 45, "ケンタ", "ケンタコンパクト版", true, "hv46swd.dat");

    private static readonly HitVoiceInfoTemplate ショウゾウ = new(35, 35, "ショウゾウ", "ショウゾウ", false, "hv35swd.dat");
    private static readonly HitVoiceInfoTemplate ショウゾウコンパクト = new(9, 35, "ショウゾウ", "ショウゾウコンパクト版", true, "hv9swd.dat");

    private static readonly HitVoiceInfoTemplate シンジ = new(40, 40, "シンジ", "シンジ", false, "hv40swd.dat");
    private static readonly HitVoiceInfoTemplate シンジコンパクト = new(41, 40, "シンジ", "シンジコンパクト版", true, "hv41swd.dat");

    private static readonly HitVoiceInfoTemplate ノゾミ = new(30, 30, "ノゾミ", "ノゾミ", false, "hv30swd.dat");
    private static readonly HitVoiceInfoTemplate ノゾミコンパクト = new(31, 30, "ノゾミ", "ノゾミコンパクト版", true, "hv31swd.dat");

    private static readonly HitVoiceInfoTemplate ユウ = new(10, 10, "ユウ", "ユウ", false, "hv10swd.dat");
    private static readonly HitVoiceInfoTemplate ユウコンパクト = new(11, 10, "ユウ", "ユウコンパクト版", true, "hv11swd.dat");

    private static readonly HitVoiceInfoTemplate リエ = new(20, 20, "リエ", "リエ", false, "hv20swd.dat");
    private static readonly HitVoiceInfoTemplate リエコンパクト = new(21, 20, "リエ", "リエコンパクト版", true, "hv21swd.dat");

    /// <summary>
    /// Uses the Use10 list, so it returns ten names in the order GetTemplates yields them.
    /// </summary>
    public static IEnumerable<string> AllVoiceNames()
    {
        return GetTemplates(HitVoiceV3UseMode.Use10).Select(x => x.Name);
    }

    /// <summary>
    /// Lazy: a template is reported only if its file exists when enumeration reaches it, so missing
    /// files are skipped without error. With Use10 and a directory holding only hvf22k.dat, the
    /// result is one HitVoiceInfo for ツバキ.
    /// </summary>
    public static IEnumerable<HitVoiceInfo> GetVoices(string directory, HitVoiceV3UseMode mode)
    {
        foreach (var template in GetTemplates(mode))
        {
            var file = Path.Combine(directory, template.FileName);
            if (File.Exists(file))
            {
                yield return new HitVoiceInfo(
                    template.Number, template.FullName, file, template.StandardNumber,
                    template.IsCompact);
            }
        }
    }


    /// <summary>
    /// Use10 yields ten full-size voices, Use2 only the first two of them, and any other mode
    /// nothing.
    /// </summary>
    internal static IEnumerable<HitVoiceInfoTemplate> GetTemplates(
        HitVoiceV3UseMode mode)
    {
        if (mode is HitVoiceV3UseMode.Use10)
        {
            yield return ツバキ;
            yield return ダイスケ;
            yield return ユウ;

            yield return アキラ;
            yield return リエ;

            yield return キョウコ;
            yield return ノゾミ;

            yield return ショウゾウ;
            yield return シンジ;

            yield return ケンタ;
        }
        else if (mode is HitVoiceV3UseMode.Use2)
        {
            yield return ツバキ;
            yield return ダイスケ;
        }
    }
}
